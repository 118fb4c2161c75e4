/// <summary>
/// The main characters that have their own part in boss fights and the finale; None for every other character.
/// </summary>
public enum SpecialCharacter
{
    None,
    Ricky,
    Julian,
    Bubbles
}
