// Stand-in for the TaskManager coroutine library as vendored by SoltaVex (SoltaVex.ThirdParty.TaskManager): coroutines that run without a MonoBehaviour of their own, and can be paused, unpaused and stopped.
using System;
using System.Collections;
using UnityEngine;

namespace SoltaVex.ThirdParty.TaskManager
{
    public class TaskManager : MonoBehaviour
    {
        private static TaskManager _singleton;

        /// <summary>
        /// One running (or waiting to run) coroutine. Finished is raised once when it ends; its argument
        /// is true when it was ended by Stop() rather than by running out.
        /// </summary>
        public class TaskState
        {
            private readonly IEnumerator _coroutine;
            private bool _running;
            private bool _paused;
            private bool _stopped;

            public delegate void FinishedHandler(bool manual);

            public event FinishedHandler Finished;

            public TaskState(IEnumerator coroutine)
            {
                _coroutine = coroutine;
            }

            public bool Running { get { return _running; } }
            public bool Paused { get { return _paused; } }

            public void Pause()
            {
                _paused = true;
            }

            public void Unpause()
            {
                _paused = false;
            }

            /// <summary>Starts the coroutine on the hidden host; yield the result to wait until it ends.</summary>
            public Coroutine Start()
            {
                _running = true;
                return Host().StartCoroutine(CallWrapper());
            }

            public void Stop()
            {
                _stopped = true;
                _running = false;
            }

            private IEnumerator CallWrapper()
            {
                yield return null;

                IEnumerator e = _coroutine;
                while (_running)
                {
                    if (_paused)
                    {
                        yield return null;
                    }
                    else if (e != null && e.MoveNext())
                    {
                        yield return e.Current;
                    }
                    else
                    {
                        _running = false;
                    }
                }

                FinishedHandler handler = Finished;
                if (handler != null)
                {
                    handler(_stopped);
                }
            }
        }

        public static TaskState CreateTask(IEnumerator coroutine)
        {
            return new TaskState(coroutine);
        }

        // The hidden object the tasks run on, made when first needed and kept across scene loads.
        private static TaskManager Host()
        {
            if (_singleton == null)
            {
                GameObject go = new GameObject("TaskManager");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _singleton = go.AddComponent<TaskManager>();
            }
            return _singleton;
        }
    }
}
