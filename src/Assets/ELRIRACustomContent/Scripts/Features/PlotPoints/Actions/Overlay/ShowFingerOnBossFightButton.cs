/*
 * Places the floating finger on the map screen's boss fight button. It gets or creates the finger
 * and sets it up with that button's transform as parent, the (_x, _y) offset, the chosen finger
 * state and the flip flag.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    [PlotPointListedAction("Overlay Actions/Floating Finger/Boss Fight Button")]
    public class ShowFingerOnBossFightButton : PlotPointAction
    {
        [Header("Finger State")] [SerializeField]
        private FloatingFingerState _fingerState;

        [Header("x")] [SerializeField] private float _x = 0f;

        [Header("y")] [SerializeField] private float _y = 0f;

        [Header("Flip")] [SerializeField] private bool _flip = false;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            var parentContainer = ScreenManager.instance.mapScreen.goalDisplay.bossFightButton.transform;
            var floatingFinger = FloatingFinger.GetOrCreateFloatingFinger();
            // The two-argument Vector3 sets z to 0.
            floatingFinger.Setup(parentContainer, new Vector3(_x, _y), _fingerState, _flip);

            yield break;
        }
    }
}
