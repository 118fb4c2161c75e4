/*
 * Dims the screen around the close button of one of three screens, chosen by _screenID. Perform
 * first polls that screen's canInteract flag every frame. It then gets the shared dim screen and
 * yields while DimScreen duplicates the close button and sets the dim.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Dim/Dim Screen Close Button")]
    public class DimScreenCloseButton : PlotPointAction
    {
        [SerializeField] private ActionableCloseButtonScreens _screenID;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            bool canInteract = false;
            // The flag is read again on each pass, and the yield comes after the check. So even
            // when the screen can already interact, the dim starts one frame later.
            while (!canInteract)
            {
                switch (_screenID)
                {
                    case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                        canInteract = ScreenManager.instance.businessUpgradeScreen.canInteract;
                        break;
                    case ActionableCloseButtonScreens.StoreScreen:
                        canInteract = ScreenManager.instance.storeScreen.canInteract;
                        break;
                    case ActionableCloseButtonScreens.CharacterScreen:
                        canInteract = ScreenManager.instance.characterScreen.canInteract;
                        break;
                }

                yield return null;
            }

            var dimScreenScript = DimScreen.GetOrCreateDimScreen();
            // Uses the same three cases as the wait above, so the button that gets dimmed belongs
            // to the screen that was just polled.
            switch (_screenID)
            {
                case ActionableCloseButtonScreens.BusinessUpgradeScreen:
                    yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.businessUpgradeScreen.closeButton.gameObject);
                    break;
                case ActionableCloseButtonScreens.StoreScreen:
                    yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.storeScreen.closeButton.gameObject);
                    break;
                case ActionableCloseButtonScreens.CharacterScreen:
                    yield return dimScreenScript.createDuplicateAndSetDim(ScreenManager.instance.characterScreen.closeButton.gameObject);
                    break;
            }
        }
    }
}
