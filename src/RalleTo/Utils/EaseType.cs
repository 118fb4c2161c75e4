namespace SoltaVex.RalleTo.Utils
{
    /// <summary>
    /// The easing of a scripted move (see Auto.MoveTo): how the progress of the move follows its time.
    /// </summary>
    public enum EaseType
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut
    }
}
