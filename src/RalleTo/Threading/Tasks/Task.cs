namespace SoltaVex.RalleTo.Threading.Tasks
{
    /// <summary>
    /// A unit of work of the RalleTo framework. The game only names it (through an alias, so that "Task" stays
    /// unambiguous where System.Threading.Tasks is imported too); nothing in the game creates one.
    /// </summary>
    public class Task
    {
    }
}
