/*
 * Deliberately triggers failures: division by zero, a call to an unlinked native function, a
 * recursive event chain, a null dereference and unbounded native allocation, each also wrapped as
 * a coroutine that fails on its first step.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using SoltaVex.Singletons;
using SoltaVex.Services.Localization;
using UnityEngine;
using SoltaVex.Services.Debugging;

namespace SoltaVex.RalleTo.DangerousNastyPieceOfDirt
{
	public class AppCrasherHelper
	{
		/// <summary>
		/// With "__Internal" the symbol is resolved from the app binary itself, so the call fails
		/// if no such function is linked.
		/// </summary>
		[DllImport("__Internal")]
		public static extern string getMissingFunction();

		public static void DivideByZero()
		{
			int a = 0;

			float b = 142323.5f;

			// Integer division by zero throws DivideByZeroException, while float division would
			// not.
			a = (int)b / a;
		}

		public static IEnumerator AsyncDivideByZero()
		{
			DivideByZero();

			yield return null;
		}

		public static void UnlinkedNativeMethodCall()
		{
			getMissingFunction();
		}

		public static IEnumerator AsyncUnlinkedNativeMethodCall()
		{
			UnlinkedNativeMethodCall();

			yield return null;
		}

		public static void TweakedStackOverflow()
		{
			var guyOne = new AGuy();
			var guyTwo = new AGuy();
			var guyThree = new AGuy();

			// These subscriptions form a cycle: guyOne firing calls guyTwo, which calls guyThree,
			// which calls guyOne again, recursing until the stack overflows.
			guyOne.SubscribeTo(guyThree);
			guyTwo.SubscribeTo(guyOne);
			guyThree.SubscribeTo(guyTwo);

			guyOne.MakeFire();
		}

		public static IEnumerator AsyncTweakedStackOverflow()
		{
			TweakedStackOverflow();

			yield return null;
		}

		public static void NullReference()
		{
			GameObject o = null;
			o.SetActive(true);
		}

		public static IEnumerator AsyncNullReference()
		{
			NullReference();

			yield return null;
		}

		public static void MemoryLeak()
		{
			while (true)
			{
				// Each pass allocates 10 KB of unmanaged memory that is never freed.
				Marshal.AllocHGlobal(10240);
			}
		}

		public static IEnumerator AsyncMemoryLeak()
		{
			MemoryLeak();

			yield return null;
		}
	}

	public class AGuy : ISubscribableGuy
	{
		public event Action OnEventRealized;

		public void SubscribeTo(ISubscribableGuy someGuy)
		{
			someGuy.OnEventRealized += MakeFire;
		}

		public void MakeFire()
		{
			if (OnEventRealized != null)
			{
				OnEventRealized();
			}
		}
	}
}
