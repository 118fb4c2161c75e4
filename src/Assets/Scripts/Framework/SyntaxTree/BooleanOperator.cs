/*
 * Names the two ways syntax trees join boolean values: And, Or.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	public enum BooleanOperator
	{
		And,
		Or
	}
}
