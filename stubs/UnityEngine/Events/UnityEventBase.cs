// Stand-in for Unity's UnityEventBase (UnityEngine.Events): the listener list shared by every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        // Runtime listeners are not serialized: a copied object starts without them, as in Unity.
        [NonSerialized]
        private List<Delegate> _calls;

        private List<Delegate> calls
        {
            get { return _calls ?? (_calls = new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            if (call == null || _calls == null)
            {
                return;
            }

            // Every registration of the same target and method goes, as in Unity.
            _calls.RemoveAll(c => c.Equals(call));
        }

        // Listeners added or removed while the event runs take effect on the next Invoke.
        protected Delegate[] GetCalls()
        {
            return _calls == null ? Array.Empty<Delegate>() : _calls.ToArray();
        }

        public int GetListenerCount()
        {
            return _calls == null ? 0 : _calls.Count;
        }

        public void RemoveAllListeners()
        {
            if (_calls != null)
            {
                _calls.Clear();
            }
        }
    }
}
