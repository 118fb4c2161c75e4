using UnityEngine;
using System.Collections;
using System;

namespace SoltaVex.Core
{
	public class CoroutineWrapperBehaviour : MonoBehaviour
	{
		public event Action onComplete;
		public event Action onDestroyed;

		bool didComplete = false;

		// Use this to create a CoroutineWrapperBehaviour instance
		public static CoroutineWrapperBehaviour CreateOn(GameObject gameObject, IEnumerator coroutine, Action onCompleteHandler = null, Action onDestroyedHandler = null)
		{
			var instance = gameObject.AddComponent<CoroutineWrapperBehaviour>();

			if (onCompleteHandler != null)
				instance.onComplete += onCompleteHandler;

			if (onDestroyedHandler != null)
				instance.onDestroyed += onDestroyedHandler;

			instance.SetCoroutine(coroutine);

			return instance;
		}

		public void SetCoroutine(IEnumerator coroutine)
		{
			didComplete = false;
			StartCoroutine(CoroutineWrapper(coroutine));
		}

		IEnumerator CoroutineWrapper(IEnumerator coroutine)
		{
			// Run the provided coroutine. Note that this coroutine
			// will run to completion even if this MonoBehaviour is
			// destroyed along with the parent GameObject
			yield return StartCoroutine(coroutine);
			// Signal the action that we've finished
			didComplete = true;

			if (onComplete != null)
				onComplete();

			// Get rid of our instance
			Destroy(this);
		}

		void OnDestroy()
		{
			if (!didComplete)
			{
				if (onDestroyed != null)
					onDestroyed();
			}
		}
	}
}
