/*
 * Marker property attribute with no data, applied to shot name fields such as the one in
 * TransitionShot.
 */
using UnityEngine;

namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
    public class ContextShotAttribute : PropertyAttribute
    {
    }
}
