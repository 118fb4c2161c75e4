/*
 * Names the arithmetic operations, Power among them, that syntax trees express.
 */
namespace SoltaVex.Frameworks.Rawhide.SyntaxTree
{
	public enum ArithmeticOperator
	{
		Add,
		Subtract,
		Multiply,
		Divide,
		Power
	}
}
