/*
 * Lets one action stand for an ordered list of sub-actions; SceneSetup is a concrete group made of
 * one template step followed by slot setups. Initialization, performing and previewing are sealed
 * in the base group, so subclasses only supply subActions and InitializeSubActions. Perform drives
 * each sub-action's enumerator in turn. Preview completes each sub-action just before starting the
 * next and keeps the last one for CompletePreviewPerform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    public abstract class PlotPointGroupAction : PlotPointAction
    {
        /// <summary>
        /// The last sub-action previewed; its completion is deferred until CompletePreviewPerform.
        /// </summary>
        private PlotPointAction _endAction;

        public abstract IEnumerable<PlotPointAction> subActions { get; }

        protected PlotPointGroupAction() {}

        protected sealed override void Initialize(PlotPointSequenceData owningData)
        {
            base.Initialize(owningData);
            // Runs after base initialization, so sub-actions are created with owningData already
            // stored.
            InitializeSubActions(owningData);
        }

        protected virtual void InitializeSubActions(PlotPointSequenceData owningData) {}

        public sealed override System.Collections.IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            foreach (var action in subActions)
            {
                var enumerator = action.Perform(plotPoint);
                while (enumerator.MoveNext())
                {
                    // Values yielded by each sub-action, such as WaitUntil or null, are passed on
                    // unchanged so the outer coroutine runner honours them.
                    yield return enumerator.Current;
                }
            }
        }

        /// <summary>
        /// For sub-actions A, B and C the calls run A.Preview, A.Complete, B.Preview, B.Complete,
        /// C.Preview; the completion of C waits for CompletePreviewPerform.
        /// </summary>
        public sealed override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
            PlotPointAction lastAction = null;

            foreach (var action in subActions)
            {
                if (lastAction != null)
                {
                    lastAction.CompletePreviewPerform(plotPoint);
                }
                action.PreviewPerform(plotPoint);
                lastAction = action;
            }

            // With no sub-actions this stays null, and the later completion then does nothing.
            _endAction = lastAction;
        }

        public sealed override void CompletePreviewPerform(IPlotPointDelegate plotPoint)
        {
            if (_endAction != null)
            {
                _endAction.CompletePreviewPerform(plotPoint);
            }
        }
    }

    [PlotPointListedAction(null)]
    public class SceneSetup : PlotPointGroupAction
    {
        [SerializeField]
        private SetTemplate _setTemplate;

        [SerializeField]
        private List<SetUpSlot> _slotSetup = new List<SetUpSlot>();

        public SceneSetup() {}

        public override IEnumerable<PlotPointAction> subActions
        {
            get
            {
                // The template step always comes first, followed by the slot setups in list order.
                return Enumerable.Repeat<PlotPointAction>(_setTemplate, 1).Concat(_slotSetup.Cast<PlotPointAction>());
            }
        }

        protected override void InitializeSubActions(PlotPointSequenceData owningData)
        {
            // Replaces any serialized template step with a new instance created for this sequence.
            _setTemplate = PlotPointAction.Create(typeof(SetTemplate), owningData) as SetTemplate;
            
            // Overlay hiding is skipped when no ScreenManager instance exists.
            if (ScreenManager.instance != null)
            {
                ScreenManager.instance.HideOverlay();
                ScreenManager.instance.keepOverlayActive = false;
            }
        }

        /// <summary>
        /// Overrides the base hook with an empty body.
        /// </summary>
        protected override void OnDestroy() {}
    }
}
