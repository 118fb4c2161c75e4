/*
 * Animates the local scale between the first-seen scale and that scale times _grownScale, keeping
 * at most one transition coroutine and restarting from the current scale on each call.
 */
using UnityEngine;
using System.Collections;
using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// Scales its transform up (Grow) or back to its first scale (Shrink) over a short time, e.g. for a selected button.
	/// </summary>
	public class ScaleTransitionUI : MonoBehaviour
	{
		[SerializeField] float _grownScale = 1.2f;
		[SerializeField] float _transitionTime = 0.15f;

		Vector3 _normalScale;
		bool _hasNormalScale;
		Coroutine _transition;

		public void Grow()
		{
			ScaleTo(normalScale * _grownScale);
		}

		public void Shrink()
		{
			ScaleTo(normalScale);
		}

		/// <summary>
		/// Captured on the first Grow or Shrink, not in Awake; with 1.2 and (1,1,1), Grow then
		/// targets (1.2,1.2,1.2).
		/// </summary>
		Vector3 normalScale
		{
			get
			{
				if (!_hasNormalScale)
				{
					_normalScale = transform.localScale;
					_hasNormalScale = true;
				}
				return _normalScale;
			}
		}

		void ScaleTo(Vector3 scale)
		{
			if (_transition != null)
			{
				StopCoroutine(_transition);
				_transition = null;
			}

			// Coroutines cannot start on an inactive object, so the scale jumps to its target.
			if (!gameObject.activeInHierarchy || _transitionTime <= 0f)
			{
				transform.localScale = scale;
				return;
			}

			_transition = StartCoroutine(Transition(scale));
		}

		IEnumerator Transition(Vector3 scale)
		{
			Vector3 startScale = transform.localScale;
			float time = 0f;

			while (time < _transitionTime)
			{
				// Unscaled time keeps the transition moving while Time.timeScale is 0.
				time += Time.unscaledDeltaTime;
				transform.localScale = Vector3.LerpUnclamped(startScale, scale, Math.Min(1f, time / _transitionTime));
				yield return null;
			}

			transform.localScale = scale;
			_transition = null;
		}
	}
}
