/*
 * Dims the screen around the HUD promo button. It waits until the map is showing with no reveal or
 * sparkle sequence running, and dims only if a promo is active; otherwise the step ends without
 * dimming.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Promo Button")]
    public class DimPromoButton : PlotPointAction
    {
        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Polls once per frame, and all four conditions must clear in the same frame before
            // the promo check runs.
            while (ScreenManager.instance.currentScreenID != ScreenID.Map ||
                   ScreenManager.instance.inCharacterRevealSequence ||
                   ScreenManager.instance.inBusinessSparkleSequence ||
                   ScreenManager.instance.mapScreen.BusinessSparkleSequenceActive())
            {
                yield return null;
            }


            if (PromoService.instance.IsPromoActive())
            {
                var dimScreenScript = DimScreen.GetOrCreateDimScreen();
                yield return dimScreenScript.createDuplicateAndSetDim(HudManager.instance.promoAttractButton.gameObject);
            }

            yield break;
        }
    }
}
