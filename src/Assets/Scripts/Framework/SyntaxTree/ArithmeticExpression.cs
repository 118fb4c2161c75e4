/*
 * Holds one binary arithmetic node of the syntax tree as a hidden ScriptableObject. Create fills
 * in both operands and the operator, and Resolve evaluates the node by recursing into both
 * children against the same equation.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
    using SoltaVex.Core;

	public class ArithmeticExpression : Expression
	{
		[SerializeField]
		private Expression _left;

		[SerializeField]
		private ArithmeticOperator _op;

		[SerializeField]
		private Expression _right;

        public ArithmeticExpression()
        {
        }

        public override IEnumerable<Expression> children
        {
            get
            {
                return new Expression[]{_left, _right};
            }
        }

        public static ArithmeticExpression Create(Expression left, ArithmeticOperator op, Expression right)
        {
            var expression = ScriptableObject.CreateInstance<ArithmeticExpression>();
            expression._left = left;
            expression._right = right;
            expression._op = op;

            expression.hideFlags = HideFlags.HideInHierarchy;

            return expression;
        }

	    /// <summary>
	    /// Resolves the left child before the right one and then applies the operator. For example,
	    /// Subtract with 7 and 2 gives 5, and Power with 2 and 3 gives 8. Divide follows double
	    /// rules, so 1/0 gives infinity and 0/0 gives NaN instead of throwing. An operator value
	    /// with no case returns NaN.
	    /// </summary>
	    public override double Resolve(RawhideEquation equation)
	    {
			switch (this._op)
			{
				case ArithmeticOperator.Add:
					return this._left.Resolve(equation) + this._right.Resolve(equation);
				case ArithmeticOperator.Subtract:
					return this._left.Resolve(equation) - this._right.Resolve(equation);
				case ArithmeticOperator.Multiply:
					return this._left.Resolve(equation) * this._right.Resolve(equation);
				case ArithmeticOperator.Divide:
					return this._left.Resolve(equation) / this._right.Resolve(equation);
				case ArithmeticOperator.Power:
					return Math.Pow(this._left.Resolve(equation), this._right.Resolve(equation));
				default:
					return Double.NaN;
			}
	    }

        public void OnDestroy()
        {
        }
	}
}
