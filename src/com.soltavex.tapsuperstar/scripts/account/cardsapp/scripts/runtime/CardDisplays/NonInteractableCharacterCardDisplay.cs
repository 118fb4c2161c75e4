/*
 * A character card that ignores presses and never shows the new or affordable badges.
 */
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NonInteractableCharacterCardDisplay : CharacterCardDisplay
{
    #region Functions

    public override void SetAffordableNotificationState(bool state) { }
    public override void SetNewNotificationState(bool state) { }

    #endregion

    #region ICardPressedHandler

    public override void HandleCardPressed() { }

    #endregion
}
