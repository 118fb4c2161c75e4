/*
 * Holds a fixed number that Resolve returns unchanged, whatever equation it is given. Create
 * stores the number in a hidden ScriptableObject so that it is serialized with the tree.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using UnityEngine;
    using SoltaVex.Core;

	public class Constant : Expression
	{
		[SerializeField]
		private double _value;

        public Constant()
        {
        }

        public static Constant Create(double value)
        {
            var constant = ScriptableObject.CreateInstance<Constant>();
            constant._value = value;

            constant.hideFlags = HideFlags.HideInHierarchy;

            return constant;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			return this._value;
	    }
	}
}
