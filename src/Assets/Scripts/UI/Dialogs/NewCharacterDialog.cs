/*
 * Presents a newly obtained character: its name in upper case, large portrait, level-1 perk icon
 * and multiplier, linked business icon, and a backing sprite chosen by rarity. Setup locks input
 * and hides the continue button. NewCharacterPresentationBehaviour unlocks them through
 * HandleAnimationComplete when the presentation animator state exits. After that, a tap or the
 * back button runs the callback from Setup and then closes the dialog.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class NewCharacterDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _characterName;

    [SerializeField]
    private Image _businessIcon;

    [SerializeField]
    private Image _upgradePerkIcon;

    [SerializeField]
    private TextMeshProUGUI _currentValue;

    [SerializeField]
    private Image _characterImage;

    [SerializeField]
    private Sprite _commonBacking;

    [SerializeField]
    private Sprite _rareBacking;

    [SerializeField]
    private Sprite _epicBacking;

    [SerializeField]
    private Sprite _legendaryBacking;

    [SerializeField]
    private GameObject _continueButton;

    private Character _character;

    private Action _onAnimationComplete;

    private bool _tapsAllowed;

    public void Setup(Character character, Action onAnimationComplete)
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1);
        _character = character;
        _onAnimationComplete = onAnimationComplete;
        _characterName.text = character.characterData.displayName.ToUpper();
        _characterImage.sprite = _character.characterData.largeSprite;
        // Reset on every Setup, so a reused dialog stays locked until its animation finishes
        // again.
        _tapsAllowed = false;
        _continueButton.SetActive(false);

        // Only the first perk type at level 1 is displayed. The list must hold at least one entry,
        // otherwise indexing [0] throws.
        List<UpgradePerkType> upgradePerkTypes = _character.GetUpgradePerkTypes(1);
        switch (upgradePerkTypes[0])
        {
            case UpgradePerkType.Payout:
                float payoutMultiplier = character.GetPayoutMultiplier(1);
                _upgradePerkIcon.sprite = DataManager.instance.coreConfigurationData.payoutPerkIcon.asset;
                // The multiplier is printed with default float formatting, so 1.5 shows as "x1.5"
                // and 2 shows as "x2".
                _currentValue.text = $"x{payoutMultiplier}";
                break;
            case UpgradePerkType.TapPower:
                float tapPowerMultiplier = character.GetTapPowerMultiplier(1);
                _upgradePerkIcon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                // Tap power has no business of its own, so the tap-power icon also fills the
                // business slot. The check below still replaces it if the character has an upgrade
                // business.
                _businessIcon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
                _currentValue.text = $"x{tapPowerMultiplier}";
                break;
            case UpgradePerkType.Discount:
                float discountMultiplier = character.GetDiscountMultiplier(1);
                _upgradePerkIcon.sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
                _currentValue.text = $"x{discountMultiplier}";
                break;
            case UpgradePerkType.TimerReduction:
                float timerReductionMultiplier = character.GetTimerReductionMultiplier(1);
                _upgradePerkIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
                _currentValue.text = $"x{timerReductionMultiplier}";
                break;
        }

        // This runs after the perk switch, so a linked business icon takes priority. With no
        // linked business and a perk other than tap power, the business icon keeps whatever sprite
        // it already had.
        if (_character.characterData.upgradeBusinessData != null)
        {
            _businessIcon.sprite = _character.characterData.upgradeBusinessData.iconSprite;
        }

        // The backing goes on the dialog's own Image. A rarity outside these four cases leaves the
        // previous sprite in place.
        switch (_character.GetRarity())
        {
            case ItemRarity.Common:
                GetComponent<Image>().sprite = _commonBacking;
                break;
            case ItemRarity.Rare:
                GetComponent<Image>().sprite = _rareBacking;
                break;
            case ItemRarity.Epic:
                GetComponent<Image>().sprite = _epicBacking;
                break;
            case ItemRarity.Legendary:
                GetComponent<Image>().sprite = _legendaryBacking;
                break;
        }
    }

    public void HandleAnimationComplete()
    {
        _tapsAllowed = true;
        _continueButton.SetActive(true);
    }

    protected override void HandleBackButtonPressed()
    {
        HandleTap();
    }

    public void HandleTap()
    {
        // Before the presentation animation ends, input is ignored. Afterwards the callback fires
        // once, followed by Close.
        if (_tapsAllowed)
        {
            if (_onAnimationComplete != null)
            {
                _onAnimationComplete();
            }

            Close();
        }
    }
}
