/// <summary>
/// Named values of <see cref="SpecialCharacter"/>.
/// </summary>
public static class SpecialCharacterType
{
    public const SpecialCharacter None = SpecialCharacter.None;
}
