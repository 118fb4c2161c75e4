/*
 * Applies arithmetic negation to one child, so a child that resolves to 3 gives -3 and NaN stays
 * NaN. Create returns the node, typed as Expression, as a hidden ScriptableObject.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using UnityEngine;
    using SoltaVex.Core;

	public class Negative : Expression
	{
		[SerializeField]
		private Expression _exp;

        public Negative()
        {
        }

        public static Expression Create(Expression exp)
        {
            var expression = ScriptableObject.CreateInstance<Negative>();
            expression._exp = exp;

            expression.hideFlags = HideFlags.HideInHierarchy;

            return expression;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			return -this._exp.Resolve(equation);
	    }

        public void OnDestroy()
        {
        }
	}
}
