namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
    /// <summary>
    /// The screen buttons of the bottom HUD that an overlay action can point at.
    /// </summary>
    public enum BottomHudButtons
    {
        BusinessUpgradeScreenButton,
        CharacterUpgradeScreenButton,
        StoreScreenButton
    }
}
