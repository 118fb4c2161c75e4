/*
 * Shows a floating icon and multiplier text for an upgrade perk, then reports when its animation
 * ends. The Business and Character overloads look up the multiplier for the perk type and call
 * Run(UpgradePerkType, double, Action). That method picks the perk icon from core configuration,
 * formats the text, stores the callback and fires Show. UpgradeFloatingTextBehaviour calls
 * HandleAnimationComplete when the animator leaves its state. permanentDisplayDone is stored here
 * but read and written only through its property.
 */
using SoltaVex;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UpgradeFloatingText : MonoBehaviour
{
    [SerializeField] Animator _animator;
    [SerializeField] Image _icon;
    [SerializeField] TextMeshProUGUI _text;

    private bool _permanentDisplayDone;
    private Action _completeCallback;

    public bool permanentDisplayDone { get { return _permanentDisplayDone; } set { _permanentDisplayDone = value; } }

    /// <summary>
    /// Firing Hide at setup resets the animated values, so the first Show starts from defaults.
    /// </summary>
    public void Setup()
    {
        //At init, we just need to play an animation to have it in proper default values whenever it is shown
        _animator.SetTrigger("Hide");
    }

    public void Run(Business business, UpgradePerkType upgradePerkType, Action onComplete)
    {
        // Businesses have no TapPower case. Any unhandled perk type leaves the icon, text and
        // callback untouched and never fires Show.
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                // Payout and timer multipliers are read at the business's cardUpgradeLevel; the
                // discount multiplier takes no level.
                Run(upgradePerkType, business.GetBusinessPayoutMultiplier(business.cardUpgradeLevel), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(upgradePerkType, business.GetBusinessTimerReductionMultiplier(business.cardUpgradeLevel), onComplete);
                break;
            case UpgradePerkType.Discount:
                Run(upgradePerkType, business.GetDiscountMultiplier(), onComplete);
                break;
        }
    }

    public void Run(Character character, UpgradePerkType upgradePerkType, Action onComplete)
    {
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                Run(upgradePerkType, character.GetPayoutMultiplier(), onComplete);
                break;
            case UpgradePerkType.TimerReduction:
                Run(upgradePerkType, character.GetTimerReductionMultiplier(), onComplete);
                break;
            case UpgradePerkType.Discount:
                Run(upgradePerkType, character.GetDiscountMultiplier(), onComplete);
                break;
            case UpgradePerkType.TapPower:
                Run(upgradePerkType, character.GetTapPowerMultiplier(), onComplete);
                break;
        }
    }

    public void Run(UpgradePerkType upgradePerkType, double multiplier, Action onComplete)
    {
        switch (upgradePerkType)
        {
            case UpgradePerkType.Payout:
                _icon.sprite = DataManager.instance.coreConfigurationData.payoutPerkIcon.asset;
                // mult is declared in this case, but the later cases assign and reuse it, because
                // all sections of a switch share one scope.
                float mult = (int)multiplier;
                if (multiplier != mult)
                {
                    _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
                }
                else
                {
                    _text.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
                }
                break;
            case UpgradePerkType.TimerReduction:
                _icon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
                // Truncating to int detects a fractional part. For 1.25, mult is 1, the values
                // differ, and the text becomes "x1.25". For 2.0, mult is 2, they match, and the
                // text is "x2".
                mult = (int)multiplier;
                if (multiplier != mult)
                {
                    // F2 gives exactly two decimals, so 0.9 shows as "x0.90". string.Format uses
                    // the current culture, so the decimal separator may be a comma.
                    _text.text = string.Format("x{0:F2}", multiplier);
                }
                else
                {
                    // A whole-number double prints without decimals here, e.g. 3.0 becomes "x3".
                    _text.text = string.Format("x{0}", multiplier);
                }
                break;
            case UpgradePerkType.Discount:
                _icon.sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
                mult = (int)multiplier;
                if (multiplier != mult)
                {
                    _text.text = string.Format("x{0:F2}", multiplier);
                }
                else
                {
                    _text.text = string.Format("x{0}", multiplier);
                }
                break;
            case UpgradePerkType.TapPower:
                _icon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                mult = (int)multiplier;
                if (multiplier != mult)
                {
                    _text.text = string.Format("x{0:F2}", multiplier);
                }
                else
                {
                    _text.text = string.Format("x{0}", multiplier);
                }
                break;
        }

        // Only the latest callback is kept, so a second Run before the animation ends replaces the
        // first.
        _completeCallback = onComplete;
        _animator.SetTrigger("Show");
    }

    /// <summary>
    /// Invoked by UpgradeFloatingTextBehaviour on state exit. The callback is not cleared, so every
    /// later call runs it again.
    /// </summary>
    public void HandleAnimationComplete()
    {
        if (_completeCallback != null)
        {
            _completeCallback();
        }
    }
}
