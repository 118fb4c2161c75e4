// Stand-in for FullSerializer (FullSerializer): the game imports this namespace but uses nothing from it.
namespace FullSerializer
{
    internal static class FullSerializerNamespace
    {
    }
}
