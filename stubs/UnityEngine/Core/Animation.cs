// Stand-in for Unity's legacy Animation (UnityEngine): the component the plot-point templates name; it plays nothing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
    }
}
