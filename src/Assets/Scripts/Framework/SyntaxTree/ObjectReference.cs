/*
 * Names a variable that belongs to a named object. Resolve asks the equation for its value on
 * every call instead of keeping one in the node. Both identifiers are stored as given and exposed
 * only through getters, and Create builds the hidden ScriptableObject node.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using UnityEngine;
    using SoltaVex.Core;

	public class ObjectReference : Expression
	{
		[SerializeField]
		private string _objectIdentifier;

		[SerializeField]
		private string _variableIdentifier;

        public ObjectReference()
        {
        }

    	public string objectIdentifier
		{
			get
			{
				return this._objectIdentifier;
			}
		}

    	public string variableIdentifier
		{
			get
			{
				return this._variableIdentifier;
			}
		}

        public static ObjectReference Create(string objectIdentifier, string variableIdentifier)
        {
            var reference = ScriptableObject.CreateInstance<ObjectReference>();
            reference._objectIdentifier = objectIdentifier;
            reference._variableIdentifier = variableIdentifier;
            
            reference.hideFlags = HideFlags.HideInHierarchy;

            return reference;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			return equation.GetValue(this._objectIdentifier, this._variableIdentifier);
	    }
	}
}
