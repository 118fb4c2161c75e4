/*
 * Shows one business as a card. Setup finds the player's Business for the given BusinessData,
 * fills in the name and icon, and subscribes to upgrade, liquor and card-count events so that the
 * level, card counter and progress bar stay current. Cleanup removes those same subscriptions, so
 * each Setup needs a matching Cleanup before the card is reused or destroyed. Pressing the card
 * plays a menu sound and passes the business to the listener set by SetCardPressedListener.
 */
using System;
using SoltaVex;
using SoltaVex.Core;
using SoltaVex.Core.Extensions;
using SoltaVex.Services.Debugging;
using SoltaVex.UI.Toasts;
using SoltaVex.UI.Widgets;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BusinessCardDisplay : MonoBehaviour, ICardPressedHandler<Business>, ICardDisplay, IDuplicatable
{
    public Business business
    {
        get
        {
            return _business;
        }
    }

    [SerializeField] protected TextMeshProUGUI _nameText;
    [SerializeField] protected Image _businessIcon;
    [SerializeField] protected TextMeshProUGUI _levelText;
    [SerializeField] protected TextMeshProUGUI _cardCountText;
    [SerializeField] protected Slider _cardCountProgressBar;

    protected Business _business;
    protected BusinessData _businessData;

    protected Action<Business> _onCardPressed;

    public virtual void Setup(ICardDisplayData cardDisplayData)
    {
        // A cardDisplayData that is not a BusinessData becomes null here, and the following lines
        // read from it, so callers must pass a BusinessData.
        _businessData = cardDisplayData as BusinessData;
        _business = UserData.current.GetBusinessFromBusinessData(_businessData);
        _businessIcon.sprite = _businessData.upgradeCardData.icon;
        _nameText.text = _businessData.displayName.ToUpper();
        Refresh();

        // Cleanup undoes these three subscriptions; calling Setup again without Cleanup first
        // would attach each handler twice.
        _business.onUpgraded += HandleBusinessUpgraded;
        UserData.current.onLiquorsChanged += HandleLiquorChanged;
        UserData.current.cards.onCardsChanged += HandleCardsChanged;
    }

    public virtual void Cleanup()
    {
        // The null checks let Cleanup run before Setup, or after the current user data is gone.
        if (_business != null)
        {
            _business.onUpgraded -= HandleBusinessUpgraded;
        }

        if (UserData.current != null)
        {
            UserData.current.onLiquorsChanged -= HandleLiquorChanged;
            UserData.current.cards.onCardsChanged -= HandleCardsChanged;
        }
    }

    public virtual void Refresh()
    {
        UpdateCardCountWidget();
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void SetNewNotificationState(bool state)
    {
    }

    public virtual void OnScreenEnter()
    {
        Refresh();
    }

    public virtual ItemRarity GetCardRarity()
    {
        return _businessData.businessRarity;
    }

    public virtual CardData GetCardData()
    {
        return _businessData.upgradeCardData;
    }

    public bool IsReadyToDuplicate()
    {
        return true;
    }

    public GameObject CreateVisualDuplicate()
    {
        // The clone copies every component, so the card-display script is destroyed on it to leave
        // a visual-only copy; Destroy takes effect after the current frame.
        GameObject duplicate = Instantiate(gameObject);
        ICardDisplay cardDisplay = duplicate.GetComponent<ICardDisplay>();
        GameObject.Destroy(cardDisplay as Component);
        return duplicate;
    }

    public virtual void SetCardPressedListener(Action<Business> onCardPressed)
    {
        _onCardPressed = onCardPressed;
    }

    public virtual void HandleCardPressed()
    {
        AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset, 1f);

        // With no listener set, a press still plays the sound but does nothing else.
        if (_onCardPressed != null) _onCardPressed(_business);
    }

    protected void UpdateCardCountWidget()
    {
        // Inactive cards skip the update; a later Refresh, for example from OnScreenEnter, brings
        // them up to date.
        if (_business != null && gameObject.activeInHierarchy)
        {
            int cardCount = _business.GetNumberOfOwnedCards();
            int level = _business.cardUpgradeLevel;
            _levelText.text = level.ToString();

            UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();
            // For example, 3 owned cards against a cost of 10 give a bar value of 0.3 and the text
            // "3/10"; owning more than the cost pushes the value above 1, which the Slider clamps
            // to its range.
            if (upgradeCosts != null && upgradeCosts.cards > 0)
            {
                _cardCountProgressBar.value = (float)cardCount / (float)upgradeCosts.cards;
                _cardCountText.text = string.Format("{0}/{1}", cardCount, upgradeCosts.cards);
            }
            else
            {
                // Missing costs or a card cost of zero are shown as complete, with a full bar and
                // the localized complete text.
                _cardCountProgressBar.value = 1;
                _cardCountText.text = DataManager.instance.uiLocalizationSettings.complete.GetLocalized();
            }
        }
    }

    protected void HandleBusinessUpgraded(IUpgradeable business)
    {
        UpdateCardCountWidget();
    }

    /// <summary>
    /// All three event handlers ignore their arguments and redo the whole widget update.
    /// </summary>
    protected void HandleLiquorChanged(UserData user, double value)
    {
        UpdateCardCountWidget();
    }

    protected void HandleCardsChanged()
    {
        UpdateCardCountWidget();
    }

    /// <summary>
    /// These explicit interface members expose the component's own gameObject and transform through
    /// ICardDisplay.
    /// </summary>
    GameObject ICardDisplay.gameObject => gameObject;
    Transform ICardDisplay.transform => transform;
}
