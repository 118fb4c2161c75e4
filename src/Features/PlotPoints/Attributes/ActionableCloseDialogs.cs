namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
    /// <summary>
    /// The dialogs whose closing an overlay action can wait for.
    /// </summary>
    public enum ActionableCloseDialogs
    {
        AUTO_COLLECT
    }
}
