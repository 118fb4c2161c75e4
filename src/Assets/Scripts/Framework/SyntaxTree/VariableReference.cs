/*
 * Refers to a single variable by name and looks its value up in the equation on every Resolve.
 * Unlike ObjectReference, it names no owning object. Create builds the hidden ScriptableObject
 * node.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using UnityEngine;
    using SoltaVex.Core;

	public class VariableReference : Expression
	{
		[SerializeField]
		private string _identifier;

        public VariableReference()
        {
        }

	    public string identifier
		{
			get
			{
				return this._identifier;
			}
		}

        public static VariableReference Create(string identifier)
        {
            var reference = ScriptableObject.CreateInstance<VariableReference>();
            reference._identifier = identifier;

            reference.hideFlags = HideFlags.HideInHierarchy;

            return reference;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			return equation.GetValue(this._identifier);
	    }
	}
}
