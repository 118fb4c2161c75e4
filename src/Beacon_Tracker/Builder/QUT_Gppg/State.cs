/*
 * Holds one parser state built from flat integer arrays that list keys and values in alternating
 * cells. Actions go into ParserTable and gotos into Goto. ParserTable stays null in states built
 * from a default action, and Goto stays null when no goto list is given.
 */
namespace QUT.Gppg
{
    using System.Collections.Generic;

    internal class State
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
            "CA1811:AvoidUncalledPrivateCode", Justification = "Reserved for debugging")]
        internal int number;
        internal Dictionary<int, int> ParserTable;
        internal Dictionary<int, int> Goto;
        internal int defaultAction;

        public State(int[] actions, int[] goToList)
            : this(actions)
        {
            Goto = new Dictionary<int, int>();
            // Reads the array in pairs, so {5, 12, 7, 3} maps 5 to 12 and 7 to 3. An odd-length
            // array throws on the final index, and a repeated key makes Add throw.
            for (int i = 0; i < goToList.Length; i += 2)
            {
                Goto.Add(goToList[i], goToList[i + 1]);
            }
        }

        public State(int[] actions)
        {
            ParserTable = new Dictionary<int, int>();
            for (int i = 0; i < actions.Length; i += 2)
            {
                ParserTable.Add(actions[i], actions[i + 1]);
            }
        }

        public State(int defaultAction)
        {
            this.defaultAction = defaultAction;
        }

        public State(int defaultAction, int[] goToList)
            : this(defaultAction)
        {
            Goto = new Dictionary<int, int>();
            for (int i = 0; i < goToList.Length; i += 2)
            {
                Goto.Add(goToList[i], goToList[i + 1]);
            }
        }
    }
}
