/*
 * Declares a plot point action type with no members of its own, so it keeps the base action
 * behaviour unchanged.
 */
using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints.Attributes;
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Actions.Overlay
{
    public class SetBusinessVisualState : PlotPointAction
    {
    }
}
