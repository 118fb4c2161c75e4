/*
 * Hands the chosen template GameObject to the plot point delegate on preview; at run time the base
 * Perform reaches this through its preview steps.
 */
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    public class SetTemplate : PlotPointAction
    {
        [SerializeField]
        [PlotPointTemplateSelection]
        private GameObject _template;

        public SetTemplate() {}
        public override void PreviewPerform(IPlotPointDelegate plotPoint)
        {
            plotPoint.SetTemplate(_template);
        }
    }
}
