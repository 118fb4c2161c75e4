/*
 * Finds the open confirm-purchase dialog and optionally makes its action button non-interactable.
 * Once the dialog is ready to duplicate, it dims the screen around that button. The business
 * automation upgrade dialog uses its upgrade object instead of the buy button for both steps.
 */
using System.Collections;
using Apollo.Utilities;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
	[PlotPointListedAction("Overlay Actions/Dim/Dim Dialog Confirm Button")]
	public class DimDialogConfirmButton : PlotPointAction
	{
		[SerializeField]
		[Header("Dialog")]
		private ActionableConfirmDialogs _confirmDialog;
		[SerializeField]
		[Header("Disable Until Highlight")]
		private bool _disableButton;

		public override IEnumerator Perform(IPlotPointDelegate plotPoint)
		{
			IConfirmPurchaseDialog purchaseDialog = null;
			// Searches the dialog container's descendants each frame. The yield comes after the
			// lookup, so at least one frame passes even when the dialog is already open.
			do
			{
				purchaseDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IConfirmPurchaseDialog>();
				yield return null;
			} while (purchaseDialog == null);

			if (_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
			{
				if (_disableButton)
				{
					Button upgradeButton = (purchaseDialog as BuyAutoCollectDialog).upgradeObject.GetComponent<Button>();
					upgradeButton.interactable = false;
				}
			}
			else if (_disableButton && purchaseDialog.buyButton != null)
			{
				purchaseDialog.buyButton.interactable = false;
			}

			// A dialog that cannot be duplicated ends the action here. Any button disabling above
			// has already been applied, but nothing is dimmed.
			IDuplicatable duplicatable = purchaseDialog as IDuplicatable;
			if (duplicatable == null)
			{
				yield break;
			}

			yield return new WaitUntil(() => { return duplicatable.IsReadyToDuplicate(); });

			DimScreen dimScreenScript = DimScreen.GetOrCreateDimScreen();
			if (_confirmDialog == ActionableConfirmDialogs.UpgradeBusinessAutomation)
			{
				BuyAutoCollectDialog dialog = purchaseDialog as BuyAutoCollectDialog;
				if (dialog != null)
				{
					yield return dimScreenScript.createDuplicateAndSetDim(dialog.upgradeObject);
				}
			}
			else
			{
				yield return dimScreenScript.createDuplicateAndSetDim(purchaseDialog.buyButtonObject);
			}
		}
	}
}
