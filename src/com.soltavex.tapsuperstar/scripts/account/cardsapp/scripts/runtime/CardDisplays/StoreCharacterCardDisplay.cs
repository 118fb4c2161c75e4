/*
 * A character card for the store. It keeps the Character from the base Setup as an IUpgradeable
 * and reports presses through a listener typed on IUpgradeable. Both notification badges are
 * switched off.
 */
using System;
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class StoreCharacterCardDisplay : CharacterCardDisplay, ICardPressedHandler<IUpgradeable>, ICardDisplay, IStoreCardDisplay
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
        _upgradeable = _character;
    }
    /// <summary>
    /// These empty overrides make the base Setup's call to hide the affordable badge, and later
    /// badge updates, have no effect.
    /// </summary>
    public override void SetAffordableNotificationState(bool state) { }
    public override void SetNewNotificationState(bool state) { }

    #endregion

    #region ICardPressedHandler

    public void SetCardPressedListener(Action<IUpgradeable> onCardPressed)
    {
        _onUpgradeableCardPressed = onCardPressed;
    }

    /// <summary>
    /// The base method is replaced and not called, so store presses play no sound.
    /// </summary>
    public override void HandleCardPressed()
    {
        if (_onUpgradeableCardPressed != null)
        {
            _onUpgradeableCardPressed(_character);
        }
    }

    #endregion
}
