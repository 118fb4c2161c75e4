/*
 * Base type for plot point steps, stored as ScriptableObjects that remember the sequence data they
 * belong to. Create instantiates the given type and runs Initialize. By default Perform just runs
 * the preview and completion steps in one go, so a subclass that only overrides PreviewPerform
 * acts the same at run time. The extension flattens nested group actions into a plain list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    public abstract class PlotPointAction : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField]
        [HideInInspector]
        private PlotPointSequenceData _owningData;

        protected PlotPointAction() {}

        /// <summary>
        /// The type must derive from PlotPointAction, because the result of the cast is used
        /// without a check.
        /// </summary>
        public static PlotPointAction Create(Type type, PlotPointSequenceData owningData)
        {
            PlotPointAction action = ScriptableObject.CreateInstance(type) as PlotPointAction;
            action.Initialize(owningData);
            return action;
        }

        public PlotPointSequenceData owningData { get { return _owningData; } }

        protected virtual void Initialize(PlotPointSequenceData owningData)
        {
            _owningData = owningData;
        }

        protected virtual void OnDestroy() {}

        /// <summary>
        /// Preview and completion run synchronously during the first MoveNext, which then returns
        /// false, so no frame passes.
        /// </summary>
        public virtual System.Collections.IEnumerator Perform(IPlotPointDelegate plotPoint)
        {
            PreviewPerform(plotPoint);
            CompletePreviewPerform(plotPoint);

            yield break;
        }

        public virtual void PreviewPerform(IPlotPointDelegate plotPoint)
        {
        }

        public virtual void CompletePreviewPerform(IPlotPointDelegate plotPoint)
        {
        }

        /// <summary>
        /// Empty hooks required by ISerializationCallbackReceiver.
        /// </summary>
        public void OnBeforeSerialize() {}
        public void OnAfterDeserialize() {}
    }

    public static class PlotPointActionExtensions
    {
        /// <summary>
        /// Depth first: each group's sub-actions are expanded recursively in place, including
        /// groups inside groups, so only non-group actions come out, in their original order.
        /// </summary>
        public static IEnumerable<PlotPointAction> GetFlatActionList(this IEnumerable<PlotPointAction> self)
        {
            foreach (var action in self)
            {
                var grp = action as PlotPointGroupAction;
                if (grp != null)
                {
                    foreach (var grpAction in GetFlatActionList(grp.subActions))
                    {
                        yield return grpAction;
                    }
                }
                else
                {
                    yield return action;
                }
            }
        }
    }
}
