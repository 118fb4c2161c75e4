/*
 * Shows a level-up reward for either a character or a business. A Setup overload fills in the icon
 * and level text, adds one perk row for each multiplier that is above 1 now or at the next level,
 * and fires the "Shrink" animator trigger. HandleAnimationComplete then applies the upgrade to
 * whichever target is stored, checking the business first, and refreshes the level text and the
 * rows already created. OnClosed drops both targets, so a completion call after closing changes
 * nothing.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LevelUpDialog : DialogBase
{
    [SerializeField]
    private Image _rewardIcon;

    [SerializeField]
    private TextMeshProUGUI _levelText;

    [SerializeField]
    private GameObject _upgradePerkItemPrefab;

    [SerializeField]
    private Transform _upgradePerkItemContainer;

    [SerializeField]
    private Animator _animator;

    private Business _business;

    private Character _character;

    /// <summary>
    /// Each perk row stays null when its multiplier is 1 or less both now and at the next level,
    /// and HandleAnimationComplete uses that null to skip it.
    /// </summary>
    private UpgradePerkItem _payoutUpgradePerkItem;

    private UpgradePerkItem _timerReductionUpgradePerkItem;

    private UpgradePerkItem _discountUpgradePerkItem;

    public void Setup(Character character)
    {
        _character = character;
        _rewardIcon.sprite = character.characterData.largeSprite;
        _levelText.text = character.characterData.level.ToString();

        // A row is shown if the perk already applies or will apply after this upgrade. For
        // example, a payout multiplier of 1 now and 1.5 at level + 1 still gets a payout row.
        if (_character.GetPayoutMultiplier() > 1 || _character.GetPayoutMultiplier(_character.level + 1) > 1)
        {
            _payoutUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _payoutUpgradePerkItem.Setup(_character, UpgradePerkType.Payout, true);
            // Passing false to SetParent keeps the prefab's local layout values instead of
            // preserving its world position under the container.
            _payoutUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        if (_character.GetTimerReductionMultiplier() > 1 || _character.GetTimerReductionMultiplier(_character.level + 1) > 1)
        {
            _timerReductionUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _timerReductionUpgradePerkItem.Setup(_character, UpgradePerkType.TimerReduction, true);
            _timerReductionUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        if (_character.GetDiscountMultiplier() > 1 || _character.GetDiscountMultiplier(_character.level + 1) > 1)
        {
            _discountUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _discountUpgradePerkItem.Setup(_character, UpgradePerkType.Discount, true);
            _discountUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        // The upgrade itself is not applied here; it waits until HandleAnimationComplete runs.
        _animator.SetTrigger("Shrink");
    }

    public void Setup(Business business)
    {
        _business = business;
        _rewardIcon.sprite = business.businessData.iconSprite;
        _levelText.text = _business.cardUpgradeLevel.ToString();

        // For a business, current multipliers come from properties, and only the next-level values
        // come from the Get methods, keyed on cardUpgradeLevel.
        if (_business.payoutMultiplier > 1 || _business.GetPayoutMultiplier(_business.cardUpgradeLevel + 1) > 1)
        {
            _payoutUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _payoutUpgradePerkItem.Setup(_business, UpgradePerkType.Payout, true);
            _payoutUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        if (_business.timerReductionMultiplier > 1 || _business.GetTimerReductionMultiplier(_business.cardUpgradeLevel + 1) > 1)
        {
            _timerReductionUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _timerReductionUpgradePerkItem.Setup(_business, UpgradePerkType.TimerReduction, true);
            _timerReductionUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        if (_business.discountMultiplier > 1 || _business.GetDiscountMultiplier(_business.cardUpgradeLevel + 1) > 1)
        {
            _discountUpgradePerkItem = Instantiate(_upgradePerkItemPrefab).GetComponent<UpgradePerkItem>();
            _discountUpgradePerkItem.Setup(_business, UpgradePerkType.Discount, true);
            _discountUpgradePerkItem.transform.SetParent(_upgradePerkItemContainer, false);
        }

        _animator.SetTrigger("Shrink");
    }

    protected override void OnClosed(DialogBase dialog)
    {
        // Clearing both references makes HandleAnimationComplete do nothing if it runs after the
        // dialog has closed.
        _business = null;
        _character = null;

        base.OnClosed(dialog);
    }

    public void HandleAnimationComplete()
    {
        // The business is checked first, so if both targets were somehow set, only the business is
        // upgraded.
        if (_business != null)
        {
            _business.Upgrade();
            _levelText.text = _business.cardUpgradeLevel.ToString();
            if (_payoutUpgradePerkItem != null)
            {
                // Existing rows are run through Setup again so they show post-upgrade values. The
                // set of rows chosen in Setup is kept unchanged.
                _payoutUpgradePerkItem.Setup(_business, UpgradePerkType.Payout, true);
            }

            if (_timerReductionUpgradePerkItem != null)
            {
                _timerReductionUpgradePerkItem.Setup(_business, UpgradePerkType.TimerReduction, true);
            }

            if (_discountUpgradePerkItem != null)
            {
                _discountUpgradePerkItem.Setup(_business, UpgradePerkType.Discount, true);
            }
        }
        else if (_character != null)
        {
            _character.Upgrade();
            _levelText.text = _character.characterData.level.ToString();
            if (_payoutUpgradePerkItem != null)
            {
                _payoutUpgradePerkItem.Setup(_character, UpgradePerkType.Payout, true);
            }

            if (_timerReductionUpgradePerkItem != null)
            {
                _timerReductionUpgradePerkItem.Setup(_character, UpgradePerkType.TimerReduction, true);
            }

            if (_discountUpgradePerkItem != null)
            {
                _discountUpgradePerkItem.Setup(_character, UpgradePerkType.Discount, true);
            }
        }
    }
}
