// Stand-in for LitJSON (LitJson): the game imports the original namespace in two files but uses nothing from it (its LitJSON is the one vendored under SoltaVex.ThirdParty.LitJson).
namespace LitJson
{
    internal static class LitJsonNamespace
    {
    }
}
