// Stand-in for TextMeshPro's TextMeshProUGUI (TMPro): the TextMeshPro label of the UI canvas.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
