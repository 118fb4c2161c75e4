/*
 * Shows a promotion button on the map screen with a countdown to the promotion's expiry. Start
 * waits for the data manager to finish initializing, subscribes to the promo service's activate
 * and deactivate events, and hides the button. DelayedActivate then waits for the store service
 * before showing the button. While a promo is active, screen transitions re-evaluate its
 * visibility and UpdateTimerText refreshes the countdown once per second. OnDestroy removes the
 * handlers from whichever services still exist.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Core;
using SoltaVex.Services.Localization;

public class PromoAttract : MonoBehaviour
{
    [SerializeField] private GameObject _container = null;
    public GameObject container => _container;
    [SerializeField] private TextMeshProUGUI _timerText = null;
    private Coroutine _updateTimerTextCoroutine = null;

    private IEnumerator Start()
    {
        yield return new WaitWhile(() => SoltaVex.Singleton<DataManager>.instance == null || !SoltaVex.Singleton<DataManager>.instance.isInitialized);

        PromoService.instance.onPromoBecameActive += OnPromoBecameActive;
        PromoService.instance.onPromoBecameInactive += OnPromoBecameInactive;

        // We'll check existing state after things are setup
        _container.SetActive(false);

        StartCoroutine(DelayedActivate());
    }

    private IEnumerator DelayedActivate()
    {
        // Polls once per second until the store service reports it is initialized; the button
        // stays hidden until then.
        while(!StoreService.instance.initialized)
        {
            yield return new WaitForSeconds(1.0f);
        }

        bool promoActive = PromoService.instance.IsPromoActive();
        _container.SetActive(promoActive);

        if(promoActive)
        {
            _updateTimerTextCoroutine = StartCoroutine(UpdateTimerText());

            ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;
        }
    }

    private void OnDestroy()
    {
        if(PromoService.instance != null)
        {
            PromoService.instance.onPromoBecameActive -= OnPromoBecameActive;
            PromoService.instance.onPromoBecameInactive -= OnPromoBecameInactive;
        }

        if(ScreenManager.instance != null)
        {
            ScreenManager.instance.onScreenTransitionFinished -= OnScreenTransitionFinished;
        }
    }

    public void OnButtonPressed()
    {
        // Presses are ignored while a character reveal or business sparkle sequence is running.
        if(ScreenManager.instance.inCharacterRevealSequence || ScreenManager.instance.inBusinessSparkleSequence ||
           ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
        {
            return;
        }

        _container.GetComponent<Animator>().SetTrigger("Idle");
        PromoService.instance.ShowPromoDialogAsync(null);

        SoltaVex.Singleton<AudioController>.instance.PlayOneShot(SoltaVex.Singleton<DataManager>.instance.audioConfigurationData.openMenu.asset, 1.0f);
    }

    private void OnPromoBecameActive(PromoData promoData)
    {
        // A promo that starts before the store is ready is not shown here; if DelayedActivate is
        // still waiting, it shows the button once the store initializes.
        if(StoreService.instance.initialized)
        {
            _container.SetActive(true);
            _container.GetComponent<Animator>().SetTrigger("Attract");

            // Visibility is re-evaluated after each screen change
            ScreenManager.instance.onScreenTransitionFinished += OnScreenTransitionFinished;

            _updateTimerTextCoroutine = StartCoroutine(UpdateTimerText());
        }
    }

    private void OnPromoBecameInactive(PromoData promoData)
    {
        _container.SetActive(false);

        ScreenManager.instance.onScreenTransitionFinished -= OnScreenTransitionFinished;

        // The handle is null if the timer was never started.
        if(_updateTimerTextCoroutine != null)
        {
            StopCoroutine(_updateTimerTextCoroutine);
        }
    }

    private void OnScreenTransitionFinished(ScreenID previousScreenID, ScreenID currentScreenID)
    {
        // We want this to be active only on the Map Screen
        if(currentScreenID == ScreenID.Map)
        {
            // On the map, the button reappears only if the promo is still active and the store is
            // ready.
            _container.SetActive(PromoService.instance.IsPromoActive() && StoreService.instance.initialized);
        }
        else
        {
            _container.SetActive(false);
        }
    }

    /// <summary>
    /// Loops until the expiry time passes, then writes a zero duration once so the text ends at
    /// zero rather than at the last one-second value, and stops.
    /// </summary>
    private IEnumerator UpdateTimerText()
    {
        while (true)
        {
            var now = TimerService.instance.now;
            var expireTime = UserData.current.promoState.promoExpirationTime;

            if (expireTime > now)
            {
                var timeSpan = expireTime - now;
                var formattedTime = FormattingUtilities.GetFormattedFriendlyTime(timeSpan);
                _timerText.text = formattedTime;
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                var formattedTime = FormattingUtilities.GetFormattedFriendlyTime(System.TimeSpan.Zero);
                _timerText.text = formattedTime;
                yield break;
            }
        }
    }
}
