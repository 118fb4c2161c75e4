/*
 * Calls a function that the equation looks up by name and passes it the resolved values of the
 * argument expressions. The argument list doubles as the node's children, so descendants walks
 * into the arguments.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
    using System.Collections.Generic;
    using System.Linq;
	using UnityEngine;
    using SoltaVex.Core;

	public class FunctionCall : Expression
	{
		[SerializeField]
		private string _identifier;

		[SerializeField]
		private List<Expression> _parameters;

        public FunctionCall()
        {
        }

    	public string identifier
		{
			get
			{
				return this._identifier;
			}
		}
		
		public IEnumerable<Expression> parameters
		{
			get
			{
				return this._parameters;
			}
		}


        public override IEnumerable<Expression> children
        {
            get
            {
                return this._parameters;
            }
        }

        public static FunctionCall Create(string identifier, List<Expression> parameters)
        {
            var functionCall = ScriptableObject.CreateInstance<FunctionCall>();
            functionCall._identifier = identifier;
            // Stores the caller's list itself rather than a copy, so later edits to that list
            // change this call.
            functionCall._parameters = parameters;

            functionCall.hideFlags = HideFlags.HideInHierarchy;

            return functionCall;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			var @function = equation.GetFunction(this._identifier);
			// Resolves the arguments in order and boxes each one to object, because DynamicInvoke
			// takes an object array. If the number or types of arguments don't match the delegate,
			// DynamicInvoke throws.
			var parameters = this._parameters.Select((param) => (object)param.Resolve(equation)).ToArray();
	        // Unboxing to double throws when the function returns any other type, even an int.
	        return (double)@function.DynamicInvoke(parameters);
	    }

        public void OnDestroy()
        {
        }
	}
}
