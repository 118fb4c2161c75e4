/// <summary>
/// Data that a card display can show (business, character, card, crate or trade data).
/// Each display casts it to the data type it knows.
/// </summary>
public interface ICardDisplayData
{
}
