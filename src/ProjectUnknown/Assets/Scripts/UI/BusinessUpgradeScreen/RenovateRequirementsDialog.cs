/*
 * Dialog that keeps the business it was set up with and releases it on close, before the base
 * close handling runs.
 */
using SoltaVex.Core;
using SoltaVex.Localization;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.Screens
{
	public class RenovateRequirementsDialog : DialogBase
	{
		[SerializeField] private TextMeshProUGUI _title;
		[SerializeField] private Image _cardSlot;

		private Business _business;
		
		public void Setup(Business businessItem)
		{
			// Store a reference of the business
			_business = businessItem;

			// Get the upgrade costs
			UpgradeCosts costs = _business.GetUpgradeCosts();


		}
		protected override void OnClosed(DialogBase dialog)
		{
			// Clears the reference, so a closed dialog no longer holds the business.
			_business = null;
			base.OnClosed(dialog);
		}

		public void HandleStoreButtonPressed()
		{
			
		}
	}
}
