/*
 * Shows the cost of buying a business's next card-upgrade level and lets the player pay for it in
 * hashcoins. Setup fills in the level labels and the current and next payout and timer
 * multipliers. It also works out how many cards and how much liquor the player is short of, and
 * turns those shortfalls into one hashcoin price. Setup stores that price and the shortfalls in
 * fields, and OnPurchaseButtonPressed depends on them, so Setup must run first. On purchase the
 * dialog deducts the price, grants the missing cards and liquor, and passes the business to the
 * callback; if the player lacks hashcoins it opens an upsell dialog instead.
 */
using SoltaVex.Core;
using SoltaVex.Structs;
using System;
using UnityEngine;
using UnityEngine.UI;

public class BuyUpgradeBusinessDialog : DialogBase, IDuplicatable {
  [SerializeField] private Button         _purchaseButton;
  [SerializeField] private TMPro.TextMeshProUGUI _priceText;
  [SerializeField] private TMPro.TextMeshProUGUI _noButtonText;

  [SerializeField] private GameObject             _cashRightSide;
  [SerializeField] private TMPro.TextMeshProUGUI _cashCurrentMultiplier;
  [SerializeField] private TMPro.TextMeshProUGUI _cashNextMultiplier;
  [SerializeField] private GameObject            _timeRightSide;
  [SerializeField] private TMPro.TextMeshProUGUI _timeCurrentMultiplier;
  [SerializeField] private TMPro.TextMeshProUGUI _timeNextMultiplier;

  [SerializeField] private TMPro.TextMeshProUGUI _currentLevel;
  [SerializeField] private TMPro.TextMeshProUGUI _nextLevel;

  [SerializeField] private Image _smallBusinessIcon;

  [SerializeField] private TMPro.TextMeshProUGUI _missingText;
  [SerializeField] private GameObject            _cardsContainer;
  [SerializeField] private TMPro.TextMeshProUGUI _cardsRequiredText;
  [SerializeField] private GameObject            _liquorContainer;
  [SerializeField] private TMPro.TextMeshProUGUI _liquorRequiredText;
  [SerializeField] private GameObject            _requirementsLayout;
  

  private Action<Business> _onUpgradePurchased;
  private Business         _business;
  private Animator _animator;
  /// <summary>
  /// Total hashcoin cost from Setup: the card cost plus the liquor cost. OnPurchaseButtonPressed
  /// checks the balance against it and deducts it.
  /// </summary>
  private double           _hashcoinPrice;
  /// <summary>
  /// Cards still missing after subtracting what the user holds, clamped to zero. On purchase
  /// exactly this many cards are granted.
  /// </summary>
  private int _requiredCards;
  private double _requiredLiquor;

  public Button    purchaseButton  => _purchaseButton;
  public Business business => _business;

  public void Setup(Business business, Action<Business> onUpgradePurchased) {
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);

    _onUpgradePurchased = onUpgradePurchased;
    _business           = business;
    // May be null, in which case IsReadyToDuplicate treats the dialog as ready.
    _animator = GetComponent<Animator>();
    
    // icons
    _smallBusinessIcon.sprite = _business.businessData.smallIconSprite;

    // current level
    _currentLevel.text = string.Format("Lvl {0}", _business.cardUpgradeLevel);

    // upgrade level
    _nextLevel.text = string.Format("Lvl {0}", _business.cardUpgradeLevel + 1);

    // multipliers
    float currentPayoutMultiplier = business.GetBusinessPayoutMultiplier(_business.cardUpgradeLevel);
    _cashCurrentMultiplier.text = string.Format("x{0}", Math.Round(currentPayoutMultiplier, 1));

    // The next-level values are computed for one level above GetUpgradeLevel(), while the current
    // values use cardUpgradeLevel.
    float nextPayoutMultiplier = business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel() + 1);

    float currentTimerMultiplier = business.GetBusinessTimerReductionMultiplier(_business.cardUpgradeLevel);
    _timeCurrentMultiplier.text = string.Format("x{0}", Math.Round(currentTimerMultiplier, 1));
    
    float nextTimerMultiplier = business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel() + 1);

    // The right-hand "next" value is shown only when the multiplier changes. Nothing here hides
    // it, so if the values are equal it keeps whatever active state it already had.
    if (currentTimerMultiplier != nextTimerMultiplier)
    {
      _timeRightSide.SetActive(true);
      _timeNextMultiplier.text = string.Format("x{0}", Math.Round(nextTimerMultiplier, 1));
    }

    if (currentPayoutMultiplier != nextPayoutMultiplier)
    {
      _cashRightSide.SetActive(true);
      _cashNextMultiplier.text = string.Format("x{0}", Math.Round(nextPayoutMultiplier, 1));
    }

    _noButtonText.text  = DataManager.instance.uiLocalizationSettings.renovationPurchaseNoWay.GetLocalized();
    _missingText.text = DataManager.instance.uiLocalizationSettings.renovationPurchaseMissing.GetLocalized();

    // params
    int    currentCardAmount = UserData.current.cards.GetCardAmount(_business.businessData.upgradeCardData.cardType);
    double currentLiquorAmount    = UserData.current.liquors;

    UpgradeCosts upgradeCosts = _business.GetUpgradeCosts();
    
    // Example: the upgrade costs 10 cards and the user holds 4, so 6 are required. If the user
    // holds 12 the result is -2, which is clamped to 0 and the cards row is hidden.
    _requiredCards  = upgradeCosts.cards - currentCardAmount;
    if (_requiredCards <= 0)
    {
      _requiredCards = 0;
      _cardsContainer.gameObject.SetActive(false);
    }
    _requiredLiquor = upgradeCosts.liquor - currentLiquorAmount;
    if (_requiredLiquor <= 0)
    {
      _requiredLiquor = 0;
      _liquorContainer.gameObject.SetActive(false);
    }

    // This re-activates a row that an earlier Setup on the same instance may have hidden.
    if (_requiredCards > 0) 
    {
      _cardsContainer.gameObject.SetActive(true);
      _cardsRequiredText.text = string.Format("{0}", _requiredCards);
    }

    if (_requiredLiquor > 0)
    {
      _liquorContainer.gameObject.SetActive(true);
      // The "0" format rounds to a whole number for display, so 2.6 shows as "3". The stored value
      // keeps its fraction.
      _liquorRequiredText.text = string.Format("{0:0}", _requiredLiquor);
    }

    // The rows were just toggled, so the layouts are rebuilt now. The child containers go first
    // and the parent layout last, so the parent sizes itself from up-to-date children in this
    // frame.
    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_liquorContainer.transform);
    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_cardsContainer.transform);
    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)_requirementsLayout.transform);

    // Each shortfall is priced separately by the core configuration, and the two prices are
    // summed. When a shortfall is zero, that cost function receives 0.
    double cardHashcoinPrice   = DataManager.instance.coreConfigurationData.GetMissingBusinessCardHashcoinCost(_requiredCards);
    double liquorHashcoinPrice = DataManager.instance.coreConfigurationData.GetMissingLiquorHashcoinCost(_requiredLiquor);
    _hashcoinPrice = cardHashcoinPrice + liquorHashcoinPrice;
    _priceText.text = string.Format("{0:0}", _hashcoinPrice);
  }

  /// <summary>
  /// Drops the business and the callback so the closed dialog no longer references them.
  /// </summary>
  protected override void OnClosed(DialogBase dialog) {
    _onUpgradePurchased = null;
    _business           = null;
    base.OnClosed(dialog);
  }

  // IDuplicatable

  public bool IsReadyToDuplicate() {
    // The dialog is ready when it has no Animator, or when layer 0's current state has played
    // through once (normalizedTime of 1 or more).
    return _animator != null ? _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f : true;
  }

  public GameObject CreateVisualDuplicate() {
    // Only the purchase button's GameObject is cloned for the visual duplicate, not the whole
    // dialog.
    GameObject result = Instantiate(purchaseButton.gameObject); 
    return result;
  }

  public void OnPurchaseButtonPressed() {
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);

    // Purchases only when a callback exists and the balance covers the price.
    if (_onUpgradePurchased != null && UserData.current.hashCoins >= _hashcoinPrice) {
      // The price is deducted first. Then the missing cards and liquor are added, which leaves the
      // user holding exactly what the upgrade costs. Applying the upgrade itself is left to the
      // callback. Each call passes the next level number (cardUpgradeLevel + 1).
      UserData.current.RemoveCurrency(UserData.Currency.HashCoins, _hashcoinPrice, true, "Renovate Business", string.Empty, "business", string.Empty, _business.dataName, string.Empty, 0, _business.cardUpgradeLevel+1);
      UserData.current.cards.AddCards(_business.GetCardData().cardType, _requiredCards, true, "Renovate Business", string.Empty, "business", _business.dataName, _business.cardUpgradeLevel + 1);
      UserData.current.AddCurrency(UserData.Currency.Liquor, _requiredLiquor, true, "Renovate Business", string.Empty, "business", string.Empty, _business.dataName, string.Empty, 0, _business.cardUpgradeLevel + 1);
      _onUpgradePurchased.Invoke(_business);
    } else if (UserData.current.hashCoins < _hashcoinPrice)
    {
      ScreenManager.instance.ShowDialogAsync<HashcoinUpsellDialog>("HashcoinUpsellDialog", true, false,
                                                                    dialog => dialog.Setup());
    }
    
    // The dialog closes on every press, whether it purchased, showed the upsell, or did nothing.
    Close();
  }

  protected override void HandleBackButtonPressed()
  {
    var dimScreen = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
    // The back button is ignored while a DimScreen exists under the effects container, or while
    // the dialog's opening animation is still playing.
    if (dimScreen != null || !IsReadyToDuplicate())
    {
      return;
    }

    HandleCloseButtonPress();
  }
}
