/*
 * Makes the player claim a specific goal on the map screen before the plot point continues. The
 * goal display item is looked up from the serialized goal target data. The claim button comes from
 * that item when there is no dim screen, or from the dim screen's lookup for the same data when
 * there is one. Plot point taps are ignored until a click runs the listener, which is then removed
 * before the shared dim screen and floating finger are cleared.
 */
using System;
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.Serialization;
using SoltaVex.Core;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Goal Display")]
    public class HighlightGoalDisplay : PlotPointAction
    {
        /// <summary>
        /// Its asset is read on every run, both for the map lookup and for the dim screen lookup.
        /// </summary>
        [WeakReference, SerializeField, FormerlySerializedAs("_targetGoalTargetDataAssetreference")]  private AssetReferenceGoalTargetData 
            _goalTargetDataAssetReference;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button button = null;
            bool complete = false;
            UnityAction StopGlow = delegate
            {
                plotPoint.ignoreTaps = false;
                complete = true;
            };
            MapScreen mapScreen = ScreenManager.instance.mapScreen;
            GoalDisplay goalDisplay = mapScreen.goalDisplay;
            // Runs even when a dim screen is active, in which case the item found here is not
            // used.
            GoalDisplayItem goalDisplayItem = goalDisplay.GetGoalDisplayFromData(_goalTargetDataAssetReference.asset);
            if (PlotPointDialog.dimScreen == null)
            {
                button = goalDisplayItem.claimButton.GetComponent<Button>();
            }
            else
            {
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = (dimScreenScript.GetOriginalGoalTargetButtonPrefab(_goalTargetDataAssetReference.asset));
                button = buttonPrefab.GetComponent("Button") as Button;
            }
            plotPoint.ignoreTaps = true;
            button.onClick.AddListener(StopGlow);
                
            while (!complete)
            {
                yield return null;
            }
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
