/*
 * Holds a callback and a prize count for a sparkle animation. HandlePrizeCountUpdate writes the
 * count into the optional text, and PrizeSparkleBehaviour calls HandleAnimationComplete. CleanUp
 * drops the callback, so later calls do nothing.
 */
using System;
using UnityEngine;
using TMPro;

public class PrizeSparkle : MonoBehaviour
{ 
    [SerializeField]
    TextMeshProUGUI _prizeCountText;
    Action _onAnimationComplete;
    int _newPrizeCount;

    public void Setup(Action onAnimationComplete, int newPrizeCount)
    {
        _onAnimationComplete = onAnimationComplete;
        _newPrizeCount = newPrizeCount;
    }

    public void HandlePrizeCountUpdate()
    {
        if (null != _prizeCountText)
        {
            _prizeCountText.text = _newPrizeCount.ToString();
        }
    }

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
}
