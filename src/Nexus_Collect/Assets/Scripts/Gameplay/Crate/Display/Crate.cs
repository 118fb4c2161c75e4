/*
 * Stores a callback run when the crate's opening animation ends; CleanUp clears it so later
 * completions do nothing.
 */
using System;
using UnityEngine;

public class Crate : MonoBehaviour
{
	private Action _onAnimationComplete;

	public void Setup(Action onAnimationComplete)
	{
		_onAnimationComplete = onAnimationComplete;
	}

	public void HandleOpenAnimationComplete()
	{
		if(_onAnimationComplete != null)
		{
			_onAnimationComplete();
		}
	}

	public void CleanUp()
	{
		_onAnimationComplete = null;
	}
}
