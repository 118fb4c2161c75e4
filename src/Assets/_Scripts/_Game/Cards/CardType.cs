/// <summary>
/// Identifies an upgrade card. Each character and business has its own card (CardData._cardType);
/// card collections store the name of the member and parse it back.
/// </summary>
public enum CardType
{
    None,
    Ricky,
    Julian,
    Bubbles,
    Cory,
    Trevor,
    CarWash,
    ScrapYard,
    OilRefinery
}
