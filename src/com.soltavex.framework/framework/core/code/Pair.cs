/*
 * Generic mutable holder for two values of independent types, Left and Right.
 */
namespace SoltaVex.Core
{

	public class Pair<T, U> {
	    public Pair(T left, U right) {
	        this.Left = left;
	        this.Right = right;
	    }

	    public T Left { get; set; }
	    public U Right { get; set; }
	}
}
