// Stand-in for uPromise as vendored by SoltaVex (SoltaVex.ThirdParty.uPromise): a promise that is resolved or rejected once and then runs the callbacks waiting on it.
using System;
using System.Collections.Generic;

namespace SoltaVex.ThirdParty.uPromise
{
    public enum PromiseState
    {
        Pending,
        Resolved,
        Rejected
    }

    public class Promise
    {
        private PromiseState _state = PromiseState.Pending;
        private Exception _error;
        private readonly List<Action> _onResolved = new List<Action>();
        private readonly List<Action<Exception>> _onRejected = new List<Action<Exception>>();

        public PromiseState State { get { return _state; } }

        public void Resolve()
        {
            if (_state != PromiseState.Pending)
            {
                return;
            }
            _state = PromiseState.Resolved;
            foreach (Action callback in _onResolved)
            {
                callback();
            }
            _onResolved.Clear();
            _onRejected.Clear();
        }

        public void Reject(Exception error)
        {
            if (_state != PromiseState.Pending)
            {
                return;
            }
            _state = PromiseState.Rejected;
            _error = error;
            foreach (Action<Exception> callback in _onRejected)
            {
                callback(error);
            }
            _onResolved.Clear();
            _onRejected.Clear();
        }

        /// <summary>Runs onResolved (or onRejected) when the promise settles, at once if it already has.</summary>
        public Promise Then(Action onResolved, Action<Exception> onRejected = null)
        {
            switch (_state)
            {
                case PromiseState.Resolved:
                    onResolved?.Invoke();
                    break;
                case PromiseState.Rejected:
                    onRejected?.Invoke(_error);
                    break;
                default:
                    if (onResolved != null)
                    {
                        _onResolved.Add(onResolved);
                    }
                    if (onRejected != null)
                    {
                        _onRejected.Add(onRejected);
                    }
                    break;
            }
            return this;
        }
    }
}
