/*
 * Places the floating finger on the confirm button of a purchase dialog. Perform waits for any
 * IConfirmPurchaseDialog under the dialog container, then asks the active dim screen for the
 * original confirm button that matches _confirmDialog and the dialog's data. It waits until the
 * dialog reports it is ready to duplicate before setting up the finger. It ends without a finger
 * when no button is returned or the dialog is not IDuplicatable.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Dialog Confirm Button")]
    public class ShowFingerOnDialogConfirmButton : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        [SerializeField] private ActionableConfirmDialogs _confirmDialog;

        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // find a valid dialog
            IConfirmPurchaseDialog purchaseDialog = null;
            // The do-while yields after each search, so even a dialog that is already open is used
            // one frame later. GetComponentInChildren searches all descendants, not just direct
            // children.
            do
            {
                purchaseDialog = ScreenManager.instance.dialogContainer.GetComponentInChildren<IConfirmPurchaseDialog>();
                yield return null;
            } while (purchaseDialog == null);

            var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();

            var buttonToDim = dimScreenScript.GetOriginalDialogConfirmButton(_confirmDialog, purchaseDialog.data);

            if (buttonToDim == null)
            {
                yield break;
            }

            _parentContainer = buttonToDim.transform;
            IDuplicatable duplicatable = purchaseDialog as IDuplicatable;
            if (duplicatable == null)
                yield break;

            yield return new WaitUntil(() => duplicatable.IsReadyToDuplicate());

            if (_parentContainer != null)
            {
                var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFinger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }
}
