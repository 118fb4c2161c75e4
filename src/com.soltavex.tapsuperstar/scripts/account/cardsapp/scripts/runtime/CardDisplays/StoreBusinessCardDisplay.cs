/*
 * A business card for the store. After the base Setup it records the business as an IUpgradeable.
 * A press hands that business to a listener that takes IUpgradeable, not to a business-specific
 * callback.
 */
using System;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreBusinessCardDisplay : BusinessCardDisplay, ICardPressedHandler<IUpgradeable>, ICardDisplay, IStoreCardDisplay
{
    #region Variables

    private IUpgradeable _upgradeable;
    public IUpgradeable upgradeable { get { return _upgradeable; } }
    private Action<IUpgradeable> _onUpgradeableCardPressed;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        base.Setup(cardDisplayData);
        _upgradeable = _business;
    }

    #endregion

    #region ICardPressedCallback<IUpgradeable>

    public void SetCardPressedListener(Action<IUpgradeable> onCardPressed)
    {
        _onUpgradeableCardPressed = onCardPressed;
    }

    #endregion

    #region ICardPressedHandler

    /// <summary>
    /// The base press handler is not called, so a press does nothing at all when no listener is
    /// set.
    /// </summary>
    public override void HandleCardPressed()
    {
        if (_onUpgradeableCardPressed != null)
        {
            _onUpgradeableCardPressed(_business);
        }
    }

    #endregion
}
