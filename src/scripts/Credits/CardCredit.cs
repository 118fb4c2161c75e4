using System;

using SoltaVex;
using SoltaVex.Services.Translations;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class CardCredit : Credit
{
  /// <summary>
  /// Gets the upgradeable item associated with the card given in this credit.
  /// </summary>
  /// <value>The character/business that the cards are for.</value>
  public IUpgradeable upgradeable
  {
    get; private set;
  }

  /// <summary>
  /// Gets the amount of cards to be given with this credit.
  /// </summary>
  /// <value>The amount of cards this credit will give to the user.</value>
  public int amount
  {
    get; private set;
  }

  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain two strings, one to specify the card, and one to specify the amount.</param>
  protected override void Initialize(JsonData jsonData)
  {
    if (!string.IsNullOrEmpty((string)jsonData["card"]))
    {
      CardType cardType = (CardType)Enum.Parse(typeof(CardType), (string)jsonData["card"]);

      upgradeable = UserData.current.GetCharacterForCardType(cardType);
      if (upgradeable == null)
      {
        upgradeable = UserData.current.GetBusinessForCardType(cardType);
      }

      amount = (int)jsonData["amount"];
    }
  }

  /// <summary>
  /// Gives the cards specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the cards to.</param>
  public override void Give(UserData userData)
  {
    userData.cards.AddCards(upgradeable.GetCardData().cardType, amount, true, "Credit", string.Empty, string.Empty, string.Empty, 0);
  }

  /// <summary>
  /// Gets the display sprite of the card reward given by this credit.
  /// </summary>
  /// <returns>The sprite to display in the credit dialog representing the reward.</returns>
  public override Sprite GetCreditIcon()
  {
    return upgradeable.GetCardSprite();
  }

  /// <summary>
  /// Gets the display text of the card reward given by this credit.
  /// </summary>
  /// <returns>The string format of the credit in the form of "{1}x {0}".</returns>
  public override string GetCreditText()
  {
    return UILocalizationSettings.main.creditDialogCardAmount.FormatLocalized(upgradeable.GetDisplayName(), amount);
  }

  /// <summary>
  /// Gets whether this card credit will apply to the user data.
  /// </summary>
  /// <value>Is true if the card exists for the user data and the amount is greater than zero otherwise is false.</value>
  public override bool isValid
  {
    get { return upgradeable != null && amount > 0; }
  }
}
