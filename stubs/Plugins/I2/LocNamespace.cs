// Stand-in for I2 Localization (I2.Loc): the game imports this namespace but uses nothing from it.
namespace I2.Loc
{
    internal static class LocNamespace
    {
    }
}
