/*
 * Highlights the promo button only when the promo service reports an active promo, and otherwise
 * ends at once. With a promo running, the button is the container of the HUD's promo attract
 * element, or, under a dim screen, the container of the PromoAttract component on the object the
 * dim screen returns. It glows while plot point taps are ignored. A click restores the normal
 * animation and taps, and then the listener, dim screen and floating finger are cleared.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using SoltaVex.RalleTo.Features.Screens.ScreenInteractions;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Highlight/Highlight Promo Button")]
    public class HighlightPromoButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            GameObject buttonParent = null;
            GameObject buttonPrefab = null;
            Button button = null;
            Animator animator = null;
            bool complete = false;
            UnityAction StopGlow = delegate
            {
                animator.SetTrigger("Normal");
                plotPoint.ignoreTaps = false;
                complete = true;
            };
            
            // Checked once at the start; a promo that starts later is not waited for.
            if (PromoService.instance.IsPromoActive())
            {
                if (PlotPointDialog.dimScreen == null)
                {
                    button = HudManager.instance.promoAttractButton.container.GetComponent<Button>();
                }
                else
                {
                    DimScreen dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                    buttonParent = ((dimScreenScript.GetOriginalPromoButtonPrefab()));
                    // The dim screen returns the promo parent object, so the clickable container
                    // is read from its PromoAttract component, matching the live path.
                    PromoAttract promoAttractObject = buttonParent.GetComponent<PromoAttract>();
                    buttonPrefab = promoAttractObject.container;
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
                if (PlotPointDialog.floatingFinger != null)
                {
                    GameObject.Destroy(PlotPointDialog.floatingFinger);
                    PlotPointDialog.floatingFinger = null;
                }
            }
            else
            {
                // With no active promo nothing is highlighted, and the dim screen and floating
                // finger are left as they are.
                yield break;
            }
        }
    }
}
