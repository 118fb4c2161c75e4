/*
 * Suspends a plot point sequence until the player taps the upgrade button for a configured
 * character. The button comes either from an open upgrade card dialog or from the dim screen
 * overlay. Taps on the plot point are ignored while waiting. Once the click listener fires, the
 * coroutine detaches it, removes the dim and destroys the floating finger, both of which are
 * shared through PlotPointDialog's static fields.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Upgrade Character Button")]
    public class HighlightUpgradeCharacterButton : PlotPointAction
    {
        [SerializeField]
        [WeakReference]
        private AssetReferenceCharacterData _characterDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // The character is resolved up front, although only the dim screen branch uses it to
            // find its button.
            Character character = UserData.current.GetCharacterFromCharacterData(_characterDataAssetReference.asset);
            UpgradeCharacterCardDialog upgradeCharacterCardDialog = null;

            Button button = null;
            // With no dim screen, the button is taken from the first UpgradeCharacterCardDialog
            // among the dialog container's children; the search repeats once per frame, so the
            // action waits for as long as no such dialog is open.
            if (PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;
                while (isDialogFound == false)
                {
                    foreach (Transform dialogTransform in ScreenManager.instance.dialogContainer.transform)
                    {
                        upgradeCharacterCardDialog = dialogTransform.gameObject.GetComponent<UpgradeCharacterCardDialog>();
                        if (upgradeCharacterCardDialog != null)
                        {
                            button = upgradeCharacterCardDialog.upgradeButton;
                            isDialogFound = true;
                            break;
                        }
                    }
                    // Yields a frame even on the pass that finds the dialog, so the click wait
                    // starts on the next frame.
                    yield return null;
                }
            }
            else
            {
                DimScreen dimScreen = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                // Asks the DimScreen for the upgrade card button tied to this character.
                button = dimScreen.GetOriginalUpgradeCharacterCardButton(character).GetComponent<Button>();
            }

            if (button != null)
            {
                bool complete = false;

                // The same delegate instance must be removed later, so it is kept in a local
                // rather than written inline.
                UnityEngine.Events.UnityAction StopGlow = () =>
                {                                      
                    plotPoint.ignoreTaps = false;
                    complete = true;
                };

                plotPoint.ignoreTaps = true;
                button.onClick.AddListener(StopGlow);
                // wait until the button has been clicked
                while (!complete)
                {
                    yield return null;
                }

                // Unity's overloaded null check reports a destroyed button as null, so removal
                // only happens while the button still exists.
                if (button != null)
                {
                    button.onClick.RemoveListener(StopGlow);             
                }

                // Remove dim
                if (PlotPointDialog.dimScreen != null)
                {
                    DimScreen dimScreen =
                        PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    dimScreen.removeDim();
                }

                // Clearing the static field after destroying it keeps later actions from touching
                // a destroyed finger.
                if (PlotPointDialog.floatingFinger != null)
                {
                    GameObject.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }

            yield break;
        }
    }
}
