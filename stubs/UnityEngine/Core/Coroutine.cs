// Stand-in for Unity's Coroutine (UnityEngine): a running coroutine, as StartCoroutine returns it; other coroutines can yield it.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour _owner;
        // The routine and the nested routines it yielded, innermost on top.
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal bool _done;

        // What it waits for before it goes on.
        internal int _yieldFrame;
        internal double _resumeAtTime = -1;
        internal bool _waitEndOfFrame;
        internal bool _waitFixedUpdate;
        internal Coroutine _waitCoroutine;
        internal AsyncOperation _waitOperation;

        internal Coroutine()
        {
        }

        internal void ClearWait()
        {
            _resumeAtTime = -1;
            _waitEndOfFrame = false;
            _waitFixedUpdate = false;
            _waitCoroutine = null;
            _waitOperation = null;
        }
    }
}
