/*
 * Applies logical NOT to one child. Resolve returns 1.0 when the child yields exactly 0.0 and 0.0
 * for any other value, including NaN. Create wraps the child in a hidden ScriptableObject.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using UnityEngine;
    using SoltaVex.Core;

	public class Negate : Expression
	{
		[SerializeField]
		private Expression _exp;

        public Negate()
        {
        }

        public static Expression Create(Expression exp)
        {
            var expression = ScriptableObject.CreateInstance<Negate>();
            expression._exp = exp;

            expression.hideFlags = HideFlags.HideInHierarchy;

            return expression;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			return (this._exp.Resolve(equation) != 0.0) ? 0.0 : 1.0;
	    }

        public void OnDestroy()
        {
        }
	}
}
