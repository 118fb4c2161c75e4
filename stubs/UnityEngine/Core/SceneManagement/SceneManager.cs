// Stand-in for Unity's SceneManager (UnityEngine.SceneManagement): the one scene the host builds in code.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene("Main");
        }
    }
}
