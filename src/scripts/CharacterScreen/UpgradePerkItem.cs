/*
 * Fills one upgrade-screen row with a perk's icon, its current multiplier and its multiplier at
 * the next level, for either a character or a business. Each Setup overload picks the perk's icon
 * from the shared configuration data and writes both values as "x" followed by the number. It then
 * shows the arrow and the next value only when an upgrade would raise the multiplier. The row
 * keeps no state of its own between calls.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UpgradePerkItem : MonoBehaviour
{
	[SerializeField] private Image _leftIcon;
	[SerializeField] private TextMeshProUGUI _currentValue;
	[SerializeField] private TextMeshProUGUI _nextValue;
	/// <summary>
	/// Toggled together with _nextValue, so the arrow never appears without a target value.
	/// </summary>
	[SerializeField] private GameObject _arrow;

	/// <summary>
	/// Both values come from the character's getters: with no argument for the current level, and
	/// with level + 1 for the preview.
	/// </summary>
	public void Setup(Character character, UpgradePerkType perkType, bool showCurrentOnly = false)
	{
		// Stays false for any perk type without a case below, so the arrow and next value end up
		// hidden.
		bool multiplierHasIncreased = false;

		switch(perkType)
		{
			case UpgradePerkType.Payout:
				float character2xMultiplier = character.GetPayoutMultiplier();
				float nextLevel2xMultiplier = character.GetPayoutMultiplier(character.level + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.payoutPerkIcon.asset;
				// The float is formatted with the current culture, so 1.5 shows as "x1.5" or
				// "x1,5" depending on the locale.
				_currentValue.text = string.Format("x{0}", character2xMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevel2xMultiplier);

				// The comparison is strict, so a next value that is equal (x2 to x2) or smaller
				// hides the arrow. For TimerReduction this means a drop in the multiplier is not
				// shown as a gain.
				multiplierHasIncreased = nextLevel2xMultiplier > character2xMultiplier;
				break;

			case UpgradePerkType.TimerReduction:
				float character1xMultiplier = character.GetTimerReductionMultiplier();
				float nextLevel1xMultiplier = character.GetTimerReductionMultiplier(character.level + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", character1xMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevel1xMultiplier);

				multiplierHasIncreased = nextLevel1xMultiplier > character1xMultiplier;
				break;

			case UpgradePerkType.Discount:
				float characterDiscountMultiplier = character.GetDiscountMultiplier();
				float nextLevelDiscountMultiplier = character.GetDiscountMultiplier(character.level + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", characterDiscountMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevelDiscountMultiplier);

				multiplierHasIncreased = nextLevelDiscountMultiplier > characterDiscountMultiplier;
				break;
			case UpgradePerkType.TapPower:
				float characterTapPowerMultiplier = character.GetTapPowerMultiplier();
				float nextLevelTapPowerMultiplier = character.GetTapPowerMultiplier(character.level + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.tapPowerPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", characterTapPowerMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevelTapPowerMultiplier);

				multiplierHasIncreased = nextLevelTapPowerMultiplier > characterTapPowerMultiplier;
				break;
		}

		// Any one of these three conditions hides the preview.
		if(showCurrentOnly || character.isFullyUpgraded || !multiplierHasIncreased)
		{
			_arrow.SetActive(false);
			_nextValue.gameObject.SetActive(false);
		}
		else
		{
			_arrow.SetActive(true);
			_nextValue.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Only three perk types have a case here. For TapPower the icon and texts keep whatever they
	/// showed before, and the preview is hidden.
	/// </summary>
	public void Setup(Business business, UpgradePerkType perkType, bool showCurrentOnly = false)
	{
		bool multiplierHasIncreased = false;

		switch(perkType)
		{
			case UpgradePerkType.Payout:
				// The current value is read from a stored property rather than computed. Only the
				// preview is computed, from cardUpgradeLevel + 1.
				float business2xMultiplier = business.payoutMultiplier;
				float nextLevel2xMultiplier = business.GetPayoutMultiplier(business.cardUpgradeLevel + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.payoutPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", business2xMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevel2xMultiplier);

				multiplierHasIncreased = nextLevel2xMultiplier > business2xMultiplier;
				break;

			case UpgradePerkType.TimerReduction:
				float business1xMultiplier = business.timerReductionMultiplier;
				float nextLevel1xMultiplier = business.GetTimerReductionMultiplier(business.cardUpgradeLevel + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.timerReductionPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", business1xMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevel1xMultiplier);

				multiplierHasIncreased = nextLevel1xMultiplier > business1xMultiplier;
				break;

			case UpgradePerkType.Discount:
				float businessDiscountMultiplier = business.discountMultiplier;
				float nextLevelDiscountMultiplier = business.GetDiscountMultiplier(business.cardUpgradeLevel + 1);

				_leftIcon.sprite = DataManager.instance.coreConfigurationData.discountPerkIcon.asset;
				_currentValue.text = string.Format("x{0}", businessDiscountMultiplier);
				_nextValue.text = string.Format("x{0}", nextLevelDiscountMultiplier);

				multiplierHasIncreased = nextLevelDiscountMultiplier > businessDiscountMultiplier;
				break;
		}

		if(showCurrentOnly || business.isFullyUpgraded || !multiplierHasIncreased)
		{
			_arrow.SetActive(false);
			_nextValue.gameObject.SetActive(false);
		}
		else
		{
			_arrow.SetActive(true);
			_nextValue.gameObject.SetActive(true);
		}
	}
}
