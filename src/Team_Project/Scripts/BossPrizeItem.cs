/*
 * Holds a callback to run when an animation finishes. BossPrizeItemBehaviour triggers it, and
 * CleanUp drops it.
 */
using UnityEngine;
using System;

public class BossPrizeItem : MonoBehaviour
{
    private Action _onAnimationComplete;

    #region Public Functions

    public void Setup(Action onAnimationComplete)
    {
        _onAnimationComplete = onAnimationComplete;
    }

    /// <summary>
    /// Does nothing if no callback is set or CleanUp has cleared it.
    /// </summary>
    public void HandleAnimationComplete()
    {
        if (_onAnimationComplete != null)
        {
            _onAnimationComplete();
        }
    }

    public void CleanUp()
    {
        _onAnimationComplete = null;
    }
    #endregion
}
