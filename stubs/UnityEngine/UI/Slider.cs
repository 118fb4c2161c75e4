// Stand-in for Unity UI's Slider (UnityEngine.UI): keeps a value held between its minimum and maximum.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [SerializeField]
        private float _minValue;
        [SerializeField]
        private float _maxValue = 1f;
        [SerializeField]
        private float _value;

        public float value
        {
            get { return _value; }
            set { _value = Mathf.Clamp(value, _minValue, _maxValue); }
        }
    }
}
