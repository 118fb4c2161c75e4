/*
 * Names the six comparisons a syntax tree can make between values.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	public enum ComparisonOperator
	{
		LessThanOrEqual,
		LessThan,
		Equal,
		NotEqual,
		GreaterThan,
		GreaterThanOrEqual
	}
}
