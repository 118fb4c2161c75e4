// Stand-in for Unity's coroutine scheduler (UnityEngine): resumes each running coroutine when what it yielded is over.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class CoroutineRunner
    {
        // A coroutine that keeps finishing nested routines without ever waiting is made to wait a frame after this many steps.
        private const int MaxStepsPerResume = 100000;

        private static readonly List<Coroutine> _running = new List<Coroutine>();

        /// <summary>
        /// Here a routine starts and runs its first step even when the owner's object is inactive;
        /// Unity logs an error and starts nothing in that case.
        /// </summary>
        public static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine();
            coroutine._owner = owner;
            coroutine._stack.Push(routine);
            _running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        public static void Stop(Coroutine coroutine)
        {
            Finish(coroutine);
        }

        public static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine._owner == (object)owner)
                {
                    Finish(coroutine);
                }
            }
        }

        public static void Clear()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                Finish(coroutine);
            }
            _running.Clear();
        }

        // Once a frame, after Update: every coroutine whose wait is over goes on.
        public static void RunFrame()
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine._done || coroutine._waitEndOfFrame || coroutine._waitFixedUpdate)
                {
                    continue;
                }
                if (!OwnerRuns(coroutine))
                {
                    Finish(coroutine);
                    continue;
                }
                if (IsReady(coroutine))
                {
                    Advance(coroutine);
                }
            }
        }

        public static void RunEndOfFrame()
        {
            RunWaiting(false);
        }

        // After each physics step: the coroutines that yielded WaitForFixedUpdate go on.
        public static void RunFixedUpdate()
        {
            RunWaiting(true);
        }

        private static void RunWaiting(bool fixedUpdate)
        {
            foreach (Coroutine coroutine in _running.ToArray())
            {
                if (coroutine._done || !(fixedUpdate ? coroutine._waitFixedUpdate : coroutine._waitEndOfFrame))
                {
                    continue;
                }
                if (!OwnerRuns(coroutine))
                {
                    Finish(coroutine);
                    continue;
                }
                Advance(coroutine);
            }
        }

        private static bool OwnerRuns(Coroutine coroutine)
        {
            MonoBehaviour owner = coroutine._owner;
            return !owner._destroyed && owner._gameObject != null && owner._gameObject.activeInHierarchy;
        }

        private static bool IsReady(Coroutine coroutine)
        {
            if (Time.frameCount <= coroutine._yieldFrame)
            {
                return false;
            }
            if (coroutine._waitCoroutine != null)
            {
                return coroutine._waitCoroutine._done;
            }
            if (coroutine._waitOperation != null)
            {
                return coroutine._waitOperation.isDone;
            }
            if (coroutine._resumeAtTime >= 0)
            {
                return Time.timeAsDouble >= coroutine._resumeAtTime;
            }
            return true;
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine._done = true;
            coroutine._stack.Clear();
            coroutine.ClearWait();
            _running.Remove(coroutine);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        private static void Advance(Coroutine coroutine)
        {
            coroutine.ClearWait();
            int steps = 0;
            while (!coroutine._done)
            {
                IEnumerator top = coroutine._stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, coroutine._owner);
                    Finish(coroutine);
                    return;
                }
                if (coroutine._done)
                {
                    return;
                }
                coroutine._yieldFrame = Time.frameCount;
                if (!moved)
                {
                    coroutine._stack.Pop();
                    if (coroutine._stack.Count == 0)
                    {
                        Finish(coroutine);
                        return;
                    }
                    // Unity has no such limit: there, a routine that never waits stops the frame
                    // from ending, while here it goes on at the next frame.
                    if (++steps > MaxStepsPerResume)
                    {
                        return;
                    }
                    continue;
                }

                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    // A nested routine (a CustomYieldInstruction or WWW too) runs at once, inside this coroutine.
                    coroutine._stack.Push(nested);
                    if (++steps > MaxStepsPerResume)
                    {
                        return;
                    }
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                {
                    coroutine._resumeAtTime = Time.timeAsDouble + wait._seconds;
                }
                else if (yielded is WaitForEndOfFrame)
                {
                    coroutine._waitEndOfFrame = true;
                }
                else if (yielded is WaitForFixedUpdate)
                {
                    coroutine._waitFixedUpdate = true;
                }
                else if (yielded is Coroutine other)
                {
                    if (!other._done)
                    {
                        coroutine._waitCoroutine = other;
                    }
                }
                else if (yielded is AsyncOperation operation)
                {
                    coroutine._waitOperation = operation;
                }
                return;
            }
        }
    }
}
