/*
 * Renders one business as an entry on the upgrade screen: title, icon, level, payout per second,
 * associated character cards, renovate button and notification badge. Setup subscribes to the
 * business's upgrade event and to the user's cards, cash and liquor events, and each of these
 * leads to Refresh. OnDestroy removes those subscriptions. On the first OnScreenEnter a coroutine
 * waits for ScreenManager to supply the business display object, reparents it under _businessIcon,
 * fades it in, and applies the animator state. Later entries only re-apply that state. A business
 * that has not been purchased is tinted black and shows an unavailable button in place of the
 * renovate button.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Screens;

public class BusinessUpgradePanelItem : MonoBehaviour, IDuplicatable {
  [SerializeField] private Transform  _businessIcon;
  /// <summary>
  /// Assigned by SetupBusinessImage. UpdateBusinessImage and UpdateBusinessImageInScreen use it
  /// directly, so they depend on that coroutine having reached this assignment.
  /// </summary>
  private Animator  _businessAnimator;
  [SerializeField] private GameObject _spinner;
  [SerializeField] private Image      _smallBusinessIcon;

  [SerializeField] private TMPro.TextMeshProUGUI _titleText;
  [SerializeField] private TMPro.TextMeshProUGUI _businessUpgradeLevel;
  [SerializeField] private TMPro.TextMeshProUGUI _allUpgradesCompleteText;
  [SerializeField] private TMPro.TextMeshProUGUI _payoutPerSecText;
  [SerializeField] private Image                 _notification;
  [SerializeField] private Transform             _cardContainer;
  [SerializeField] private GameObject            _cardItemPrefab;
  [SerializeField] private RenovateButton        _renovateButtons;
  [SerializeField] private GameObject            _unavailableButton;
  [SerializeField] private TMPro.TextMeshProUGUI _unavailableText;
  private Action<Business>               _upgradePurchaseCallback;
  private Business                       _business;
  public RenovateButton                  renovateButtons => _renovateButtons;
  public Business                        business => _business;
  /// <summary>
  /// Set true only at the very end of SetupBusinessImage. A second OnScreenEnter before that point
  /// starts another setup.
  /// </summary>
  private bool                           _businessImageSetup;
  private List<AssociatedCharacterItem>  _characters;

  public void Setup(Business businessItem, Action<Business> upgradePurchaseCallback) {
    _businessImageSetup = false;
    _characters         = new List<AssociatedCharacterItem>();
    _business           = businessItem;
    _upgradePurchaseCallback = upgradePurchaseCallback;
    _renovateButtons.Setup(businessItem, upgradePurchaseCallback);
    _smallBusinessIcon.sprite = _business.businessData.smallIconSprite;
    _titleText.text           = _business.businessData.displayName;
    // All four handlers call Refresh. Each subscription is removed in OnDestroy.
    _business.onUpgraded     += HandleBusinessCardUpgraded;
    UserData.current.cards.onCardsChanged += HandleCardsChanged;
    UserData.current.onCashChanged        += HandleCurrencyChanged;
    UserData.current.onLiquorsChanged     += HandleCurrencyChanged;
    foreach (CharacterData characterData in _business.businessData.associatedCharacters)
    {
      GameObject w  = Instantiate(_cardItemPrefab);
      // Passing false keeps the card's local transform values, so the container's layout places it
      // rather than its world position.
      w.transform.SetParent(_cardContainer, false);
      AssociatedCharacterItem characterItem = w.GetComponent<AssociatedCharacterItem>();
      characterItem.Setup(characterData);
      _characters.Add(characterItem);
    }

    UpdateText();
    Refresh();
  }

  public void OnScreenEnter() {
    if (!_businessImageSetup) {
      StartCoroutine(SetupBusinessImage(_business));
    }
    else {
      StartCoroutine(UpdateBusinessImage());
    }

    foreach (AssociatedCharacterItem character in _characters)
    {
      character.OnScreenEnter();
    }


    UpdateText();
    Refresh();
  }
  
  /// <summary>
  /// Each frame, t advances by deltaTime / time and is capped at 1. With time 0.4 at 60 fps this
  /// takes about 24 frames. The target must have a CanvasGroup.
  /// </summary>
  private IEnumerator TransitionAlpha(GameObject targetObject, double startAlpha, double endAlpha, float time, Action onTransitionComplete = null) {
    float        t                 = 0f;
    CanvasGroup  targetCanvasGroup = targetObject.GetComponent<CanvasGroup>();

    do {
      t += Time.deltaTime / time;
      t =  Mathf.Min(1f, t);

      targetCanvasGroup.alpha = Mathf.Lerp((float)startAlpha, (float)endAlpha, t);
      yield return new WaitForEndOfFrame();
    } while (t < 1f);

    onTransitionComplete?.Invoke();
  }
  
  private IEnumerator SetupBusinessImage(Business business) {
    if (null != _spinner) {
      _spinner.SetActive(true);
    }

    yield return new WaitForEndOfFrame();

    GameObject businessDisplay = ScreenManager.instance.GetBusinessUpgradePrefab(business.businessData);

    // Polls every frame until ScreenManager returns the display object for this business.
    while (businessDisplay == null) {
      yield return new WaitForEndOfFrame();
      businessDisplay = ScreenManager.instance.GetBusinessUpgradePrefab(business.businessData);
    }

    yield return new WaitForEndOfFrame();

    // Alpha is zeroed before reparenting so the object does not appear at full opacity before the
    // fade starts.
    businessDisplay.GetComponent<CanvasGroup>().alpha = 0;
    businessDisplay.transform.SetParent(_businessIcon, false);
    _businessAnimator = businessDisplay.GetComponent<Animator>();

    yield return new WaitForEndOfFrame();
    
    // The fade is started without waiting for it, so the layout steps below run while it plays.
    StartCoroutine(TransitionAlpha(businessDisplay, 0, 1, 0.4f));

    RectTransform rect        =  businessDisplay.transform as RectTransform;
    // The ratio is captured from the current rect, for example 400x200 gives 2. With
    // HeightControlsWidth, the fitter then derives the width from the height, keeping that shape.
    float         aspectRatio = rect.rect.width / rect.rect.height;
    businessDisplay.GetComponent<AspectRatioFitter>().aspectMode  = AspectRatioFitter.AspectMode.HeightControlsWidth;
    businessDisplay.GetComponent<AspectRatioFitter>().aspectRatio = aspectRatio;
    yield return new WaitForEndOfFrame();
    businessDisplay.transform.localScale = Vector3.one;

    // Waits for the animator level, offset and tint to be applied before positioning the object.
    yield return StartCoroutine(UpdateBusinessImage());

    businessDisplay.transform.position = _businessIcon.position;
    // The spinner stays visible for another 0.35 seconds before it is hidden and setup is marked
    // done.
    yield return new WaitForSeconds(.35f);

    if (null != _spinner) {
      _spinner.SetActive(false);
    }

    _businessImageSetup = true;
  }

  /// <summary>
  /// Plays the upgrade display for the current level with CanShowUpgrade set, holds it for 3
  /// seconds, then freezes all animations.
  /// </summary>
  public IEnumerator UpdateBusinessImageInScreen()
  {
    _businessAnimator.enabled = true;
    _businessAnimator.SetInteger("Level",  _business.cardUpgradeLevel);
    _businessAnimator.SetBool("CanShowUpgrade", true);
    // businessRenovationOffsets is indexed by cardUpgradeLevel, so it needs an entry for every
    // level that can be reached.
    _businessIcon.localPosition = _business.businessData.businessRenovationOffsets[_business.cardUpgradeLevel];
    yield return new WaitForSeconds(3f);
    TurnOffBusinessAnimations();
    
  }
  
  private IEnumerator UpdateBusinessImage() {
    _businessAnimator.enabled = true;

    // A purchased business shows its current level and offset. One that is not purchased always
    // shows level 0.
    if (_business.purchased) {
      _businessAnimator.SetInteger("Level",  _business.cardUpgradeLevel);
      _businessAnimator.SetBool("IsUpgrade", false);
      _businessAnimator.SetBool("CanShowUpgrade", false);
      _businessIcon.localPosition = _business.businessData.businessRenovationOffsets[_business.cardUpgradeLevel];
      // Yields a frame so the animator can apply the new parameters before
      // TurnOffBusinessAnimations disables it.
      yield return new WaitForEndOfFrame();
    }
    else {
      _businessAnimator.SetInteger("Level",  0);
      _businessAnimator.SetBool("IsUpgrade", false);
      _businessAnimator.SetBool("CanShowUpgrade", false);
      _businessIcon.localPosition = _business.businessData.businessRenovationOffsets[0];
      yield return new WaitForEndOfFrame();
    }
    
    TurnOffBusinessAnimations();

    SetBusinessImageColors(business.purchased ? Color.white : Color.black);

  }

  /// <summary>
  /// Freezes the display object ScreenManager returns. Signs are set to the left orientation, and
  /// every Animator under it is disabled. BusinessAnimation and footprint components are also
  /// switched off. The two Update methods re-enable _businessAnimator at their start for this
  /// reason.
  /// </summary>
  private void TurnOffBusinessAnimations()
  {
    GameObject businessAsset = ScreenManager.instance.GetBusinessUpgradePrefab(business.businessData);

    var signs         = businessAsset.GetComponentsInChildren<BusinessSign>();
    for (int i = 0; i < signs.Length; i++)
    {
      signs[i].SetSign(MapPanelItem.BusinessOrientation.Left);
    }
    var animator      = businessAsset.GetComponentsInChildren<Animator>();
    var animations    = businessAsset.GetComponentsInChildren<BusinessAnimation>();
    var footprints    = businessAsset.GetComponentsInChildren<BusinessFootprintImage>();

    for (int i = 0; i < animator.Length; i++) {
      animator[i].enabled = false;
    }

    for (int i = 0; i < animations.Length; i++) {
      animations[i].turnOff();
    }

    for (int i = 0; i < footprints.Length; i++) {
      footprints[i].TurnOff();
    }
  }

  private void OnDestroy() {
    GameObject businessAsset = ScreenManager.instance.GetBusinessUpgradePrefab(business.businessData);

    if (null != businessAsset) {
      // The display object comes from ScreenManager and may be parented under this item. Detaching
      // it keeps it from being destroyed along with the item.
      businessAsset.transform.SetParent(null);
    }

    UserData.current.cards.onCardsChanged -= HandleCardsChanged;
    UserData.current.onCashChanged        -= HandleCurrencyChanged;
    UserData.current.onLiquorsChanged     -= HandleCurrencyChanged;

    if (_business != null) {
      _business.onUpgraded -= HandleBusinessCardUpgraded;
    }

    _upgradePurchaseCallback = null;
    _business                = null;
    _characters.Clear();
  }

  private void HandleCardsChanged() {
    Refresh();
  }

  private void HandleBusinessCardUpgraded(IUpgradeable upgradeable) {
    Refresh();
  }

  private void HandleCurrencyChanged(UserData user, double value) {
    Refresh();
  }

  public void UpdateText() {
    _businessUpgradeLevel.text = string.Format("Lvl {0}", _business.cardUpgradeLevel);
    // Payout and timer use the business level and the business's current multipliers. Example: a
    // payout of 100 over a 4-second timer gives 25 per second. With a timer of 0 or less, the raw
    // payout is shown.
    double payout = _business.businessData.GetPayout(_business.level, _business.payoutMultiplier);
    double timer = _business.businessData.GetTimerDuration(_business.level, _business.timerReductionMultiplier);
    double payoutPerSec;
    if (timer > 0)
    {
      payoutPerSec = payout / timer;
    }
    else
    {
      payoutPerSec = payout;
    }

    // The rate is shown only for a built business with auto-collect. Otherwise the fixed
    // placeholder text is shown.
    if (_business.isBuilt && _business.hasAutoCollect)
    {
      _payoutPerSecText.text           = FormattingUtilities.GetFormattedNumber(payoutPerSec, true);
    }
    else
    {
      _payoutPerSecText.text           = "     N/A";
    }
  }
  
  private void Refresh() {
    // Updates are skipped while the item is inactive. OnScreenEnter calls Refresh again, so
    // changes made while the item was hidden still show up.
    if (_business == null || !gameObject.activeInHierarchy) {
      return;
    }

    _renovateButtons.Refresh();

    UpgradeCosts _upgradeCosts = _business.GetUpgradeCosts();
    
    // Null costs mean there is no further upgrade, so the "all complete" text replaces the badge.
    // Otherwise the badge shows only when the user can afford the upgrade and the business is
    // built.
    if (_upgradeCosts != null) {
      bool canPurchaseUpgrade = UserData.current.CanAffordUpgrade(_business);
      _notification.gameObject.SetActive(canPurchaseUpgrade && _business.isBuilt);
      _allUpgradesCompleteText.gameObject.SetActive(false);
    }
    else {
      _notification.gameObject.SetActive(false);
      _allUpgradesCompleteText.gameObject.SetActive(true);
    }

    // Exactly one of the renovate and unavailable buttons is active, depending on whether the
    // business is purchased.
    _renovateButtons.gameObject.SetActive(business.purchased);
    _unavailableButton.SetActive(!business.purchased);
    
    if (!business.purchased)
    {
      _unavailableText.text                 = (string)UILocalizationSettings.main.availableSoon;

      SetBusinessImageColors(Color.black);
    }
    else
    {
      SetBusinessImageColors(Color.white);
    }
  }

  // IDuplicatable
  public bool IsReadyToDuplicate() {
    return true;
  }

  public GameObject CreateVisualDuplicate() {
    // The entire entry, including its children, is cloned. This component is then removed from the
    // clone so the copy is purely visual. Unity performs the Destroy at the end of the frame.
    GameObject result = Instantiate(gameObject);

    // destroy unnecessary components

    BusinessUpgradePanelItem dupeComponent = result.GetComponent<BusinessUpgradePanelItem>();

    Destroy(dupeComponent);

    return result;
  }

  public RectTransform getIconRect()
  {
    
    return _businessIcon.GetComponent<RectTransform>();
  }

  private void SetBusinessImageColors(Color color)
  {
    // Tints every Image under the icon, including any under the reparented display object.
    Image[] images = _businessIcon.GetComponentsInChildren<Image>();

    foreach (var image in images)
    {
      image.color = color;
    }
  }
}
