/// <summary>
/// Rarity of a card, character, business or crate reward, from lowest to highest.
/// Ordered so that comparisons such as "equal or better" work on the values.
/// </summary>
public enum ItemRarity
{
    None,
    Common,
    Rare,
    Epic,
    Legendary
}
