using SoltaVex;
using SoltaVex.Services.Translations;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class CharacterCredit : Credit
{
  /// <summary>
  /// Gets the character that will be given to the player with this credit.
  /// </summary>
  /// <value>The character data of the character the user will recieve with this credit.</value>
  public CharacterData characterData
  {
    get; private set;
  }

  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain only one string equal to the ID of the character.</param>
  protected override void Initialize(JsonData jsonData)
  {
    characterData = DataManager.instance.GetCharacterData((string)jsonData);
  }

  /// <summary>
  /// Gives the character specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the character to.</param>
  public override void Give(UserData userData)
  {
    if (!userData.IsCharacterUnlocked(characterData))
    {
      userData.AddCharacter(new Character(characterData), false);
    }
  }

  /// <summary>
  /// Gets the display sprite of the character reward given by this credit.
  /// </summary>
  /// <returns>The character head sprite to be used in the credit dialog.</returns>
  public override Sprite GetCreditIcon()
  {
    return characterData.headSprite;
  }

  /// <summary>
  /// Gets the display text of the character reward given by this credit.
  /// </summary>
  /// <returns>The string format of the credit in the form of "1x {0}".</returns>
  public override string GetCreditText()
  {
    return UILocalizationSettings.main.creditDialogCharacter.FormatLocalized(characterData.displayName);
  }

  /// <summary>
  /// Gets whether this character credit will apply to the user data.
  /// </summary>
  /// <value>Is true if the character granted is not null and the user does not already have this character; otherwise is false.</value>
  public override bool isValid
  {
    get { return characterData != null && !UserData.current.IsCharacterUnlocked(characterData); }
  }
}
