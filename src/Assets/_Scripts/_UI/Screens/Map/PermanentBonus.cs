/*
 * Shows a multiplier label with an animation and reports back when the animation ends. The
 * Business and Character overloads fetch the multiplier that matches the perk type. They pass it
 * to Run(double, Action), which writes "x" plus the formatted number, stores the callback and
 * fires the Show trigger. HandleAnimationComplete then runs the stored callback. Setup first
 * drives the animator to its Hidden state.
 */
using System;
using SoltaVex;
using UnityEngine;
using TMPro;


public class PermanentBonus : MonoBehaviour
{
    [SerializeField] Animator _animator;
    [SerializeField] TextMeshProUGUI _text;

    private Action _completeCallback;

    public void Setup()
    {
        _animator.SetTrigger("Hidden");
    }

    public void Run(Business business, UpgradePerkType upgradePerkType, Action onComplete)
    {
        // There is no TapPower case for businesses. A perk type with no case does nothing: no
        // text, no animation, and onComplete is never stored or called.
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                // Business payout and timer multipliers are read at the business's
                // cardUpgradeLevel; the discount multiplier takes no level.
                Run(business.GetBusinessPayoutMultiplier(business.cardUpgradeLevel), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(business.GetBusinessTimerReductionMultiplier(business.cardUpgradeLevel), onComplete);
                break;
            case UpgradePerkType.Discount:
                Run(business.GetDiscountMultiplier(), onComplete);
                break;
        }
    }
    public void Run(Character character, UpgradePerkType upgradePerkType, Action onComplete)
    {
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                Run(character.GetPayoutMultiplier(), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(character.GetTimerReductionMultiplier(), onComplete);
                break;
            case UpgradePerkType.Discount:
                Run(character.GetDiscountMultiplier(), onComplete);
                break;
            case UpgradePerkType.TapPower:
                Run(character.GetTapPowerMultiplier(), onComplete);
                break;
        }
    }
    public void Run(double multiplier, Action onComplete)
    {
        float mult = (int)multiplier;
        if (multiplier != mult)
        {
            _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
        }
        else
        {
            _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
        }

        // Only the latest callback is kept, so a second Run before the animation ends replaces the
        // first one.
        _completeCallback = onComplete;
        _animator.SetTrigger("Show");
    }

    /// <summary>
    /// A null callback is skipped. The field is not cleared afterwards, so a later call runs the
    /// same callback again.
    /// </summary>
    public void HandleAnimationComplete()
    {
        if (_completeCallback != null)
        {
            _completeCallback();
        }
    }
}
