/*
 * Lifts chosen UI objects above a dimming overlay and later puts them back. For each original, an
 * empty RectTransform placeholder takes its parent, sibling index, pivot, world position and
 * scale. The original is then reparented under this overlay and aligned to the placeholder over
 * the next frames. The original-to-placeholder map in _references is filled by the duplication
 * coroutines and read by the lookup methods that find a lifted element for a given game object.
 * removeDim uses the same map to swap the originals back, notify their listeners and destroy the
 * overlay, whose instance is cached in PlotPointDialog.dimScreen by GetOrCreateDimScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Core;
using System.Collections;
using System.Collections.Generic;
using SoltaVex.Screens;

public class DimScreen : MonoBehaviour {
    /// <summary>
    /// Maps each lifted original to its placeholder and to the listeners notified before it was
    /// lifted; recreated empty on every OnEnable.
    /// </summary>
    private Dictionary<GameObject, Reference> _references;
    /// <summary>
    /// ScrollLinks of originals that were inactive when lifted; Update calls ForceUpdate on each of
    /// them every frame.
    /// </summary>
    private List<ScrollLink> _forceUpdateScrolls = new List<ScrollLink>();

    #region Init
    /// <summary>
    /// Returns the cached overlay, instantiating it from the configured asset on first use or after
    /// removeDim cleared the cache. It is parented to the HUD effects container without keeping
    /// world position, and made its first child so later siblings there draw over it.
    /// </summary>
    public static DimScreen GetOrCreateDimScreen() {
        if (PlotPointDialog.dimScreen == null) {

            GameObject screenPrefab = SoltaVex.Singleton<DataManager>.instance.coreConfigurationData.dimScreenAssetReference.asset;

            PlotPointDialog.dimScreen = GameObject.Instantiate(screenPrefab, new Vector2(0, 0), Quaternion.identity);
            PlotPointDialog.dimScreen.transform.SetParent(HudManager.instance.effectsContainer, false);
            PlotPointDialog.dimScreen.transform.SetAsFirstSibling();
        }
        return PlotPointDialog.dimScreen.GetComponent<DimScreen>();
    }

    public void OnEnable()
    {
        // References from an earlier enable are dropped here, so disabling and re-enabling the
        // overlay forgets every lifted original and removeDim will then not restore them.
        _references = new Dictionary<GameObject, Reference>();
    }

    void Update() {
        if (_forceUpdateScrolls.Count > 0) {
            foreach (ScrollLink currScroll in _forceUpdateScrolls) {
                currScroll.ForceUpdate();
            }
        }
    }

    void OnDestroy()
    {
        _forceUpdateScrolls.Clear();
        _forceUpdateScrolls = null;
    }

    #endregion

    #region Duplication
    /// <summary>
    /// Registers an original; Dictionary.Add throws ArgumentException if the same original is
    /// already registered, so an object can be lifted only once per overlay.
    /// </summary>
    public void saveReferences(GameObject original, GameObject duplicate, IDuplicationListener[] duplicationListeners) {
        _references.Add(original, new Reference(duplicate, duplicationListeners));
    }

    /// <summary>
    /// Returns the placeholder standing in for original, or null when original was never
    /// registered; removeDim uses the null to tell lifted children from other children of the
    /// overlay.
    /// </summary>
    public GameObject GetDuplicate(GameObject original) {
        if (_references.ContainsKey(original)) {
            return _references[original].gameObject;
        }
        return null;
    }

    /// <summary>
    /// Lifts one original over two frames: build the placeholder, wait a frame, reparent the
    /// original, wait a frame, realign, then register. Lookups can find the original only after the
    /// coroutine finishes.
    /// </summary>
    IEnumerator createDuplicate(GameObject original) {

        // Listeners anywhere under the original are told before anything moves; they are called
        // from last to first, whereas removeDim calls OnAfterDuplicate from first to last.
        IDuplicationListener[] iDuplication = original.GetComponentsInChildren<IDuplicationListener>();
        for (int i = iDuplication.Length - 1; i >= 0; i--) {
            iDuplication[i].OnBeforeDuplicate();
        }

        GameObject duplicate = null;
        int index = original.transform.GetSiblingIndex();
        Vector3 scale = original.transform.localScale;

        // The placeholder is inserted at the original's sibling index, so the original shifts one
        // place down and the placeholder takes its slot; an original at index 2 leaves the
        // placeholder at 2 and itself at 3.
        duplicate = new GameObject();
        duplicate.AddComponent<RectTransform>();
        duplicate.GetComponent<RectTransform>().pivot = original.GetComponent<RectTransform>().pivot;
        duplicate.transform.SetParent(original.transform.parent, false);
        duplicate.transform.position = original.transform.position;
        duplicate.transform.SetSiblingIndex(index);
        duplicate.transform.localScale = scale;

        LayoutElement layout = original.GetComponent<LayoutElement>();
        if (layout != null) {
            // Only originals carrying a LayoutElement have it passed to CopyTo together with the
            // placeholder.
            layout.CopyTo(duplicate, true);
        }

        // Waits one frame before moving the original, so the placeholder has spent a frame in its
        // slot.
        yield return null;

        // Reparenting with worldPositionStays false keeps local values, so the world position is
        // then copied from the placeholder explicitly.
        original.transform.SetParent(gameObject.transform, false);
        original.transform.position = duplicate.transform.position;

        yield return null;

        // Copies the placeholder's position again after another frame, picking up any change since
        // the first copy.
        original.transform.position = duplicate.transform.position;

        ScrollLink scrollLink = original.GetComponent<ScrollLink>();
        if (scrollLink != null) {
            // A scrolling original is linked to its placeholder; if it is inactive it is also
            // queued for the per-frame ForceUpdate in Update.
            scrollLink.SetLinkedObject(duplicate);

            if (!original.activeSelf) {
                _forceUpdateScrolls.Add(scrollLink);
            }
        }

        // Registration comes last, storing the same listeners that were notified at the start.
        saveReferences(original, duplicate, iDuplication);
    }

    /// <summary>
    /// Batch form of createDuplicate that the caller must run with StartCoroutine: all placeholders
    /// are built in one frame, all originals are reparented at the end of that frame, and
    /// positions, scales, scroll links and registration follow one frame later. An empty list still
    /// takes those yields and registers nothing.
    /// </summary>
    public IEnumerator createDuplicates(List<GameObject> originals) {
        List<Reference> duplicates = new List<Reference>();
        List<int> indices = new List<int>();
        List<Vector3> scales = new List<Vector3>();

        int index = 0;

        GameObject original;
        GameObject duplicate;

        while (index < originals.Count) {
            original = originals[index];

            // Each original's listeners are notified before its placeholder is made, and kept in a
            // Reference so the final pass can register them.
            IDuplicationListener[] iDuplication = original.GetComponentsInChildren<IDuplicationListener>();
            for (int i = iDuplication.Length - 1; i >= 0; i--) {
                iDuplication[i].OnBeforeDuplicate();
            }

            int siblingIndex = original.transform.GetSiblingIndex();
            indices.Add(siblingIndex);

            Vector3 scale = original.transform.localScale;
            scales.Add(scale);

            duplicate = new GameObject();
            duplicate.AddComponent<RectTransform>();
            duplicate.GetComponent<RectTransform>().pivot = original.GetComponent<RectTransform>().pivot;

            duplicate.transform.SetParent(original.transform.parent, false);
            duplicate.transform.position = original.transform.position;
            duplicate.transform.SetSiblingIndex(siblingIndex);
            duplicate.transform.localScale = scale;

            LayoutElement layout = original.GetComponent<LayoutElement>();
            if (layout != null) {
                layout.CopyTo(duplicate, true);
            }

            // These Reference entries stay local and are registered only in the last pass.
            duplicates.Add(new Reference(duplicate, iDuplication));
            index++;
        }

        // Unlike createDuplicate, waits for the end of the current frame rather than the next
        // frame before reparenting.
        yield return new WaitForEndOfFrame();

        index = 0;
        while (index < originals.Count) {
            original = originals[index];
            duplicate = duplicates[index].gameObject;

            // Originals and placeholders are paired by list position, so the two lists must stay
            // in the same order.
            original.transform.SetParent(gameObject.transform, false);
            original.transform.position = duplicate.transform.position;
            index++;
        }

        yield return null;

        index = 0;
        while (index < originals.Count) {
            original = originals[index];
            duplicate = duplicates[index].gameObject;

            original.transform.position = duplicate.transform.position;
            // Here the placeholder also takes the original's current local scale, a step
            // createDuplicate does not make.
            duplicate.transform.localScale = original.transform.localScale;
            ScrollLink scrollLink = original.GetComponent<ScrollLink>();
            if (scrollLink != null) {

                scrollLink.SetLinkedObject(duplicate);

                if (!original.activeSelf) {
                    _forceUpdateScrolls.Add(scrollLink);
                }
            }
            // An original listed twice makes this Add throw, after both earlier passes have
            // already moved it.
            saveReferences(original, duplicate, duplicates[index].duplicationListeners);

            index++;
        }
    }

    /// <summary>
    /// Starts createDuplicate on this overlay; yielding the returned Coroutine waits until the
    /// original is registered.
    /// </summary>
    public Coroutine createDuplicateAndSetDim(GameObject original) {
        return StartCoroutine(createDuplicate(original));
    }

    /// <summary>
    /// Restores every lifted child, notifies its listeners, removes its plot point button from the
    /// map screen and destroys its placeholder, then destroys the overlay and clears the cache so
    /// the next GetOrCreateDimScreen builds a fresh one.
    /// </summary>
    public void removeDim() {
        List<Transform> refList = new List<Transform>();

        // Children are collected first because reparenting them while enumerating transform would
        // change the collection being walked.
        foreach(Transform currChild in transform) {
            if (GetDuplicate(currChild.gameObject) != null) {
                refList.Add(currChild);
            }
        }

        foreach(Transform original in refList) {
            GameObject duplicate = GetDuplicate(original.gameObject);
            // The original goes back at the placeholder's index, pushing the placeholder one place
            // down just before it is destroyed; SetParent without a second argument keeps the
            // original's world position.
            int siblingIndex = duplicate.transform.GetSiblingIndex();
            original.SetParent(duplicate.transform.parent);
            original.SetSiblingIndex(siblingIndex);

            if (null != original.GetComponent<ScrollLink>()) {
                // Unlinks the ScrollLink from the placeholder that is about to be destroyed.
                original.GetComponent<ScrollLink>().SetLinkedObject(null);
            }

            // The listeners are the ones found when the original was lifted, not queried again
            // now.
            IDuplicationListener[] duplicationListeners = _references[original.gameObject].duplicationListeners;
            for (int i = 0; i < duplicationListeners.Length; i++) {
                duplicationListeners[i].OnAfterDuplicate();
            }

            ScreenManager.instance.mapScreen.RemovePlotPointButton(original.gameObject);
            Destroy(duplicate);
        }

        Destroy(this.gameObject);
        // Destroy takes effect at the end of the frame while the cache is cleared at once, so a
        // GetOrCreateDimScreen call in the same frame makes a new overlay.
        PlotPointDialog.dimScreen = null;
    }
    #endregion

    #region Lookups - Impliment a new lookup method for each new type of mask neeeded

    /// <summary>
    /// Lookups either check components on the key, the original now under the overlay, or search
    /// upward from the placeholder, whose ancestors are still the original's former hierarchy. Each
    /// returns the first match in dictionary enumeration order, which is unspecified, or null.
    /// </summary>
    public CharacterCardDisplay GetOriginalCardListItem(Character character) {
        foreach (var item in _references) {
            CharacterCardDisplay original = item.Key.GetComponent<CharacterCardDisplay>();
            if (original != null && original.character == character) {
                return original;
            }
        }
        return null;
    }


    #region Business Masking

    /// <summary>
    /// Gets the original business panel item that the dim screen is blocking
    /// </summary>
    /// <param name="businessData">The BusinessData of the panel item</param>
    /// <returns>Original panel item with matching BusinessData to given BusinessData</returns>
    public BusinessUpgradePanelItem GetOriginalBusinessPanelItem(BusinessData businessData) {
        foreach (var item in _references) {
            BusinessUpgradePanelItem original = item.Key.GetComponent<BusinessUpgradePanelItem>();
            if (original != null && original.business.businessData == businessData) {
                return original;
            }
        }

        return null;
    }

    /// <summary>
    /// Finds the registered original carrying a ScreenButton for the given screen.
    /// </summary>
    public GameObject GetOriginalBottomHudButtonPrefab(ScreenID screenID) {
        foreach (var item in _references) {
            ScreenButton original = item.Key.GetComponent<ScreenButton>();
            if (original != null && original.screen == screenID) {
                return original.gameObject;
            }
        }
        return null;
    }

    #endregion Business masking
    /// <summary>
    /// Returns the close button of the chosen screen type found above a placeholder, not a
    /// registered original; ScreenIDs other than the three handled cases always give null.
    /// </summary>
    public GameObject GetOriginalScreenCloseButtonPrefab(ScreenID screenID) {
        foreach (var item in _references) {
            switch (screenID) {

                case ScreenID.BusinessUpgrade:
                    BusinessUpgradeScreen businessUpgradeScreen = item.Value.gameObject.GetComponentInParent<BusinessUpgradeScreen>();
                    if (businessUpgradeScreen != null) {
                        return businessUpgradeScreen.closeButton.gameObject;
                    }
                    break;
                case ScreenID.Store:
                    StoreScreen storeScreen = item.Value.gameObject.GetComponentInParent<StoreScreen>();
                    if (storeScreen != null) {
                        return storeScreen.closeButton.gameObject;
                    }
                    break;
                case ScreenID.Character:
                    CharacterScreen characterScreen = item.Value.gameObject.GetComponentInParent<CharacterScreen>();
                    if (characterScreen != null) {
                        return characterScreen.closeButton.gameObject;
                    }
                    break;

            }
        }

        return null;
    }
    #region Utility Lookup

    public GameObject GetOriginalMultiplierButtonPrefab() {
        foreach (var item in _references) {
            // GetComponentInParent also checks the original itself, and since the original now
            // sits under the overlay, the ancestors searched are the overlay's chain, not its
            // former parents.
            MultiBuyButton original = item.Key.gameObject.GetComponentInParent<MultiBuyButton>();
            if (original != null) {
                return original.gameObject;
            }
        }
        return null;
    }

    public GameObject GetOriginalPromoButtonPrefab() {
        foreach (var item in _references) {
            PromoAttract promoObject = item.Key.gameObject.GetComponent<PromoAttract>();
            if (promoObject != null) {
                return promoObject.gameObject;
            }
        }
        return null;
    }

    #endregion
    /// <summary>
    /// Returns the buy button of the MapPanelItem above a placeholder with matching businessData;
    /// that button need not be the registered original itself.
    /// </summary>
    public GameObject GetOriginalMapPanelBuyButtonPrefab(BusinessData businessData) {
        foreach (var item in _references) {
            MapPanelItem original = item.Value.gameObject.GetComponentInParent<MapPanelItem>();
            if (original != null && original.businessData == businessData) {
                return original.buyButton.gameObject;
            }
        }
        return null;
    }


    public GameObject GetOriginalGoalTargetButtonPrefab(GoalTargetData goalTargetData) {
        foreach (var item in _references) {
            GoalDisplayItem original = item.Value.gameObject.GetComponentInParent<GoalDisplayItem>();
            if (original != null && original.goalTargetData == goalTargetData) {
                return original.claimButton.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search as the buy button lookup, returning the item's autoCollectBuyButton.
    /// </summary>
    public GameObject GetOriginalMapPanelAutomateButtonPrefab(BusinessData businessData) {
        foreach (var item in _references) {
            MapPanelItem original = item.Value.gameObject.GetComponentInParent<MapPanelItem>();
            if (original != null && original.businessData == businessData) {
                return original.autoCollectBuyButton.gameObject;
            }
        }
        return null;
    }
    /// <summary>
    /// Same search, returning the item's collectButton.
    /// </summary>
    public GameObject GetOriginalMapPanelCollectBubble(BusinessData businessData) {
        foreach (var item in _references) {
            MapPanelItem original = item.Value.gameObject.GetComponentInParent<MapPanelItem>();
            if (original != null && original.businessData == businessData) {
                return original.collectButton.gameObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Same search, returning the item's upgradeButton.
    /// </summary>
    public GameObject GetOriginalMapPanelUpgradeButtonPrefab(BusinessData businessData) {
        foreach (var item in _references) {
            MapPanelItem original = item.Value.gameObject.GetComponentInParent<MapPanelItem>();
            if (original != null && original.businessData == businessData) {
                return original.upgradeButton.gameObject;
            }
        }
        return null;
    }

    #region Mini Dialog
    #region Upgrade Character Card Masking
    /// <summary>
    /// Returns the registered original whose placeholder lies inside an UpgradeCharacterCardDialog
    /// for the given character.
    /// </summary>
    public GameObject GetOriginalUpgradeCharacterCardButton(Character character) {
        foreach (var item in _references) {
            UpgradeCharacterCardDialog original = item.Value.gameObject.GetComponentInParent<UpgradeCharacterCardDialog>();
            if (original != null && original.character == character) {
                return item.Key;
            }
        }
        return null;
    }

    #endregion
    #region Upgrade Business Masking

    public GameObject GetOriginalUpgradeBusinessButton(BusinessData businessData) {
        foreach (var item in _references) {
            UpgradeBusinessDialog original = item.Value.gameObject.GetComponentInParent<UpgradeBusinessDialog>();
            if (original != null && original.business.businessData == businessData) {
                return item.Key;
            }
        }
        return null;
    }

    #endregion

    #region End Season Masking
    /// <summary>
    /// Returns the first original lifted out of any EndSeasonDialog, with no further matching.
    /// </summary>
    public GameObject GetOriginalEndSeasonDialogButton() {
        foreach (var item in _references) {
            EndSeasonDialog original = item.Value.gameObject.GetComponentInParent<EndSeasonDialog>();
            if (original != null) {
                return item.Key;
            }
        }

        return null;
    }
    #endregion

    #region Actionable Confirm Dialog Purchase Masking

    /// <summary>
    /// Matching is left to each dialog's CompareData with the given data.
    /// </summary>
    public GameObject GetOriginalDialogConfirmButton(ActionableConfirmDialogs confirmDialog, object data) {
        foreach (var item in _references) {
            IConfirmPurchaseDialog original = item.Value.gameObject.GetComponentInParent<IConfirmPurchaseDialog>();
            if (original != null && original.CompareData(data)) {
                return item.Key;
            }
        }
        return null;
    }

    #endregion

    #region Actionable Confirm Dialog Close Button Masking
    /// <summary>
    /// Only the variable for the chosen screen is assigned, and a hit returns at once, so this
    /// gives the first original whose placeholder lies under that screen type, or null for any
    /// other value.
    /// </summary>
    public GameObject GetOriginalScreenCloseButton(ActionableCloseButtonScreens baseScreen) {
        BusinessUpgradeScreen buScreen = null;
        StoreScreen sScreen = null;
        CharacterScreen cScreen = null;
        foreach (var item in _references) {
            switch (baseScreen) {
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    buScreen = item.Value.gameObject.GetComponentInParent<BusinessUpgradeScreen>();
                    break;
                case ActionableCloseButtonScreens.StoreScreen:
                    sScreen = item.Value.gameObject.GetComponentInParent<StoreScreen>();
                    break;
                case ActionableCloseButtonScreens.CharacterScreen:
                    cScreen = item.Value.gameObject.GetComponentInParent<CharacterScreen>();
                    break;
            }

            if (buScreen != null) {
                return item.Key;
            }

            if (sScreen != null) {
                return item.Key;
            }

            if (cScreen != null) {
                return item.Key;
            }
        }

        return null;
    }

    #endregion
    #endregion Mini Dialge

    #region Store Card Masking

    /// <summary>
    /// Checks components on the originals themselves; only Trunks also compares crate data, while
    /// the other types return the first original carrying the matching display.
    /// </summary>
    public GameObject GetOriginalStoreCard(StoreCardType storeCardType, CrateData crateData, int _index) {
        foreach (var item in _references) {
            switch (storeCardType) {
                case StoreCardType.Trunks:
                    IStoreTrunkCardDisplay original = item.Key.GetComponent<IStoreTrunkCardDisplay>();
                    if (original != null && original.CompareCrateData(crateData)) {
                        return item.Key;
                    }
                    break;

                case StoreCardType.Liquor:
                    StoreLiquorCardDisplay lCDisplay = item.Key.GetComponent<StoreLiquorCardDisplay>();
                    if (lCDisplay != null) {
                        return item.Key;
                    }
                    break;
                case StoreCardType.HashCoins:
                    StoreHashCoinDisplay sHCDisplay = item.Key.GetComponent<StoreHashCoinDisplay>();
                    if (sHCDisplay != null) {
                        return item.Key;
                    }
                    break;
                case StoreCardType.TimeSkip:
                    TimeSkipDisplay time = item.Key.GetComponent<TimeSkipDisplay>();
                    if (time != null) {
                        return item.Key;
                    }
                    break;
            }

        }
        return null;
    }

    #endregion
    #endregion

    /// <summary>
    /// Pairs a placeholder with the listeners captured when its original was lifted, so removeDim
    /// can notify exactly those listeners.
    /// </summary>
    public class Reference {
        GameObject _gameObject;
        IDuplicationListener[] _duplicationListeners;

        /// <summary>
        /// Reference for DimScreen
        /// </summary>
        /// <param name="go">The duplicated GameObject</param>
        /// <param name="duplicationListeners">All the classes that need to know if there is a dim going on</param>
        public Reference(GameObject go, IDuplicationListener[] duplicationListeners) {
            _duplicationListeners = duplicationListeners;
            _gameObject = go;
        }

        public GameObject gameObject {
            get {
                return _gameObject;
            }
        }

        public IDuplicationListener[] duplicationListeners {
            get {
                return _duplicationListeners;
            }
        }
    }
}
