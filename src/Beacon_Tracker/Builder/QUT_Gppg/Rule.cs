/*
 * Holds one grammar production as integer symbol codes: a left-hand symbol and its right-hand
 * sequence.
 */
namespace QUT.Gppg
{
    // production/reduction
    internal class Rule
    {
        internal int LeftHandSide;
        internal int[] RightHandSide;

        public Rule(int left, int[] right)
        {
            LeftHandSide = left;
            RightHandSide = right;
        }
    }
}
