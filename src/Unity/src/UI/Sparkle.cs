/*
 * Stores one callback and runs it when the animation finishes. SparkleBehaviour calls
 * HandleAnimationComplete, and CleanUp drops the callback so later completions do nothing.
 */
using System;
using UnityEngine;

public class Sparkle : MonoBehaviour
{
    private Action _onAnimationComplete;
		
    public void Setup(Action onAnimationComplete)
    {
        _onAnimationComplete = onAnimationComplete;
    }
		
    public void HandleAnimationComplete()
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
