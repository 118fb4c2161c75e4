/// <summary>
/// The gesture the floating finger of a plot point overlay plays.
/// </summary>
public enum FloatingFingerState
{
    NormalTap,
    FastTap,
    Swipe
}
