using System.Collections;
using System.Collections.Generic;
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Model for a dialog to show the reward the player is to receive
/// when a goal is completed
/// </summary>
public class GoalClaimedDialog : DialogBase
{
    [SerializeField]
    private TextMeshProUGUI _titleText;
    [SerializeField]
    private TextMeshProUGUI _footerText;
    [SerializeField]
    private Image _rewardIcon;
    [SerializeField]
    private GameObject _cardIcon;
    [SerializeField]
    private Transform _claimButton;
    [SerializeField]
    private Image _crowbar;
    [SerializeField]
    private GameObject _lockIcon;
    [SerializeField]
    private Animator _sparkleAnimator;

    private GoalTargetData _goalTargetData;

    [SerializeField]
    private float _playSparkleDelay = 1.0f;

    /// <summary>
    /// If target is a character that is not unlocked,
    /// reward player with new character unlock
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    public void Setup(GoalTargetData goalTargetData)
    {
        _goalTargetData = goalTargetData;

        _titleText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedTitle.GetLocalized();

        var amount = 0.0d;
        if (null != _goalTargetData.rewardAmount) {
            amount = _goalTargetData.rewardAmount.Evaluate(null, false);
        }

        _lockIcon.SetActive(false);
        _cardIcon.SetActive(false);

        if (_goalTargetData.rewardCharacter != null)
        {
            if (!UserData.current.IsCharacterUnlocked(_goalTargetData.rewardCharacter))
            {
                _goalTargetData.characterRewardIsCards = false;
                ShowNewCharacter(goalTargetData);
            }
            else
            {
                _goalTargetData.characterRewardIsCards = true;
                int cardRewardAmount = Singleton<DataManager>.instance.coreConfigurationData.GetCardRewardForUnlockedCharacter(_goalTargetData.rewardCharacter);

                ShowCards(_goalTargetData.rewardCharacter.upgradeCardData, cardRewardAmount);
            }
        }
        else if (_goalTargetData.rewardCrate != null)
        {
            ShowCrate(goalTargetData);
        }
        else if (_goalTargetData.rewardCard != null && _goalTargetData.rewardAmount != null)
        {
            ShowCards(goalTargetData, amount);
        }
        else if(_goalTargetData.rewardCurrency != UserData.Currency.None && _goalTargetData.rewardAmount != null)
        {
            ShowCurrency(goalTargetData, amount);
        }
        else
        {
            _footerText.text = _goalTargetData.rewardDescription.GetLocalized();
            _rewardIcon.gameObject.SetActive(false);
        }

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset, 1f);

    }

    /// <summary>
    /// Show that target is a character
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    private void ShowNewCharacter(GoalTargetData goalTargetData)
    {
        _lockIcon.SetActive(true);
        _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedNewCharacter.FormatLocalized(goalTargetData.rewardCharacter.displayName);
        _crowbar.gameObject.SetActive(false);
        AddRewardIcon(_goalTargetData.rewardCharacter.headSprite);

        StartCoroutine(PlaySparkle(_playSparkleDelay));
    }

    /// <summary>
    /// Show that reward is a crate
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    private void ShowCrate(GoalTargetData goalTargetData)
    {
        _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCrate.FormatLocalized(_goalTargetData.rewardCrate.displayName);
        _crowbar.gameObject.SetActive(true);
        AddRewardIcon(Singleton<DataManager>.instance.coreConfigurationData.GetChestIconForType(_goalTargetData.rewardCrate.chestArt, true));
    }

    /// <summary>
    /// Show that reward is a card
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    /// <param name="rewardAmount">Amount of card reward</param>
    private void ShowCards(GoalTargetData goalTargetData, double rewardAmount)
    {
        ShowCards(goalTargetData.rewardCard, rewardAmount);
    }

    /// <summary>
    /// Show that reward is a card
    /// </summary>
    /// <param name="cardData">Card data</param>
    /// <param name="rewardAmount">Amount of card reward</param>
    private void ShowCards(CardData cardData, double rewardAmount)
    {
        if (rewardAmount > 1)
        {
            _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCardsMultiple.FormatLocalized(rewardAmount, cardData.displayName);
            _crowbar.gameObject.SetActive(false);
        }
        else
        {
            _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCardsSingle.FormatLocalized(rewardAmount, cardData.displayName);
            _crowbar.gameObject.SetActive(false);
        }

        _cardIcon.SetActive(true);
        _rewardIcon.gameObject.SetActive(false);
        _crowbar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Show currency reward
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    /// <param name="rewardAmount">Amount of currency reward</param>
    private void ShowCurrency(GoalTargetData goalTargetData, double rewardAmount)
    {
        switch (_goalTargetData.rewardCurrency)
        {
            case UserData.Currency.Cash:
                ShowCash(goalTargetData, rewardAmount);
                break;
            case UserData.Currency.HashCoins:
                ShowHashCoins(goalTargetData, rewardAmount);
                break;
            case UserData.Currency.Liquor:
                ShowLiquor(goalTargetData, rewardAmount);
                break;
            default:
                _footerText.text = string.Empty;
                break;
        }

        AddRewardIcon(Singleton<DataManager>.instance.coreConfigurationData.GetCurrencySpriteFromCurrency(_goalTargetData.rewardCurrency));
        _crowbar.gameObject.SetActive(false);
    }

    /// <summary>
    /// Show that the currency reward is in cash
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    /// <param name="rewardAmount">Amount of cash reward</param>
    private void ShowCash(GoalTargetData goalTargetData, double rewardAmount)
    {
        string currencyName = Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Cash);

        _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyName);
    }

    /// <summary>
    /// Show that the currency reward is in hash coins
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    /// <param name="rewardAmount">Amount of hash coin reward</param>
    private void ShowHashCoins(GoalTargetData goalTargetData, double rewardAmount)
    {
        string currencyName = Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.HashCoins);
        if (rewardAmount > 1)
        {
            _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCurrencyMultiple.FormatLocalized(rewardAmount, currencyName);
        }
        else
        {
            _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyName);
        }
    }

    /// <summary>
    /// Show that the currency reward is in liquor
    /// </summary>
    /// <param name="goalTargetData">Goal target data</param>
    /// <param name="rewardAmount">Amount of liquor reward</param>
    private void ShowLiquor(GoalTargetData goalTargetData, double rewardAmount)
    {
        string currencyName = Singleton<DataManager>.instance.uiLocalizationSettings.GetCurrencyString(UserData.Currency.Liquor);

        _footerText.text = Singleton<DataManager>.instance.uiLocalizationSettings.goalClaimedCurrencySingle.FormatLocalized(rewardAmount, currencyName);
    }

    private IEnumerator PlaySparkle(float delay)
    {
        if (delay > 0.0f)
        {
            yield return new WaitForSeconds(delay);
        }
        _sparkleAnimator.SetTrigger("Sparkle");
    }

    protected override void OnClosed(DialogBase dialog)
    {
        GoalService.instance.CompleteGoal(_goalTargetData, false, (Vector2)_claimButton.position);
        _goalTargetData = null;
        base.OnClosed(dialog);
    }

    private void AddRewardIcon(Sprite icon)
    {
        _rewardIcon.sprite = icon;
    }
}
