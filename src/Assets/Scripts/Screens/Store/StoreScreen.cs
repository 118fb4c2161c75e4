/*
 * Builds the store's lists (character cards, trunks, time skips, liquor and hash coins) in
 * Initialize, and rebuilds cards or trunks when UserData raises card-update or new-season events.
 * OnScreenEnter hooks StoreService purchase events, sets HUD visibility, starts a countdown
 * coroutine for the card reset timer and scrolls to the top; OnScreenExit undoes the hooks and
 * stops the timer. Scroll requests wait until the Store screen is current, find a target object
 * and animate the ScrollRect through ScrollToFrame, which keeps one scroll animation at a time. A
 * completed purchase grants currency, records a matching negative offset and clears that offset
 * once the success dialog reports collection.
 */
using UnityEngine;
using DG.Tweening;
using SoltaVex;
using SoltaVex.Services.Debugging;
using System.Collections;
using TMPro;
using SoltaVex.Services.Ads;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine.UI;
using SoltaVex.Services.Analytics;
using Debug = SoltaVex.Services.Debugging.Debug;

public class StoreScreen : ScreenBase
{
    #region Editor Variables
    [SerializeField]
    private StoreCardList _storeCardList;
    [SerializeField]
    private StoreTrunkList[] _storeTrunkLists;
    [SerializeField]
    private TimeSkipList _storeTimeSkipList;
    [SerializeField]
    private StoreLiquorList _storeLiquorList;
    [SerializeField]
    private StoreHashCoinsList _storeHashCoinsList;
    [SerializeField]
    private ScrollRect _screenScroller;
    [SerializeField]
    private AnimationCurve _scrollCurve;
    [SerializeField]
    private TextMeshProUGUI _cardTimerText;
    [SerializeField]
    private Button _closeButton;

    [SerializeField]
    private GameObject _refreshCardsNotification;
    #endregion

    #region Public Properties
    public Button closeButton
    {
        get { return _closeButton; }
    }
    #endregion

    #region Private Variables
    private Coroutine _cardTimerCoroutine;
    /// <summary>
    /// Holds the data of the last completed purchase from OnPurchaseComplete until
    /// OnAllPurchasedItemsCollected; a purchase completing before collection replaces it.
    /// </summary>
    private IStoreCurrencyCardData _purchaseData;
    /// <summary>
    /// Handle of the running ScrollToCenter animation, so ScrollToFrame can stop it before starting
    /// a new one.
    /// </summary>
    private Coroutine _scrollingCoroutine = null;
    #endregion

    #region Public Functions
    public override void Initialize()
    {
        // These subscriptions live from Initialize until OnDestroy, so they fire while the screen
        // is hidden too; purchase events are instead bound to enter and exit.
        UserData.current.storeState.onCardsUpdated += HandleCardsUpdated;
        UserData.current.onAscensionStarted += HandleNewSeason;
        UserData.current.onHashCoinsChanged += HandleHashCoinsChanged;

        _storeLiquorList.Clear();
        _storeLiquorList.Setup();

        _storeHashCoinsList.Clear();
        _storeHashCoinsList.Setup();

        _storeTimeSkipList.Clear();
        _storeTimeSkipList.Setup();

        UpdateTrunkList();

        UpdateCards();
    }

    private void OnDestroy()
    {
        // Skips unsubscribing when there is no current user data at teardown.
        if (UserData.current != null)
        {
            UserData.current.storeState.onCardsUpdated -= HandleCardsUpdated;
            UserData.current.onAscensionStarted -= HandleNewSeason;
            UserData.current.onHashCoinsChanged -= HandleHashCoinsChanged;
        }
    }

    public override void OnScreenEnter()
    {
        base.OnScreenEnter();

        StoreService.instance.onPurchaseComplete += OnPurchaseComplete;
        StoreService.instance.onPurchaseFailed += OnPurchaseFailed;

        // The one flag hides or shows the top and bottom HUD together.
        if (ScreenManager.instance.hideHudOnMap)
        {
            HudManager.instance.ShowTopHud(false);
            HudManager.instance.ShowBottomHud(false);
        }
        else
        {
            HudManager.instance.ShowTopHud(true);
            HudManager.instance.ShowBottomHud(true);
        }

        _storeLiquorList.OnScreenEnter();
        _storeHashCoinsList.OnScreenEnter();
        // Started on every entry and stopped in OnScreenExit, so the countdown only updates while
        // the screen is open.
        _cardTimerCoroutine = StartCoroutine(CardTimerSequence());

        // A normalized position of (0, 1) is the left and top of a ScrollRect, so each entry
        // starts at the top of the store.
        _screenScroller.normalizedPosition = new Vector2(0, 1);

        _storeCardList.OnScreenEnter();
        _storeTimeSkipList.OnScreenEnter();
        foreach (StoreTrunkList list in _storeTrunkLists)
        {
            list.OnScreenEnter();
        }

        BadgeNotificationService.instance.UpdateStoreCardNotification();
    }

    public override void OnScreenExit()
    {
        if (StoreService.instance != null)
        {
            StoreService.instance.onPurchaseComplete -= OnPurchaseComplete;
            StoreService.instance.onPurchaseFailed -= OnPurchaseFailed;
        }

        if (_cardTimerCoroutine != null)
        {
            StopCoroutine(_cardTimerCoroutine);
            _cardTimerCoroutine = null;
        }

        // The refresh badge set by HandleCardsUpdated stays visible only until the screen is left.
        if (_refreshCardsNotification.activeSelf)
        {
            _refreshCardsNotification.SetActive(false);
        }

        BadgeNotificationService.instance.ResetCardsUpdatedFlag();

        base.OnScreenExit();
    }

    private IEnumerator CardTimerSequence()
    {
        // One WaitForSeconds is reused every loop; the loop never ends by itself and relies on
        // StopCoroutine in OnScreenExit or the object being destroyed.
        WaitForSeconds interval = new WaitForSeconds(0.25f);

        while (true)
        {
            _cardTimerText.text = FormattingUtilities.GetFormattedFriendlyTime(UserData.current.storeState.resetTimer.remainingTime);

            yield return interval;
        }
    }

    private void UpdateCards()
    {
        _storeCardList.Clear();
        _storeCardList.Setup();
        _storeCardList.UpdateNotifications();
    }

    /// <summary>
    /// Runs on storeState.onCardsUpdated even while the screen is hidden; the badge it shows stays
    /// until the next OnScreenExit.
    /// </summary>
    private void HandleCardsUpdated()
    {
        UpdateCards();
        ShowCardRefreshNotification();
    }

    public void ShowCardRefreshNotification()
    {
        _refreshCardsNotification.SetActive(true);
    }

    public void onCloseButtonPressed()
    {
        ScreenManager.instance.ShowScreen(ScreenID.Map);

        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.closeMenu.asset, 1f);
    }

    /// <summary>
    /// Walks the trunk lists in array order and returns the first active display whose crate data
    /// matches, or null when none match; GetComponentsInChildren here skips inactive objects.
    /// </summary>
    public IStoreTrunkCardDisplay GetTrunkCard(CrateData crateData)
    {
        foreach (StoreTrunkList list in _storeTrunkLists)
        {
            IStoreTrunkCardDisplay[] displays = list.GetComponentsInChildren<IStoreTrunkCardDisplay>();

            foreach (IStoreTrunkCardDisplay display in displays)
            {
                if (display.CompareCrateData(crateData))
                {
                    return display;
                }
            }
        }

        return null;
    }

    public StoreLiquorCardDisplay GetLiquorCard(int index)
    {
        // GetChild throws for an index outside the child count; the null check only covers a child
        // that has no StoreLiquorCardDisplay.
        StoreLiquorCardDisplay storeLiquorCard = _storeLiquorList.transform.GetChild(index).gameObject.GetComponent<StoreLiquorCardDisplay>();
        if (storeLiquorCard != null)
        {
            return storeLiquorCard;
        }

        Debug.LogWarning("No Liquor Card Found");
        return null;
    }

    public StoreHashCoinDisplay GetHashCoinsCard(int index)
    {
        StoreHashCoinDisplay storeHashCoinsCard = _storeHashCoinsList.transform.GetChild(index).gameObject.GetComponent<StoreHashCoinDisplay>();
        if (storeHashCoinsCard != null)
        {
            return storeHashCoinsCard;
        }

        Debug.LogWarning("No HashCoins Card Found");
        return null;
    }

    public TimeSkipDisplay GetTimeSkipCard(int index)
    {
        // Unlike the liquor and hash-coin lookups, the index counts active TimeSkipDisplay
        // components anywhere under the list, and an out-of-range index returns null with a
        // warning instead of throwing.
        TimeSkipDisplay[] timeSkipCard = _storeTimeSkipList.transform.GetComponentsInChildren<TimeSkipDisplay>();
        if (timeSkipCard.Length > index)
        {
            return timeSkipCard[index];
        }

        Debug.LogWarning("No TimeSkip Card Found");
        return null;
    }

    public IEnumerator ScrollToLiquorSection()
    {
        // Waiting for Store to be the current screen lets this be called before the screen
        // transition finishes; only the first liquor card is targeted.
        yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Store);
        StoreLiquorCardDisplay liquorCard = GetLiquorCard(0);

        if (null != liquorCard)
        {
            yield return ScrollToFrame(liquorCard.gameObject);
        }
    }

    public void StartScrollToHashCoinsCoroutine()
    {
        StartCoroutine(ScrollToHashCoinsSection());
    }

    public IEnumerator ScrollToHashCoinsSection()
    {
        yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Store);
        StoreHashCoinDisplay hashCoinCard = GetHashCoinsCard(0);
        if (hashCoinCard != null)
        {
            yield return ScrollToFrame(hashCoinCard.gameObject);
        }
    }

    public void ScrollToCharacterCardList(float delay)
    {
        StartCoroutine(ScrollToCharacterCardListCoroutine(delay));
    }

    public void ScrollToTrunkList(float delay, CrateType crateType)
    {
        StartCoroutine(ScrollToTrunkListCoroutine(delay, crateType));
    }

    private IEnumerator ScrollToCharacterCardListCoroutine(float delay)
    {
        yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Store);

        // A delay of zero or less skips the wait entirely.
        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        yield return ScrollToFrame(_storeCardList.gameObject);
    }

    private IEnumerator ScrollToTrunkListCoroutine(float delay, CrateType crateType)
    {
        yield return new WaitWhile(() => ScreenManager.instance.currentScreenID != ScreenID.Store);

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // trunkGO is overwritten on each pass and the loop stops at the first list that both
        // returns an object and supports the type; if none does, trunkGO keeps whatever the last
        // list returned.
        GameObject trunkGO = null;
        foreach (StoreTrunkList list in _storeTrunkLists)
        {
            trunkGO = list.GetTrunkObjectForType(crateType);
            if (trunkGO != null && list.IsTypeSupported(crateType))
            {
                break;
            }
        }

        if (trunkGO != null)
        {
            yield return ScrollToFrame(trunkGO);
        }
    }

    public Coroutine ScrollToFrame(GameObject gameObject)
    {
        if (_scrollingCoroutine != null)
        {
            StopCoroutine(_scrollingCoroutine);
            _scrollingCoroutine = null;
        }

        // Converts the target's world position into the content's local space, which
        // ScrollToCenter turns into a normalized scroll position.
        Vector2 cardPosition = _screenScroller.content.InverseTransformPoint(gameObject.transform.position);
        _scrollingCoroutine = StartCoroutine(ScrollToCenter(cardPosition));

        // Returning the Coroutine lets callers yield on it and resume once the scroll finishes.
        return _scrollingCoroutine;
    }
    #endregion

    private IEnumerator ScrollToCenter(Vector2 contentPosition)
    {
        // The scrollable range is the content size minus the viewport size, placed at the content
        // rect's position; the target is shifted by the viewport centre.
        Vector2 target = contentPosition + _screenScroller.viewport.rect.center;
        Rect contentRect = _screenScroller.content.rect;
        Rect scrollRangeRect = new Rect(contentRect.position,
            new Vector2(contentRect.width - _screenScroller.viewport.rect.width, contentRect.height - _screenScroller.viewport.rect.height));
        
        Vector2 currentNormalized = _screenScroller.normalizedPosition;
        // Each axis is divided by the range's max and clamped to 0..1; for example, a target y of
        // 250 with a range max y of 1000 gives 0.25.
        Vector2 targetNormalized = new Vector2(Mathf.Clamp01(target.x / scrollRangeRect.max.x), Mathf.Clamp01(target.y / scrollRangeRect.max.y));

        Vector2 dV = targetNormalized - currentNormalized;

        // t grows by deltaTime divided by the normalized distance, so the scroll takes about that
        // many seconds: 0.5 takes half a second, a full diagonal about 1.41. A zero distance makes
        // the step infinite, which Clamp01 turns into 1, so it ends in one frame.
        float distanceModifier = dV.magnitude;

        float t = 0;
        while (t < 1)
        {
            t += Time.deltaTime / distanceModifier;
            t = Mathf.Clamp01(t);

            // LerpUnclamped lets curve values outside 0..1 move past the start or target.
            _screenScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, _scrollCurve.Evaluate(t));

            yield return new WaitForEndOfFrame();
        }
    }

    #region Store Functions
    private void OnPurchaseComplete(Product product)
    {
        // The store-specific id is mapped to a reference name, which then selects the currency
        // bundle data; an unknown product only logs a warning.
        string productReferenceName = StoreService.instance.GetProductDataReferenceName(product.definition.storeSpecificId);
        _purchaseData = Singleton<DataManager>.instance.storeConfigurationData.GetStoreCurrencyData(productReferenceName);
        if (_purchaseData != null)
        {
            UserData.current.AddCurrency(_purchaseData.rewardCurrency, _purchaseData.rewardQuantity, true, "In-App Purchase", product.transactionID, "Hashcoin Bundle", string.Empty, _purchaseData.dataName, string.Empty, 0, 0);

            // The granted amount is matched by a negative offset for the same currency, and
            // OnAllPurchasedItemsCollected clears that offset once the dialog reports the items
            // collected.
            UserData.current.AddCurrencyOffset(_purchaseData.rewardCurrency, -_purchaseData.rewardQuantity);

            // The callback reads _purchaseData when the dialog is ready rather than when it is
            // requested.
            ScreenManager.instance.ShowDialogAsync<PurchaseSuccessfulDialog>("PurchaseSuccessfulDialog", true, false, (PurchaseSuccessfulDialog dialog) => {
                dialog.Setup(_purchaseData, OnAllPurchasedItemsCollected);
            });
        }
        else
        {
            Debug.LogWarning("Couldn't find data for product: " + productReferenceName);
        }
    }

    private void OnPurchaseFailed(Product product, string error, PurchaseFailureReason reason)
    {
        // User cancellations and pending-purchase failures only log; any other reason shows a
        // localized error dialog with the reason formatted into the message text.
        if (reason != PurchaseFailureReason.UserCancelled && reason != PurchaseFailureReason.ExistingPurchasePending)
        {
            ScreenManager.instance.ShowDialogAsync<BasicDialog>("BasicDialog", true, false, (BasicDialog dialog) => {
                string errorText = Singleton<DataManager>.instance.uiLocalizationSettings.error.GetLocalized();
                string okText = Singleton<DataManager>.instance.uiLocalizationSettings.okButton.GetLocalized();
                string message = Singleton<DataManager>.instance.uiLocalizationSettings.purchaseErrorMessage.GetLocalized();
                message = string.Format(message, reason);
                dialog.Initialize(errorText, message, okText, null, null, false, false);
            });
        }
        else
        {
            Debug.LogWarning("Tried to make a purchase while another purchase is pending, or the user cancelled.");
        }
    }

    private void OnAllPurchasedItemsCollected()
    {
        // The field is cleared after the offset, so a repeated callback has nothing left to clear.
        if (_purchaseData != null)
        {
            UserData.current.ClearCurrencyOffset(_purchaseData.rewardCurrency);
        }

        _purchaseData = null;
    }
    #endregion

    #region Event Listeners
    private void HandleNewSeason()
    {
        UpdateTrunkList();
    }

    void HandleHashCoinsChanged(UserData user, double value)
    {
        // A hash-coin change refreshes the trunk and time-skip notifications.
        foreach (StoreTrunkList list in _storeTrunkLists)
        {
            list.UpdateNotifications();
        }

        _storeTimeSkipList.RefreshNotifications();
    }
    #endregion

    #region Local Functions
    /// <summary>
    /// Updates the trunk list based on the season. This initially clears out the list before adding what is defined in the type.
    /// </summary>
    private void UpdateTrunkList()
    {
        // Every trunk list is cleared and set up with a null argument before its notifications are
        // refreshed, so calls from Initialize and a new season rebuild them the same way.
        foreach (StoreTrunkList list in _storeTrunkLists)
        {
            list.Clear();
            list.Setup(null);
            list.UpdateNotifications();
        }
    }
    #endregion
}
