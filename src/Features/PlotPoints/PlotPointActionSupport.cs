/*
 * Wraps an animator state played on an object resolved through the plot point delegate, and
 * exposes it as an action that plays the state and then waits for a number of loops.
 * PlotPointAnimation caches the Animator after first resolving its root. PlayAnimationState
 * forwards its Perform straight to the animation's wait coroutine and has an empty preview.
 */
using System;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    [Serializable]
    public class PlotPointAnimation
    {
        [SerializeField]
        private PlotPointObjectReference _root;
        [SerializeField]
        private string _animationState;
        [SerializeField]
        private float _animationLength;
        [SerializeField]
        private bool _isLooping;

        /// <summary>
        /// Not serialized; GetAnimator fills it on first use and keeps it, so later calls ignore
        /// the delegate they are given.
        /// </summary>
        private Animator _animatorCache;

        public PlotPointAnimation() {}
        public PlotPointAnimation(PlotPointObjectReference root, string animation)
        {
            _root = root;
            _animationState = animation;
        }

        public PlotPointObjectReference root { get { return _root; } }
        public string animationState { get { return _animationState; } }
        public float animationLength { get { return _animationLength; } }
        public bool isLooping { get { return _isLooping; } }

        private Animator GetAnimator(IPlotPointDelegate del)
        {
            if (_animatorCache == null)
            {
                _animatorCache = _root.Resolve(del).GetComponent<Animator>();
            }
            return _animatorCache;
        }

        public void Play(IPlotPointDelegate del)
        {
            GetAnimator(del).Play(_animationState);
        }

        public void Skip(IPlotPointDelegate del)
        {
            // Layer -1 lets the Animator pick the layer, and normalized time 1 starts the state at
            // its end, so it shows as already finished.
            GetAnimator(del).Play(_animationState, -1, 1f);
        }

        /// <summary>
        /// Starts the state, then waits _animationLength seconds per loop; with a length of 1.5 and
        /// 2 loops it waits 3 seconds. With 0 or fewer loops it returns right after starting
        /// playback.
        /// </summary>
        public System.Collections.IEnumerator WaitForAnimation(IPlotPointDelegate del, int waitLoops)
        {
            Play(del);

            while (waitLoops > 0)
            {
                yield return new WaitForSeconds(_animationLength);
                waitLoops--;
            }
        }
    }

    [PlotPointListedAction(null)]
    public class PlayAnimationState : PlotPointAction
    {
        [SerializeField]
        private int _waitLoops;

        [SerializeField]
        [ContextAnimation]
        private PlotPointAnimation _animation;

        public PlayAnimationState() {}
        /// <summary>
        /// Exposes the serialized loop count that Perform passes to WaitForAnimation.
        /// </summary>
        public int waitLoops { get { return _waitLoops; } }

        public override System.Collections.IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            // Returns the animation's coroutine, so this action's progress is exactly that wait.
            return _animation.WaitForAnimation(plotPoint, _waitLoops);
        }

        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }
    }
}
