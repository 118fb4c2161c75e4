/// <summary>
/// A crate item that rewards upgrade cards.
/// </summary>
public interface ICardCrateItem
{
    /// <summary>
    /// The card type whose cards this item rewards.
    /// </summary>
    CardType GetCardType();
}
