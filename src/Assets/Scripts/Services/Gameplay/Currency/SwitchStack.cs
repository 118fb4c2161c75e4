using System;
using System.Collections.Generic;

namespace SoltaVex.Services.Gameplay.Currency
{
    /// <summary>
    /// A switch that several owners can hold on at once: it is on while at least one owner has pushed it and not
    /// popped it yet, and off otherwise. <see cref="onSwitch"/> is raised each time it turns on or off.
    /// </summary>
    public class SwitchStack
    {
        private readonly List<object> _owners = new List<object>();

        /// <summary>
        /// Raised with the stack and its new state (true for on) when the state changes.
        /// </summary>
        public event Action<SwitchStack, bool> onSwitch;

        public bool On { get { return _owners.Count > 0; } }

        public bool Off { get { return _owners.Count == 0; } }

        /// <summary>
        /// Holds the switch on for <paramref name="owner"/> (once per owner).
        /// </summary>
        public void Push(object owner)
        {
            if (_owners.Contains(owner))
            {
                return;
            }

            _owners.Add(owner);
            if (_owners.Count == 1)
            {
                RaiseSwitch();
            }
        }

        /// <summary>
        /// Releases the hold of <paramref name="owner"/>; the switch turns off when no owner holds it any more.
        /// </summary>
        public void Pop(object owner)
        {
            if (_owners.Remove(owner) && _owners.Count == 0)
            {
                RaiseSwitch();
            }
        }

        private void RaiseSwitch()
        {
            if (onSwitch != null)
            {
                onSwitch(this, On);
            }
        }
    }
}
