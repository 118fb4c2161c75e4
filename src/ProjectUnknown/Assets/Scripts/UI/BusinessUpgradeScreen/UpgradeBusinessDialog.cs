/*
 * Confirmation dialog for a business upgrade. Setup shows the current and next level with their
 * payout and timer multipliers. The confirm button plays a purchase sound, passes the business to
 * the stored callback and closes the dialog. It also lets the upgrade button be copied as a visual
 * once the dialog's animation has finished, and it blocks the back button until then. OnClosed
 * clears the callback and the business, so a reopened instance needs Setup again.
 */
using System;

using SoltaVex.Core;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

using SoltaVex.Data;
using UnityEngine.SceneManagement;

namespace SoltaVex.Screens
{
	public class UpgradeBusinessDialog : DialogBase, IDuplicatable
	{
		[SerializeField] private Button _upgradeButton;
		[SerializeField] private TextMeshProUGUI _yesButtonText;
		[SerializeField] private TextMeshProUGUI _noButtonText;
		
		[Header("Cash Multiplier")]
		[SerializeField] private GameObject _cashRightSide;
		[SerializeField] private TextMeshProUGUI _cashCurrentMultiplier;
		[SerializeField] private TextMeshProUGUI _cashNextMultiplier;
		
		[Header("Time Multiplier")]
		[SerializeField] private GameObject _timeRightSide;
		[SerializeField] private TextMeshProUGUI _timeCurrentMultiplier;
		[SerializeField] private TextMeshProUGUI _timeNextMultiplier;
		
		[Header("Levels")]
		[SerializeField] private TextMeshProUGUI _currentLevel;
		[SerializeField] private TextMeshProUGUI _nextLevel;

		[SerializeField] private Image _smallBusinessIcon;
		
		private Action<Business> _onUpgradePurchased;

		private Business _business;

		private Animator _animator;

		public Button upgradeButton
		{
			get { return _upgradeButton; }
		}

		public Business business
		{
			get { return _business; }
		}
		
		public void Setup(Business business, Action<Business> onUpgradePurchased)
		{
			_onUpgradePurchased = onUpgradePurchased;
			_business = business;
			// The animator is fetched here, so before Setup runs IsReadyToDuplicate treats the
			// dialog as ready.
			_animator = GetComponent<Animator>();
			_smallBusinessIcon.sprite = _business.businessData.smallIconSprite;
			
			_currentLevel.text = $"Lvl {_business.cardUpgradeLevel}";
			_nextLevel.text = $"Lvl {_business.cardUpgradeLevel+1}";
			
			// Current values use cardUpgradeLevel, while next values use GetUpgradeLevel() + 1.
			// Both are rounded to one decimal only for display, e.g. 1.46 shows as x1.5.
			float currentPayoutMultiplier = business.GetBusinessPayoutMultiplier(_business.cardUpgradeLevel);
			_cashCurrentMultiplier.text = $"x{Math.Round(currentPayoutMultiplier, 1)}";
			float nextPayoutMultiplier = business.GetBusinessPayoutMultiplier(business.GetUpgradeLevel() + 1);

			float currentTimerMultiplier =  business.GetBusinessTimerReductionMultiplier(_business.cardUpgradeLevel);
			_timeCurrentMultiplier.text = $"x{Math.Round(currentTimerMultiplier, 1)}";
			float nextTimerMultiplier = business.GetBusinessTimerReductionMultiplier(business.GetUpgradeLevel() + 1);

			// The right-hand side is only activated, never deactivated, and only when the
			// unrounded values differ. So 1.02 versus 1.04 still shows x1 and x1.
			if (currentTimerMultiplier != nextTimerMultiplier)
			{
				_timeRightSide.SetActive(true);
				_timeNextMultiplier.text = $"x{Math.Round(nextTimerMultiplier, 1)}";
			}
			if (currentPayoutMultiplier != nextPayoutMultiplier)
			{
				_cashRightSide.SetActive(true);
				_cashNextMultiplier.text = $"x{Math.Round(nextPayoutMultiplier, 1)}";
			}
			
			_yesButtonText.text = DataManager.instance.uiLocalizationSettings.doIt.GetLocalized();
			_noButtonText.text = DataManager.instance.uiLocalizationSettings.fuckOff.GetLocalized();

		}
		
		protected override void OnClosed(DialogBase dialog)
		{
			_onUpgradePurchased = null;
			_business = null;
			
			base.OnClosed(dialog);
		}

		public void HandleUpgradePressed()
		{
			AudioController.instance.PlayOneShot(DataManager.instance.audioConfigurationData.purchase.asset);

			// Without a callback the dialog still plays the sound and closes.
			if (_onUpgradePurchased != null)
			{
				_onUpgradePurchased.Invoke(_business);
			}

			Close();
		}
		
		public bool IsReadyToDuplicate()
		{
			// normalizedTime counts play-throughs of the current layer-0 state, so a value of 1 or
			// more means it has finished at least once. A dialog with no animator counts as ready.
			return (_animator != null) ? _animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f : true;
		}

		public GameObject CreateVisualDuplicate()
		{
			// Copies only the upgrade button's GameObject; the returned instance belongs to the
			// caller.
			GameObject card = Instantiate(upgradeButton.gameObject);
			return card;
		}

		protected override void HandleBackButtonPressed()
		{
			// Back is ignored while a DimScreen exists under the effects container or while the
			// dialog's animation is still running.
			DimScreen dim = ScreenManager.instance.effectsContainer.GetComponentInChildren<DimScreen>();
			if (dim != null || !IsReadyToDuplicate())
			{
				return;
			}

			HandleCloseButtonPress();
		}
	}
}
