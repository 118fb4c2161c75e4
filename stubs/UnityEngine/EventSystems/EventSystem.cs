// Stand-in for Unity's EventSystem (UnityEngine.EventSystems): holds the input settings; there is no pointer input to route.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        [SerializeField]
        private int _pixelDragThreshold = 10;

        public int pixelDragThreshold
        {
            get { return _pixelDragThreshold; }
            set { _pixelDragThreshold = value; }
        }
    }
}
