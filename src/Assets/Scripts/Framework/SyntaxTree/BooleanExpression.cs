/*
 * Combines two child expressions with And or Or, treating any nonzero value as true and returning
 * 1.0 or 0.0. Create builds the node as a hidden ScriptableObject, and Resolve evaluates it
 * recursively.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	using System;
	using System.Collections.Generic;
	using UnityEngine;
    using SoltaVex.Core;

	public class BooleanExpression : Expression
	{
		[SerializeField]
		private Expression _left;
		
		[SerializeField]
		private BooleanOperator _op;

		[SerializeField]
		private Expression _right;

        public BooleanExpression()
        {
        }

        public override IEnumerable<Expression> children
        {
            get
            {
                return new Expression[]{_left, _right};
            }
        }

        public static BooleanExpression Create(Expression left, BooleanOperator op, Expression right)
        {
            var expression = ScriptableObject.CreateInstance<BooleanExpression>();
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
				case BooleanOperator.And:
					// The && and || operators short-circuit, so And skips the right child when the
					// left one resolves to 0. Or skips it when the left one is nonzero. NaN counts
					// as true because NaN != 0.0 holds.
					return ((_left.Resolve(equation) != 0.0) && (_right.Resolve(equation) != 0.0) ? 1.0 : 0.0);
				case BooleanOperator.Or:
					return ((_left.Resolve(equation) != 0.0) || (_right.Resolve(equation) != 0.0) ? 1.0 : 0.0);
				// An operator outside And and Or gives NaN.
				default:
					return Double.NaN;
			}
	    }

        public void OnDestroy()
        {
        }
	}
}
