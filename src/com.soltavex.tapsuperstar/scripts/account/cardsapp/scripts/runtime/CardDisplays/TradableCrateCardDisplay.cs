/*
 * A crate card for trades that also shows a quantity, set separately through SetQuantity after
 * Setup.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Fluidity.App.StateManagement;

public class TradableCrateCardDisplay : CrateCardDisplay, ICardDisplay, ITradableCardDisplay
{
    #region Fields

    [SerializeField] private TextMeshProUGUI _quantityText;

    #endregion

    #region ITradableCardDisplay

    /// <summary>
    /// F0 rounds to a whole number, so 2.6 is shown as "x3".
    /// </summary>
    public void SetQuantity(double quantity)
    {
        _quantityText.text = string.Format("x{0:F0}", quantity);
    }

    #endregion
}
