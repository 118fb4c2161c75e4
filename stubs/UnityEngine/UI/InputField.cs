// Stand-in for Unity UI's InputField (UnityEngine.UI): a text entry box; keeps the text typed into it.
namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        [SerializeField]
        private string _text = string.Empty;

        public string text
        {
            get { return _text; }
            set { _text = value ?? string.Empty; }
        }
    }
}
