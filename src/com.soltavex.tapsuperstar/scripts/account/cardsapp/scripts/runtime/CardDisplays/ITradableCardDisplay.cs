/// <summary>
/// A card display used in trades: it also shows how many of the item change hands.
/// </summary>
public interface ITradableCardDisplay : ICardDisplay
{
    void SetQuantity(double quantity);
}
