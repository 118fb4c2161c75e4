// Stand-in for Unity's MonoBehaviour (UnityEngine): a scripted component; the frame loop sends its messages and runs its coroutines.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        // Which of Unity's one-time messages this behaviour has had, and whether it is now enabled.
        internal bool _awakeCalled;
        internal bool _enableDispatched;
        internal bool _startCalled;

        // Unity runs the coroutine at once up to its first yield, then goes on with it frame by frame.
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (_gameObject == null || _destroyed || !_gameObject.activeInHierarchy || _gameObject._isAsset)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return CoroutineRunner.Start(this, routine);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = MessageTable.FindMethod(GetType(), methodName, 0);
            if (method == null || !typeof(IEnumerator).IsAssignableFrom(method.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null && routine._owner == this)
            {
                CoroutineRunner.Stop(routine);
            }
        }

        public void StopAllCoroutines()
        {
            CoroutineRunner.StopAll(this);
        }
    }
}
