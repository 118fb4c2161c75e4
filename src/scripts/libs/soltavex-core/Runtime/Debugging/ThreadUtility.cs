using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace SoltaVex.Services.Debugging
{
	/// <summary>
	/// Hands work from other threads to the main thread. Queued actions are run, in order, by a hidden
	/// behaviour's Update, i.e. by the frame loop on the main thread.
	/// </summary>
	public static class ThreadUtility
	{
		static readonly Queue<Action> _queue = new Queue<Action>();
		static Dispatcher _dispatcher;
		static int _mainThreadId = -1;

		[RuntimeInitializeOnLoadMethod]
		static void Initialize()
		{
			_mainThreadId = Thread.CurrentThread.ManagedThreadId;
			EnsureDispatcher();
		}

		// Until the main thread is known (initialization or the first frame), the caller is taken to be on it.
		static bool isMainThread
		{
			get { return _mainThreadId == -1 || _mainThreadId == Thread.CurrentThread.ManagedThreadId; }
		}

		/// <summary>
		/// Runs the action on the main thread during the next frame, whatever thread calls.
		/// </summary>
		public static void QueueOnMainThread(Action action)
		{
			if (action == null)
			{
				return;
			}

			lock (_queue)
			{
				_queue.Enqueue(action);
			}

			if (isMainThread)
			{
				EnsureDispatcher();
			}
		}

		/// <summary>
		/// Runs the action at once when called on the main thread, otherwise queues it for the main thread.
		/// </summary>
		public static void RunOnMainThread(Action action)
		{
			if (action == null)
			{
				return;
			}

			if (isMainThread)
			{
				EnsureDispatcher();
				action();
			}
			else
			{
				QueueOnMainThread(action);
			}
		}

		static void EnsureDispatcher()
		{
			if (_dispatcher == null)
			{
				GameObject dispatcherObject = new GameObject("ThreadUtility");
				GameObject.DontDestroyOnLoad(dispatcherObject);
				_dispatcher = dispatcherObject.AddComponent<Dispatcher>();
			}
		}

		static void RunQueued()
		{
			_mainThreadId = Thread.CurrentThread.ManagedThreadId;

			int count;
			lock (_queue)
			{
				count = _queue.Count;
			}

			while (count-- > 0)
			{
				Action action;
				lock (_queue)
				{
					if (_queue.Count == 0)
					{
						return;
					}
					action = _queue.Dequeue();
				}
				action();
			}
		}

		class Dispatcher : MonoBehaviour
		{
			void Update()
			{
				RunQueued();
			}
		}
	}
}
