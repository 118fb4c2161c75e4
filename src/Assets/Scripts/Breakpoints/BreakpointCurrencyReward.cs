/*
 * Shows a cash or liquor reward amount on the map, waits on a timer, then delivers it. The base
 * Setup calls CreateTrigger and then OnSetup. OnSetup writes the text and nudges the panel
 * sideways when it runs past the canvas midline. When the timer fires, OnTriggerComplete either
 * bursts cash into a tracked loot explosion, or starts Move, which flies the liquor to the HUD
 * liquor bar and credits it.
 */
using SoltaVex;
using SoltaVex.Core;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BreakpointCurrencyReward : BreakpointRewardBase
{
    [SerializeField] private float _insetPixels = 20f;

    protected override void CreateTrigger(BreakpointSequenceData sequence)
    {
        var now = TimerService.instance.now;
        _eventTrigger = TimerService.instance.CreateTrigger(now, now.AddSeconds(_actionDelay), new System.Action(OnTriggerComplete), false);
        // The id names the currency, so cash and liquor timers for breakpoints can be told apart.
        _eventTrigger.id = "BREAKPOINT " + (_sequence.rewardIsCash ? "CASH" : "LIQUOR") + " CONSTRUCT";
    }

    protected override void OnSetup(BreakpointSequenceData sequence)
    {
        var amountString = string.Empty;
        if (_sequence.rewardIsCash)
        {
            // Cash uses the shared number formatter, while liquor is printed as a plain whole
            // number with F0.
            amountString = FormattingUtilities.GetFormattedNumber(sequence.rewardAmount, true, false, 3, true);
        }
        else
        {
            amountString = string.Format("{0:F0}", sequence.rewardAmount);
        }
        var symbol = FormattingUtilities.GetSymbol(_sequence.rewardAmount, true);
        // The currency symbol is shown at 60% of the amount's size.
        _amountText.text = string.Format("{0} <size=60%>{1}</size>", amountString, symbol);
        _amountText.fontMaterial.shader = Shader.Find(_amountText.fontMaterial.shader.name);

        var rectTransform = transform as RectTransform;
        // The layout is rebuilt at once so the new text's width is part of the rect before its
        // bounds are measured.
        LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
        var canvas = GetComponentInParent<Canvas>();
        var canvasRectTransform = canvas.transform as RectTransform;
        var bounds = RectTransformUtility.CalculateRelativeRectTransformBounds(canvasRectTransform, rectTransform);
        // This is the distance from the canvas centre to the bound edge farther from it. For
        // example, a centre of -300 and extents of 100 give 400.
        var left = Mathf.Abs(bounds.center.x) + Mathf.Abs(bounds.extents.x);
        var right = left + rectTransform.rect.width;
        // Tracing the example with a 600-wide canvas: half is 300, and 400 > 300, so the panel
        // moves 400 - 300 + 20 = 120 units in +x.
        if (left > canvasRectTransform.rect.width / 2f)
        {
            var slideDistance = left - canvasRectTransform.rect.width / 2f + _insetPixels;
            var slidePosition = rectTransform.anchoredPosition;
            slidePosition.x += slideDistance;
            rectTransform.anchoredPosition = slidePosition;
        }
        else if (right > canvasRectTransform.rect.width / 2f)
        {
            var slidePosition = rectTransform.anchoredPosition;
            slidePosition.x -= _insetPixels;
            rectTransform.anchoredPosition = slidePosition;
        }
    }

    protected override void OnTriggerComplete()
    {
        if (_sequence.rewardIsCash)
        {
            // The explosion is handed to the sequence so it can follow its completion. Then the
            // reward object is destroyed at once.
            var listener = _sequence.GetExplosionCompleteListener();
            LootExplosion explosion = LootExplosion.ExplodeCash(_sequence.rewardAmount, transform.position, false, string.Empty, string.Empty, listener, null, true);
            _sequence.TrackExplosion(explosion);
            HudManager.instance.cashBar.PlayGlow();
            Destroy(gameObject);
        }
        else if (_eventTrigger != null)
        {
            StartCoroutine(Move());
        }
    }

    protected override System.Collections.IEnumerator Move()
    {
        // The reward is reparented under the HUD before it travels to the liquor icon.
        transform.SetParent(HudManager.instance.transform);
        _animator.SetTrigger("ScaleDown");
        _moveTowardsPosition = HudManager.instance.liquorBar.liquorIcon.position;

        // The curve starts pointing horizontally toward the target's side.
        float sign = Mathf.Sign(_moveTowardsPosition.x - transform.position.x);
        StartCoroutine(Auto.CurveToWorld(transform, Vector2.right * sign, _moveTowardsPosition, _moveDuration, Ease.Linear));
        // With a move duration of 1, the bar glows at 0.75 s. The sound, the credit, the removal
        // of the sequence data and the self-destroy all follow at 1.0 s.
        yield return new WaitForSeconds(_moveDuration - 0.25f);
        HudManager.instance.liquorBar.PlayGlow();
        yield return new WaitForSeconds(0.25f);
        Singleton<AudioController>.instance.PlayOneShot(Singleton<DataManager>.instance.audioConfigurationData.liquorHittingWallet.asset, 1f);
        UserData.current.AddCurrencyOffset(UserData.Currency.Liquor, _sequence.rewardAmount);
        ScreenManager.instance.mapScreen.RemoveBreakpointSequenceData(_sequence);
        Destroy(this.gameObject);
    }
}
