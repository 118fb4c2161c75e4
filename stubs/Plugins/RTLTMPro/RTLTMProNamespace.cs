// Stand-in for RTL TextMeshPro (RTLTMPro): the game imports this namespace but uses nothing from it.
namespace RTLTMPro
{
    internal static class RTLTMProNamespace
    {
    }
}
