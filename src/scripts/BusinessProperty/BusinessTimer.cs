/*
 * Drives a business's timer widget: a progress ring, a payout capsule with pointers, icons, and
 * animator triggers for permanent-upgrade and breakpoint reward displays. Setup must run first: it
 * subscribes to the business's production-complete event, which OnDestroy removes, and sets the
 * starting ring sprite and icons; until then Update returns at once. Each frame Update fills the
 * ring from production progress, or holds it full for fast auto-collecting businesses. The
 * PlayPermanentBonus overloads turn a business or character into a multiplier, then show it with a
 * perk icon; production pulses stay suppressed until FinishPermanentDisplay.
 * PlayBreakpointSequence stores the sequence so the preserved callbacks CreateBreakpointReward and
 * FinishCurrentSequence can act on it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using SoltaVex;

public class BusinessTimer : MonoBehaviour
{
	/// <summary>
	/// False while a permanent-bonus display runs; HandleProductionComplete only fires the Pulse
	/// trigger while this is true.
	/// </summary>
	public bool permanentDisplayDone
	{
		get
		{
			return _permanentDisplayDone;
		}
		set
		{
			_permanentDisplayDone = value;
		}
	}

	[SerializeField] private GameObject _payoutCapsule;
	[SerializeField] private TextMeshProUGUI _payoutText;

	[SerializeField, Header("Progress")] private Image _progressRing;
	[SerializeField] private Sprite _normalRingSprite;
	[SerializeField] private Sprite _fullRingSprite;

	[SerializeField, Header("Poiner")] private GameObject _pointerSprite;
	[SerializeField] private GameObject _pointerSpriteLg;

	[SerializeField, Header("Icons")] private GameObject _businessIcon;
	[SerializeField] private GameObject _cashIcon;

	[SerializeField] private TextMeshProUGUI _breakpointMultiplierText;

	[SerializeField, Header("Permanent Upgrades")] private TextMeshProUGUI _permanentMultiplierText;

	[SerializeField, Header("Components")] private Animator _animator;

	private bool _permanentDisplayDone;
	private Business _business;
	/// <summary>
	/// Set by PlayBreakpointSequence and cleared by InterruptBreakpointSequence; both callbacks do
	/// nothing while it is null.
	/// </summary>
	private BreakpointSequenceData _currentSequence;

	public void Setup(Business business)
	{
		_business = business;
		// Removed again in OnDestroy.
		_business.onProductionCompleted += HandleProductionComplete;

		// Starts in the done state so the first production completion can pulse.
		_permanentDisplayDone = true;

		// A built business that is neither producing nor holding cash keeps the ring's current
		// sprite and fill.
		if(_business.isBuilt) {
			if(_business.IsProducing()) {
				_progressRing.sprite = _normalRingSprite;
			} else if(_business.IsCashWaiting()) {
				_progressRing.fillAmount = 1;
				_progressRing.sprite = _fullRingSprite;
			}
		} else {
			_progressRing.sprite = _normalRingSprite;
		}

		// _cashIcon starts hidden; PlayPermanentBonus later reuses its Image to show the perk
		// icon.
		_businessIcon.SetActive(true);
		Image icon = _businessIcon.GetComponent<Image>();
		icon.sprite = _business.businessData.smallIconSprite;
		_cashIcon.SetActive(false);
	}

	public void PlayPermanentBonus(Business business, UpgradePerkType upgradePerkType)
	{
		// TapPower has no case here, so for a business it does nothing; payout and timer
		// multipliers use the business's current card upgrade level.
		switch(upgradePerkType)
		{
			case UpgradePerkType.Payout:
				PlayPermanentBonus(upgradePerkType, business.GetBusinessPayoutMultiplier(business.cardUpgradeLevel));
				break;
			case UpgradePerkType.TimerReduction:
				PlayPermanentBonus(upgradePerkType, business.GetBusinessTimerReductionMultiplier(business.cardUpgradeLevel));
				break;
			case UpgradePerkType.Discount:
				PlayPermanentBonus(upgradePerkType, business.GetDiscountMultiplier());
				break;
		}
	}

	public void PlayPermanentBonus(Character character, UpgradePerkType upgradePerkType)
	{
		switch(upgradePerkType)
		{
			case UpgradePerkType.Payout:
				PlayPermanentBonus(upgradePerkType, character.GetPayoutMultiplier());
				break;
			case UpgradePerkType.TimerReduction:
				PlayPermanentBonus(upgradePerkType, character.GetTimerReductionMultiplier());
				break;
			case UpgradePerkType.Discount:
				PlayPermanentBonus(upgradePerkType, character.GetDiscountMultiplier());
				break;
			case UpgradePerkType.TapPower:
				PlayPermanentBonus(upgradePerkType, character.GetTapPowerMultiplier());
				break;
		}
	}

	/// <summary>
	/// The capsule and small pointer are shown together, the large pointer only when the capsule is
	/// hidden; any unassigned object is skipped.
	/// </summary>
	public void ShowPayoutCapsule(bool show) {
		if(null != _payoutCapsule) {
			_payoutCapsule.SetActive(show);
		}

		if(null != _pointerSpriteLg) {
			_pointerSpriteLg.SetActive(!show);
		}

		if(null != _pointerSprite) {
			_pointerSprite.SetActive(show);
		}
	}

	public void PlayPermanentBonus(UpgradePerkType upgradePerkType, double multiplier)
	{
		// Hides the capsule and brings up the large pointer; FinishPermanentDisplay shows the
		// capsule again if the business is built.
		ShowPayoutCapsule(false);

		// Moving to the last sibling makes this widget draw above its neighbours in the UI.
		transform.SetAsLastSibling();
		// Suppresses production Pulse triggers until FinishPermanentDisplay sets this back to
		// true.
		_permanentDisplayDone = false;

		float w = (int)multiplier;
		if(multiplier != w)
		{
			_permanentMultiplierText.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
		}
		else
		{
			_permanentMultiplierText.text = "x" + FormattingUtilities.GetFormattedNumber(multiplier, true, true, 0, true);
		}

		// Perk icons replace the cash sprite, so preserveAspect keeps them from stretching to the
		// slot.
		_cashIcon.GetComponent<Image>().preserveAspect = true;

		switch (upgradePerkType) 
		{
			case UpgradePerkType.Payout:
				_cashIcon.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.payoutPerkIcon.asset;
				break;
			case UpgradePerkType.TimerReduction:
				_cashIcon.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
				break;
			case UpgradePerkType.Discount:
				_cashIcon.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
				break;
			case UpgradePerkType.TapPower:
				_cashIcon.GetComponent<Image>().sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
				break;
		}

		_animator.SetTrigger("UpgradeStart");
	}

	private void HandleProductionComplete(Business business)
	{
		// The pulse waits for any permanent display to finish, but the ring is marked full either
		// way.
		if(_permanentDisplayDone && _animator != null)
		{
			_animator.SetTrigger("Pulse");
		}

		_progressRing.fillAmount = 1;
		_progressRing.sprite = _fullRingSprite;
	}

	public void UpdateDisplay()
	{
		// Refreshes the payout label from the business's current payout; nothing in this class
		// calls it, and it needs Setup to have run.
		_payoutText.text = FormattingUtilities.GetFormattedNumber(_business.GetCurrentPayout(), true, true, 2, true);
	}

	#region Handle Breakpoint Rewards
	public void PlayBreakpointSequence(BreakpointSequenceData sequence, MapPanelItem.BusinessOrientation orientation)
	{
		_currentSequence = sequence;
		string multiplierText = string.Format("x{0}", FormattingUtilities.GetFormattedNumber(sequence.modifier, true, false, 0, false));

		if(_breakpointMultiplierText != null)
		{
			_breakpointMultiplierText.text = multiplierText;
		}

		string triggerName;

		//the sequenceData.rewardQueuePosition is used to make sure we only show 
		//the rewards 1 time (start middle end) not the same as the businessTimer.permanentDisplayDone
        if (orientation == MapPanelItem.BusinessOrientation.Right)
        {
            if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Start)
            {
                triggerName = "BreakpointLeftStart";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Middle)
            {
                triggerName = "BreakpointLeftHold";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.End)
            {
                triggerName = "BreakpointLeftFinish";
            }
            else
            {
                triggerName = "BreakpointLeft";
            }
        }
        else
        {
            if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Start)
            {
                triggerName = "BreakpointRightStart";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.Middle)
            {
                triggerName = "BreakpointRightHold";
            }
            else if (sequence.rewardQueuePosition == BreakpointSequenceData.RewardQueueType.End)
            {
                triggerName = "BreakpointRightFinish";
            }
            else
            {
                triggerName = "BreakpointRight";
            }


        }
            
        if(_animator != null)
		{
			_animator.SetTrigger(triggerName);
		}
	}

	/// <summary>
	/// Clearing the sequence first turns any callback still fired by the animation into a no-op
	/// before the animator returns to Idle.
	/// </summary>
	public void InterruptBreakpointSequence()
	{
		_currentSequence = null;

		if(_animator != null)
		{
			_animator.SetTrigger("Idle");
		}
	}

	#region Animation Callbacks
	/// <summary>
	/// Preserve keeps this method from being stripped when nothing in code references it; it passes
	/// the current sequence to the map screen to create its reward.
	/// </summary>
	[UnityEngine.Scripting.Preserve]
	public void CreateBreakpointReward()
	{
		if(_currentSequence != null)
		{
			ScreenManager.instance.mapScreen.CreateBreakpointReward(_currentSequence);
		}
	}

	/// <summary>
	/// Signals the sequence's completion but leaves _currentSequence set.
	/// </summary>
	[UnityEngine.Scripting.Preserve]
	public void FinishCurrentSequence()
	{
		if(_currentSequence != null)
		{
			_currentSequence.InvokeOnFinished();
		}
	}

	#endregion
	#endregion

	public void FinishPermanentDisplay()
	{
		if(null != _payoutCapsule && _business.isBuilt)
		{
			_payoutCapsule.SetActive(true);
		}

		_permanentDisplayDone = true;
	}

	private void Update()
	{
		if(_business == null)
		{
			return;
		}

		if(_business.isBuilt)
		{
			var duration = _business.businessData.GetTimerDuration(_business.level, _business.timerReductionMultiplier);
			// With auto-collect and a timer of 0.5 s or less, e.g. 0.4 s, the ring stays full
			// instead of tracking production progress.
			if(_business.hasAutoCollect && duration <= 0.5)
			{
				_progressRing.fillAmount = 1;
				_progressRing.sprite = _fullRingSprite;
			}
			else if(_business.IsProducing())
			{
				// The sprite is assigned only on change, avoiding a redundant write every frame.
				if(_progressRing.sprite != _normalRingSprite)
				{
					_progressRing.sprite = _normalRingSprite;
				}
				
				// Image clamps fillAmount to the range 0 to 1.
				_progressRing.fillAmount = _business.ProductionCompletionPercent();
			}
		}
		else
		{
			// An unbuilt business always shows an empty ring.
			_progressRing.sprite = _normalRingSprite;
			_progressRing.fillAmount = 0;
		}
	}

	private void OnDestroy() {
		_business.onProductionCompleted -= HandleProductionComplete;
		_business = null;
	}
}
