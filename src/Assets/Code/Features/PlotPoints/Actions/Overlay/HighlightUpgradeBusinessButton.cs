/*
 * Blocks a plot point until the player presses the upgrade button of the upgrade business dialog.
 * Without a dim screen it rescans the dialog container's children every frame until one has an
 * UpgradeBusinessDialog and takes its upgrade button. With a dim screen it asks the dim screen for
 * the button matching the serialized business data. While waiting, plot point taps are ignored,
 * and the click listener restores them and ends the loop, after which the listener, dim screen and
 * floating finger are removed.
 */
using System;
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using SoltaVex.RalleTo.Features.Screens.ScreenSaveManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SoltaVex.Screens;
using SoltaVex.Core;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Upgrade Business Button")]
    public class HighlightUpgradeBusinessButton : PlotPointAction
    {
        /// <summary>
        /// Used only on the dim screen path; the live path takes the first upgrade dialog found,
        /// whatever its business.
        /// </summary>
        [WeakReference, SerializeField] private AssetReferenceBusinessData _businessDataAssetreference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            UpgradeBusinessDialog upgradeBusinessDialog = null;
            Button button = null;
            if (PlotPointDialog.dimScreen == null)
            {
                // wait for upgrade business dialog to spawn
                bool isDialogFound = false;
                // Takes the first matching child in sibling order, and the yield after the foreach
                // means the step continues one frame after the dialog is found.
                while(!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeBusinessDialog = child.gameObject.GetComponent<UpgradeBusinessDialog>();
                        if(upgradeBusinessDialog != null)
                        {
                            button = upgradeBusinessDialog.upgradeButton;
                            isDialogFound = true;
                            break;
                        }
                    }
                    yield return null;
                }
            }
            else
            {
                // fetch target dialog submit button nested within Copied Asset (prefab)
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                button = (dimScreenScript.GetOriginalUpgradeBusinessButton(_businessDataAssetreference.asset)
                    .GetComponent<Button>());
            }

            if (button != null)
            {
                bool complete = false;
                UnityAction StopGlow = delegate
                {
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };
                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
                
                while (!complete)
                {
                    yield return null;
                }
                // Checked again because the button may have been destroyed while waiting; Unity's
                // null comparison reports destroyed objects as null.
                if (button != null)
                {
                    button.onClick.RemoveListener(StopGlow);
                }
                if (PlotPointDialog.dimScreen != null)
                {
                    DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreen.removeDim();
                }
                if (PlotPointDialog.floatingFinger != null)
                {
                    GameObject.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
        }
    }

}
