/*
 * Dims the map screen around one button on a chosen business's map panel, as a plot point step.
 * Perform gets the shared dim screen and looks up the panel for the business held in
 * _targetBusinessDataAssetReference. It then picks the button named by _mapButton and yields while
 * DimScreen duplicates it and sets the dim. A _mapButton value outside the four handled cases
 * leaves the screen undimmed, and the step ends at once.
 */
using System.Collections;
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Map Button")]
    public class DimMapButton : PlotPointAction
    {
        /// <summary>
        /// The business whose map panel holds the button. Its asset is read when Perform runs, so
        /// it must resolve to a business that has a panel in the map business list.
        /// </summary>
        [WeakReference] [SerializeField] private AssetReferenceBusinessData _targetBusinessDataAssetReference;
        [SerializeField] private MapButtons _mapButton;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Fetched before the switch, so a dim screen exists even in the default case.
            var dimScreenScript = DimScreen.GetOrCreateDimScreen();

            switch (_mapButton)
            {
                case MapButtons.AddCustomerButton:
                    var addCustomerButtonPanel =
                        ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference
                            .asset);
                    yield return dimScreenScript.createDuplicateAndSetDim(addCustomerButtonPanel.upgradeButton
                        .gameObject);
                    break;
                case MapButtons.BuyBusinessButton:
                    var buyBusinessButtonPanel =
                        ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference
                            .asset);
                    yield return dimScreenScript.createDuplicateAndSetDim(buyBusinessButtonPanel.buyButton.gameObject);
                    break;
                case MapButtons.AutomateBusinessButton:
                    var automateBusinessButtonPanel =
                        ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference
                            .asset);
                    yield return dimScreenScript.createDuplicateAndSetDim(automateBusinessButtonPanel.autoCollectBuyButton
                        .gameObject);
                    break;
                case MapButtons.CollectBubble:
                    var collectBubblePanel =
                        ScreenManager.instance.mapScreen.mapBusinessList.GetMapPanel(_targetBusinessDataAssetReference
                            .asset);
                    yield return dimScreenScript.createDuplicateAndSetDim(collectBubblePanel.collectButton.gameObject);
                    break;
                default:
                    break;
            }

            yield break;
        }
    }
}
