// Stand-in for Unity's animation events (UnityEngine): an event at the end of a state's clip, which calls the named method on the
// components of the animator's object. Data lists it among the controller's behaviours ("_state": "" for every state).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationEventBehaviour : StateMachineBehaviour
    {
        [SerializeField]
        private string _state;
        [SerializeField]
        private string _function;

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if (!string.IsNullOrEmpty(_state) && !stateInfo.IsName(_state))
            {
                return;
            }
            foreach (MonoBehaviour behaviour in animator.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(_function, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(behaviour, null);
                }
            }
        }
    }
}
