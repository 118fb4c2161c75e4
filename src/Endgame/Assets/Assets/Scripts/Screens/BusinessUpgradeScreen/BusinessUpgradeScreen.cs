/*
 * Lists businesses in two lists, active and locked, above a count of purchased businesses out of
 * the total. Initialize subscribes to the ascension-start event, and that event rebuilds both
 * lists through SetupHud; OnDestroy unsubscribes. When an upgrade is pressed in a list,
 * UpgradeBusinessDialog opens. Its purchase callback upgrades the business and asks ScreenManager
 * to start the upgrade sequence. ShowBusinessUpgrade scrolls to an entry in the locked list and
 * opens OffSeasonUpgradeDialog for it once the sequence service stops delaying.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SoltaVex.Core;
using SoltaVex.Structs;
using UnityEngine;
using UnityEngine.UI;
using SoltaVex.Screens;

public class BusinessUpgradeScreen : ScreenBase {
  [SerializeField] private BusinessUpgradeList      _activeBusinessList;
  [SerializeField] private BusinessUpgradeList      _lockedBusinessList;
  [SerializeField] private ScrollRect               _screenScroller;
  [SerializeField] private AnimationCurve           _scrollCurve;

  [SerializeField] private TMPro.TextMeshProUGUI _businessCountText;
  [SerializeField] private Button                _closeButton;
  public Button                                  closeButton => _closeButton;
  
  [SerializeField] private Animator _businessSparkles;
  private bool _businessSparkleActive;

  /// <summary>
  /// Holds the running scroll so that a new ScrollToFrame can stop it first. Only one scroll runs
  /// at a time.
  /// </summary>
  private Coroutine _scrollingCoroutine;

  private void OnDestroy() {
    if (UserData.current != null) {
      UserData.current.onAscensionStarted -= HandleNewSeason;
    }
  }

  public override void Initialize() {
    UserData.current.onAscensionStarted += HandleNewSeason;
    
    SetupHud();
  }

  public override void OnScreenEnter() {
    base.OnScreenEnter();
    
    if (ScreenManager.instance.hideHudOnMap) {
      HudManager.instance.ShowTopHud(false);
      HudManager.instance.ShowBottomHud(false);
    }
    else {
      HudManager.instance.ShowTopHud(true);
      HudManager.instance.ShowBottomHud(true);      
    }
    
    UpdateHud();
    _activeBusinessList.OnScreenEnter();
    _lockedBusinessList.OnScreenEnter();
    // The normalized position (0, 1) is the top-left, so the screen opens scrolled to the top on
    // every entry.
    _screenScroller.normalizedPosition = new Vector2(0, 1);
  }

  public void UpdateHud() {
    // Example: 3 purchased out of 10 businesses gives "3/10".
    _businessCountText.text = $"{UserData.current.businesses.Where(business => business.purchased).Count()}/{UserData.current.businesses.Count()}";
  }

  private void HandleUpgradePressed(Business business) {
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.openMenu.asset);
    
    ScreenManager.instance.ShowDialogAsync<UpgradeBusinessDialog>("UpgradeBusinessDialog", true, false,
      dialog => { dialog.Setup(business, HandleUpgradePurchased); });
  }

  public void HandleUpgradePurchased(Business business) {
    // The upgrade is applied to the business before ScreenManager starts its upgrade sequence.
    business.Upgrade();
    ScreenManager.instance.StartBusinessUpgrade(business);
  }

  public void onCloseButtonPressed() {
    ScreenManager.instance.ShowScreen(ScreenID.Map);
    AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.closeMenu.asset);
  }

  public BusinessUpgradePanelItem GetBusinessPanelItemFromBusinessData(BusinessData businessData)
  {
    return _activeBusinessList.GetBusinessPanelItemFromBusinessData(businessData);
  }

  public Coroutine ScrollToFrame(GameObject gameObject) {
  
    if (_scrollingCoroutine != null) {
      StopCoroutine(_scrollingCoroutine);
      _scrollingCoroutine = null;
    }
  
    // Converts the centre of the target's world rect into the content's local space, which is the
    // space ScrollToCenter works in.
    Vector3 localPosition = _screenScroller.content.InverseTransformPoint(((RectTransform)gameObject.transform).GetWorldRect().center);

    _scrollingCoroutine = StartCoroutine(ScrollToCenter(localPosition));

    return _scrollingCoroutine;
  }

  private IEnumerator ScrollToCenter(Vector2 contentPosition) {
    Vector2 target = contentPosition + _screenScroller.viewport.rect.center;

    Rect contentRect = _screenScroller.content.rect;
    // The scrollable range is the content size minus the viewport size. The target divided by that
    // range's max gives a normalized position clamped to 0..1. For example, a range max.y of 1500
    // and a target.y of 750 gives 0.5.
    Rect scrollRangeRect = new Rect(
      contentRect.position,
      new Vector2(
        contentRect.width  - _screenScroller.viewport.rect.width,
        contentRect.height - _screenScroller.viewport.rect.height));

    Vector2 currentNormalized = _screenScroller.normalizedPosition;
    Vector2 targetNormalized  = new Vector2(Mathf.Clamp01(target.x / scrollRangeRect.max.x),
                                            Mathf.Clamp01(target.y / scrollRangeRect.max.y));
    Vector2 dV = targetNormalized - currentNormalized;
    // The scroll lasts as many seconds as the normalized distance, so moving 0.5 takes about half
    // a second. With a distance of 0, the float division gives infinity and t clamps to 1 on the
    // first step.
    var     distanceModifier = dV.magnitude;

    float t = 0f;

    while (t < 1f) {
      t += Time.deltaTime / distanceModifier;
      t =  Mathf.Clamp01(t);
      // The curve shapes the easing. LerpUnclamped lets curve values outside 0..1 overshoot the
      // target.
      _screenScroller.normalizedPosition = Vector2.LerpUnclamped(currentNormalized, targetNormalized, _scrollCurve.Evaluate(t));

      yield return new WaitForEndOfFrame();
    }
  }

  public IEnumerator ShowBusinessUpgrade(Business business) {
    yield return new WaitForEndOfFrame();
    // Only the locked list is searched. If the business has no entry there, the coroutine ends
    // without doing anything.
    BusinessUpgradePanelItem businessUpgradePanelItem = _lockedBusinessList.GetBusinessPanelItemFromBusinessData(business.businessData);
    if (null != businessUpgradePanelItem) {
      ScrollToFrame(businessUpgradePanelItem.gameObject);
      // The scroll is not awaited. The dialog waits only for SequenceService to clear
      // delaySequence.
      while (SequenceService.instance.delaySequence) {
        yield return null;
      }

      ScreenManager.instance.ShowDialogAsync<OffSeasonUpgradeDialog>("OffSeasonUpgradeDialog", true, false,
        dialog =>
          {
            dialog.Setup(business, businessUpgradePanelItem);
          });
    
      // The coroutine ends one second after it requests the dialog.
      yield return new WaitForSeconds(1f);
    }

  }

  private void SparkleDone()
  {
    _businessSparkleActive = false;
  }
  
  private void SetupHud() {
    UpdateHud();
    
    // Both lists are cleared before Setup, so a rebuild after a new ascension does not leave
    // duplicate entries.
    _activeBusinessList.Clear();
    _lockedBusinessList.Clear();
    _activeBusinessList.Setup(HandleUpgradePressed);
    _lockedBusinessList.Setup(HandleUpgradePressed);
  }

  private void HandleNewSeason() {
    SetupHud();
  }
}
