/*
 * Moves the plot point to a named shot, passing the transition kind, the duration and a custom
 * curve through to the delegate.
 */
using System.Collections;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    [PlotPointListedAction(null)]
    public class TransitionShot : PlotPointAction
    {
        [SerializeField]
        [ContextShot]
        private string _shot;

        [SerializeField]
        private ShotTransition _transition;

        [SerializeField]
        private AnimationCurve _customCurve;

        [SerializeField]
        private float _transitionTime = 0.5f;

        public override IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Returns the delegate's enumerator directly, so it runs as this action's own
            // coroutine; the duration defaults to 0.5 seconds.
            return plotPoint.TransitionShot(_shot, _transition, _transitionTime, _customCurve);
        }
    }
}
