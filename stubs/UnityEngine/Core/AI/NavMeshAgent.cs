// Stand-in for Unity's NavMeshAgent (UnityEngine.AI): a path-finding agent; the game has no navigation mesh, so it only exists.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
    }
}
