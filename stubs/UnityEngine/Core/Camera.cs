// Stand-in for Unity's Camera (UnityEngine): world space is screen pixels here, so the conversions are plain.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        // The first enabled camera of the scene; one is made ("Main Camera") when the scene has none.
        public static Camera main
        {
            get
            {
                foreach (Object found in EngineLoop.FindObjects(typeof(Camera), false))
                {
                    Camera camera = (Camera)found;
                    if (camera.enabled)
                    {
                        return camera;
                    }
                }
                return new GameObject("Main Camera").AddComponent<Camera>();
            }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }
    }
}
