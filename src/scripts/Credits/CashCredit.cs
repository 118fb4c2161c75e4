using SoltaVex;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class CashCredit : Credit
{
  /// <summary>
  /// Gets the amount of cash to be given with this credit.
  /// </summary>
  /// <value>The amount of cash this credit will give to the user.</value>
  public double amount
  {
    get; private set;
  }

  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain only one double representing the amount of cash.</param>
  protected override void Initialize(JsonData jsonData)
  {
    amount = (double)jsonData;
  }

  /// <summary>
  /// Gives the cash specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the cash to.</param>
  public override void Give(UserData userData)
  {
    userData.AddCurrency(UserData.Currency.Cash, amount, true, "Credit", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
  }

  /// <summary>
  /// Gets the display sprite of the cash reward given by this credit.
  /// </summary>
  /// <returns>The cash icon to be used in the credit dialog.</returns>
  public override Sprite GetCreditIcon()
  {
    return DataManager.instance.coreConfigurationData.cashIcon.asset;
  }

  /// <summary>
  /// Gets the display text of the cash reward given by this credit.
  /// </summary>
  /// <returns>The string representation of the credit with an abbreviated format with two fractional digits.</returns>
  public override string GetCreditText()
  {
    return FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true);
  }

  /// <summary>
  /// Gets whether this cash credit will apply to the user data.
  /// </summary>
  /// <value>Is true if the amount of cash is greater than zero otherwise is false.</value>
  public override bool isValid
  {
    get { return amount > 0; }
  }
}
