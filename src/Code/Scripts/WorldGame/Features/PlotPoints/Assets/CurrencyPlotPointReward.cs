/*
 * Adds or removes a serialized amount of one currency in the user's data when this plot point
 * reward is performed or undone. Perform adds and Undo removes the same amount, only for Cash and
 * HashCoins, passing a reason text and the asset name with each call.
 */
using UnityEngine;

/// <summary>
/// Designers create these reward assets from this menu path, named rewardCurrency by default.
/// </summary>
[CreateAssetMenu(fileName = "rewardCurrency", menuName = "World Game/Plot/Rewards/Currency")]
public class CurrencyPlotPointReward : PlotPointReward
{
    [SerializeField]
    private double _amount;

    [SerializeField]
    private UserData.Currency _currencyType;
    #region Properties
    /// <summary>
    /// How much to reward the user with.
    /// </summary>
    public double amount
    {
        // Read-only in code, so only the serialized field sets the amount.
        get { return _amount; }
    }
    
    /// <summary>
    /// The type of currency to award to the user.
    /// </summary>
    public UserData.Currency currencyType
    {
        get { return _currencyType; }
        set { _currencyType = value; }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Award the user.
    /// </summary>
    public override void Perform()
    {
        // Any currency other than Cash or HashCoins reaches default and does nothing.
        switch (currencyType)
        {
            case UserData.Currency.Cash:
                BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.Cash, amount, true, "Plot Point Reward", name);
                break;
            case UserData.Currency.HashCoins:
                BaseGameController.instance.user.userData.AddCurrency(UserData.Currency.HashCoins, amount, true, "Plot Point Reward", name);
                break;
            default:
                break;
        }
    }

    public override void Undo()
    {
        // Changing currencyType between Perform and Undo removes a different currency than was
        // added.
        switch (currencyType)
        {
            case UserData.Currency.Cash:
                BaseGameController.instance.user.userData.RemoveCurrency(UserData.Currency.Cash, amount, true, "Plot Point reward Undo", name);
                break;
            case UserData.Currency.HashCoins:
                BaseGameController.instance.user.userData.RemoveCurrency(UserData.Currency.HashCoins, amount, true, "Plot Point reward Undo", name);
                break;
            default:
                break;
        }
    }

    public override string ToString()
    {
        // For example, an amount of 50 in Cash gives "50 Cash".
        return string.Format("{0} {1}", amount, currencyType);
    }

    #endregion
}
