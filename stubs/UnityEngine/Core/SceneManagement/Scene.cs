// Stand-in for Unity's Scene (UnityEngine.SceneManagement): a loaded scene, known by name.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string _name;

        internal Scene(string name)
        {
            _name = name;
        }

        public string name
        {
            get { return _name; }
        }
    }
}
