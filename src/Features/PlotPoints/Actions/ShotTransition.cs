namespace SoltaVex.RalleTo.Features.PlotPoints.Actions
{
    /// <summary>
    /// How the camera of a plot point template moves to another shot.
    /// </summary>
    public enum ShotTransition
    {
        Instant,
        Pan
    }
}
