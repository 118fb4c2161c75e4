// Stand-in for LitJSON as vendored by SoltaVex (SoltaVex.ThirdParty.LitJson): the kinds of value a JsonData holds.
namespace SoltaVex.ThirdParty.LitJson
{
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Natural,
        Real,
        Boolean
    }
}
