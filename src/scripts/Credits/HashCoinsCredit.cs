using SoltaVex;
using SoltaVex.Services.Mentor;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class HashCoinsCredit : Credit
{
  /// <summary>
  /// Gets the amount of hash coins to be given with this credit.
  /// </summary>
  /// <value>The amount of hash coins this credit will give to the user.</value>
  public double amount
  {
    get; private set;
  }

  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain only one double representing the amount of hash coins.</param>
  protected override void Initialize(JsonData jsonData)
  {
    amount = (double)jsonData;
  }

  /// <summary>
  /// Gives the hash coins specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the hash coins to.</param>
  public override void Give(UserData userData)
  {
    if (source == "trialPay")
    {
      Mentor.Instance.SendEvent(new ELRIRAActionEvent("Offer", "Trialpay"));
      userData.AddCurrency(UserData.Currency.HashCoins, amount, true, "Offer", "Trialpay", string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
    }
    else
    {
      userData.AddCurrency(UserData.Currency.HashCoins, amount, true, "Credit", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
    }
  }

  /// <summary>
  /// Gets the display sprite of the hash coins reward given by this credit.
  /// </summary>
  /// <returns>The hash coins icon to be used in the credit dialog.</returns>
  public override Sprite GetCreditIcon()
  {
    return DataManager.instance.coreConfigurationData.hashCoinsIcon.asset;
  }

  /// <summary>
  /// Gets the display text of the hash coins reward given by this credit.
  /// </summary>
  /// <returns>The string representation of the credit with an abbreviated format with two fractional digits.</returns>
  public override string GetCreditText()
  {
    return FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true);
  }

  /// <summary>
  /// Gets whether this hash credit will apply to the user data.
  /// </summary>
  /// <value>Is true if the amount of hash is greater than zero otherwise is false.</value>
  public override bool isValid
  {
    get { return amount > 0; }
  }
}
