// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): the game imports this namespace but uses nothing from it.
namespace UnityEngine.UI.Extensions
{
    internal static class ExtensionsNamespace
    {
    }
}
