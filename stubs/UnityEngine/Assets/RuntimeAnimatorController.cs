// Stand-in for Unity's RuntimeAnimatorController (UnityEngine): an animator's clips, its state-machine behaviours, its default state and which state each trigger plays.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object
    {
        [Serializable]
        internal class TriggerState
        {
            public string trigger;
            public string state;
        }

        [SerializeField]
        private AnimationClip[] _animationClips;
        // The behaviours the controller's states carry; each is told when a state starts and ends.
        [SerializeField]
        internal List<StateMachineBehaviour> _behaviours;
        // The state a trigger (or bool/int parameter) leads to; without an entry the state has the parameter's name.
        [SerializeField]
        internal List<TriggerState> _triggers;
        // The state the animator enters, and plays to its end, each time it becomes active and enabled; "" for none.
        [SerializeField]
        internal string _defaultState;

        internal RuntimeAnimatorController()
        {
        }

        public AnimationClip[] animationClips
        {
            get { return _animationClips ?? (_animationClips = new AnimationClip[0]); }
        }

        internal string StateFor(string parameter)
        {
            if (_triggers != null)
            {
                foreach (TriggerState entry in _triggers)
                {
                    if (entry != null && entry.trigger == parameter && !string.IsNullOrEmpty(entry.state))
                    {
                        return entry.state;
                    }
                }
            }
            return parameter;
        }
    }
}
