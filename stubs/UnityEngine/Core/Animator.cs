// Stand-in for Unity's Animator (UnityEngine): records its parameters; a played or triggered state, and the controller's default
// state when the animator becomes active and enabled, plays to its end at the next frame, telling the controller's
// StateMachineBehaviours (OnStateEnter, then OnStateExit).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly List<Animator> _pending = new List<Animator>();

        [SerializeField]
        private RuntimeAnimatorController _controller;
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> _integers = new Dictionary<string, int>();
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly HashSet<string> _triggers = new HashSet<string>();
        // States asked for (by Play, or by a trigger), played in order at the next frame.
        private readonly List<KeyValuePair<string, string>> _queuedStates = new List<KeyValuePair<string, string>>();
        private string _state = string.Empty;
        // Whether the animator is active and enabled (and so has entered its default state).
        private bool _entered;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set { _controller = value; }
        }

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            _triggers.Add(name);
            Queue(_controller == null ? name : _controller.StateFor(name), name);
        }

        public void SetBool(string name, bool value)
        {
            _bools[name] = value;
            QueueMapped(name);
        }

        // A trigger that is set and not yet used reads as true.
        public bool GetBool(string name)
        {
            bool value;
            return _bools.TryGetValue(name, out value) ? value : _triggers.Contains(name);
        }

        public void SetInteger(string name, int value)
        {
            _integers[name] = value;
            QueueMapped(name);
        }

        public int GetInteger(string name)
        {
            int value;
            return _integers.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            _floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return _floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void Play(string stateName)
        {
            Queue(stateName, null);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Queue(stateName, null);
        }

        // The current state, already played to its end.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(_state, 1f);
        }

        // Told by the engine when the animator's object or the animator itself may have turned on or off: on, it enters the
        // controller's default state; off, it is reset and enters it again when next turned on.
        internal void RefreshEntry(bool activeAndEnabled)
        {
            if (activeAndEnabled && !_entered && _controller != null && !string.IsNullOrEmpty(_controller._defaultState))
            {
                Queue(_controller._defaultState, null);
            }
            _entered = activeAndEnabled;
        }

        // A bool or integer leads to a state only when the controller names one for it.
        private void QueueMapped(string parameter)
        {
            if (_controller == null)
            {
                return;
            }
            string state = _controller.StateFor(parameter);
            if (state != parameter)
            {
                Queue(state, null);
            }
        }

        private void Queue(string state, string trigger)
        {
            _queuedStates.Add(new KeyValuePair<string, string>(state, trigger));
            lock (_pending)
            {
                if (!_pending.Contains(this))
                {
                    _pending.Add(this);
                }
            }
        }

        // Once a frame, after the coroutines: enabled animators on active objects play what was asked.
        internal static void UpdateAll()
        {
            Animator[] animators;
            lock (_pending)
            {
                animators = _pending.ToArray();
            }
            foreach (Animator animator in animators)
            {
                if (animator._destroyed)
                {
                    Forget(animator);
                }
                else if (animator.isActiveAndEnabled && !animator._gameObject._isAsset)
                {
                    Forget(animator);
                    animator.PlayQueued();
                }
            }
        }

        internal static void ClearPending()
        {
            lock (_pending)
            {
                _pending.Clear();
            }
        }

        private static void Forget(Animator animator)
        {
            lock (_pending)
            {
                _pending.Remove(animator);
            }
        }

        private void PlayQueued()
        {
            KeyValuePair<string, string>[] queued = _queuedStates.ToArray();
            _queuedStates.Clear();
            foreach (KeyValuePair<string, string> entry in queued)
            {
                if (entry.Value != null)
                {
                    _triggers.Remove(entry.Value);
                }
                _state = entry.Key;
                AnimatorStateInfo info = new AnimatorStateInfo(_state, 1f);
                StateMachineBehaviour[] behaviours = _controller == null || _controller._behaviours == null ? new StateMachineBehaviour[0] : _controller._behaviours.ToArray();
                foreach (StateMachineBehaviour behaviour in behaviours)
                {
                    if (behaviour != null)
                    {
                        Call(() => behaviour.OnStateEnter(this, info, 0));
                    }
                }
                foreach (StateMachineBehaviour behaviour in behaviours)
                {
                    if (behaviour != null)
                    {
                        Call(() => behaviour.OnStateExit(this, info, 0));
                    }
                }
                if (_destroyed)
                {
                    return;
                }
            }
        }

        private void Call(System.Action message)
        {
            try
            {
                message();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e, this);
            }
        }
    }
}
