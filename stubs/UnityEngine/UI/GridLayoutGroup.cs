// Stand-in for Unity UI's GridLayoutGroup (UnityEngine.UI): keeps its cell size; arranges nothing.
namespace UnityEngine.UI
{
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        private Vector2 _cellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get { return _cellSize; }
            set { _cellSize = value; }
        }
    }
}
