/*
 * Places the floating finger on the end season dialog's yes button. With no dim screen, it scans
 * the dialog container's direct children every frame until one holds an EndSeasonDialog, then uses
 * that dialog's yesButton. With a dim screen, it takes DimScreen's original end season button at
 * once, without waiting. The finger is set up only if a parent was found.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/End Season Dialog Button")]
    public class ShowFingerOnEndSeasonDialogButton : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        private Transform _parentContainer;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            EndSeasonDialog endSeasonDialogScript = null;

            if (PlotPointDialog.dimScreen == null)
            {
                bool isDialogFound = false;
                // A match stops the scan, but the frame yield still runs, so the finger appears
                // one frame after the dialog is found.
                while (!isDialogFound)
                {
                    foreach (Transform child in ScreenManager.instance.dialogContainer.transform)
                    {
                        endSeasonDialogScript = child.gameObject.GetComponent<EndSeasonDialog>();

                        if (endSeasonDialogScript != null)
                        {
                            _parentContainer =
                                endSeasonDialogScript.yesButton.transform;
                            isDialogFound = true;
                            break;
                        }
                    }

                    yield return null;
                }
            }
            else
            {
                var dimScreenScript = PlotPointDialog.dimScreen.GetComponent<DimScreen>();
                _parentContainer =
                    dimScreenScript.GetOriginalEndSeasonDialogButton().transform;
            }

            // Unity's bool check treats a destroyed Transform as false, as well as null.
            if (_parentContainer)
            {
                var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
                floatingFinger.Setup(_parentContainer, new Vector2(_x, _y), _fingerState, _flip);
            }

            yield break;
        }
    }
}
