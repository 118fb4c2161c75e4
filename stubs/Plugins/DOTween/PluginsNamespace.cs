// Stand-in for Demigiant DOTween (DG.Tweening.Plugins): the game imports this namespace but uses nothing from it.
namespace DG.Tweening.Plugins
{
    internal static class PluginsNamespace
    {
    }
}
