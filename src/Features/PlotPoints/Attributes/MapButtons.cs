namespace SoltaVex.RalleTo.Features.PlotPoints.Attributes
{
    /// <summary>
    /// The buttons of a business panel on the map that an overlay action can point at.
    /// </summary>
    public enum MapButtons
    {
        AddCustomerButton,
        BuyBusinessButton,
        AutomateBusinessButton,
        CollectBubble
    }
}
