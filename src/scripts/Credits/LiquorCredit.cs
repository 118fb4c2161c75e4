using SoltaVex;
using SoltaVex.ThirdParty.LitJson;

using UnityEngine;

public class LiquorCredit : Credit
{
  /// <summary>
  /// Gets the amount of liquor to be given with this credit.
  /// </summary>
  /// <value>The amount of liquor this credit will give to the user.</value>
  public double amount
  {
    get; private set;
  }

  /// <summary>
  /// Initializes the credit with specified data.
  /// </summary>
  /// <param name="jsonData">The json data expected to contain only one double representing the amount of liquor.</param>
  protected override void Initialize(JsonData jsonData)
  {
    amount = (double)jsonData;
  }

  /// <summary>
  /// Gives the liquor specified to the user data provided.
  /// </summary>
  /// <param name="userData">The user data to apply the liquor to.</param>
  public override void Give(UserData userData)
  {
    userData.AddCurrency(UserData.Currency.Liquor, amount, true, "Credit", string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, 0, 0);
  }

  /// <summary>
  /// Gets the display sprite of the liquor reward given by this credit.
  /// </summary>
  /// <returns>The liquor icon to be used in the credit dialog.</returns>
  public override Sprite GetCreditIcon()
  {
    return DataManager.instance.coreConfigurationData.liqorsIcon.asset;
  }

  /// <summary>
  /// Gets the display text of the liquor reward given by this credit.
  /// </summary>
  /// <returns>The string representation of the credit with an abbreviated format with two fractional digits.</returns>
  public override string GetCreditText()
  {
    return FormattingUtilities.GetFormattedNumber(amount, true, true, 2, true);
  }

  /// <summary>
  /// Gets whether this liquor credit will apply to the user data.
  /// </summary>
  /// <value>Is true if the amount of liquor is greater than zero otherwise is false.</value>
  public override bool isValid
  {
    get { return amount > 0; }
  }
}
