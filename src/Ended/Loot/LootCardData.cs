/// <summary>
/// Pairs a card's data with a loot amount stored as a double.
/// </summary>
public class LootCardData
{
  public CardData cardData;
  public double amount;

  public LootCardData(CardData cardData, double amount)
  {
    this.cardData = cardData;
    this.amount = amount;
  }
}
