/*
 * Compares the values of two child expressions and yields 1.0 when the relation holds and 0.0
 * otherwise. This lets the result be combined by logical nodes that test for nonzero. Create
 * builds the hidden ScriptableObject node, and Resolve evaluates the left child and then the right
 * child on every call.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
    using SoltaVex.Core;

	public class ComparisonExpression : Expression
	{
		[SerializeField]
		private Expression _left;

		[SerializeField]
		private ComparisonOperator _op;

		[SerializeField]
		private Expression _right;

        public ComparisonExpression()
        {
        }

        public override IEnumerable<Expression> children
        {
            get
            {
                return new Expression[]{_left, _right};
            }
        }

        public static ComparisonExpression Create(Expression left, ComparisonOperator op, Expression right)
        {
            var expression = ScriptableObject.CreateInstance<ComparisonExpression>();
            expression._left = left;
            expression._right = right;
            expression._op = op;

            expression.hideFlags = HideFlags.HideInHierarchy;

            return expression;
        }

	    public override double Resolve(RawhideEquation equation)
	    {
			switch (this._op)
			{
				case ComparisonOperator.LessThanOrEqual:
					return ((_left.Resolve(equation) <= _right.Resolve(equation)) ? 1.0 : 0.0);
				case ComparisonOperator.LessThan:
					return ((_left.Resolve(equation) < _right.Resolve(equation)) ? 1.0 : 0.0);
				case ComparisonOperator.Equal:
					// Equality is an exact double comparison, so 0.1+0.2 compared with 0.3 gives
					// 0.0. If either side is NaN, every comparison gives 0.0 except NotEqual,
					// which gives 1.0.
					return ((_left.Resolve(equation) == _right.Resolve(equation)) ? 1.0 : 0.0);
				case ComparisonOperator.NotEqual:
					return ((_left.Resolve(equation) != _right.Resolve(equation)) ? 1.0 : 0.0);
				case ComparisonOperator.GreaterThan:
					return ((_left.Resolve(equation) > _right.Resolve(equation)) ? 1.0 : 0.0);
				case ComparisonOperator.GreaterThanOrEqual:
					return ((_left.Resolve(equation) >= _right.Resolve(equation)) ? 1.0 : 0.0);
				// An operator value without a case gives NaN rather than 0.0.
				default:
					return Double.NaN;
			}
	    }

        public void OnDestroy()
        {
        }
	}
}
