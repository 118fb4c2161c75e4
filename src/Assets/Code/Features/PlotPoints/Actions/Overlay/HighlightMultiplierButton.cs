/*
 * Glows the map screen's multiplier button and holds the plot point until it is clicked. The
 * button is the live one when no dim screen is shown, otherwise the one the dim screen returns.
 * While waiting, plot point taps are ignored; the click listener sets the animator back to normal,
 * restores taps and ends the loop, after which the listener, dim screen and floating finger are
 * removed.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Multiplier Button")]
    public class HighlightMultiplierButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonPrefab = null;
            Button button = null;
            Animator animator = null;
            bool complete = false;
            // Captures the animator variable, which is assigned below before the listener is
            // added.
            UnityAction StopGlow = delegate
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };
            if (PlotPointDialog.dimScreen == null)
            {
                button = ScreenManager.instance.mapScreen.multiplierButton.GetComponent<Button>();
            }
            else
            {
                DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                buttonPrefab = (dimScreenScript.GetOriginalMultiplierButtonPrefab());
                button = buttonPrefab.GetComponent("Button") as Button;
            }
            animator = (button.GetComponent("Animator") as Animator);
            animator.SetTrigger("Glowing");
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
            // Nulling the static field lets later steps see no finger at once, since Unity
            // destroys the object only at the end of the frame.
            if (PlotPointDialog.floatingFinger != null)
            {
                GameObject.Destroy(PlotPointDialog.floatingFinger);
                PlotPointDialog.floatingFinger = null;
            }
        }
    }
}
