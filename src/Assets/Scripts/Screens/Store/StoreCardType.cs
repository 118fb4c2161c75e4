/// <summary>
/// The rows of cards in the store.
/// </summary>
public enum StoreCardType
{
    Trunks,
    Liquor,
    HashCoins,
    TimeSkip
}
