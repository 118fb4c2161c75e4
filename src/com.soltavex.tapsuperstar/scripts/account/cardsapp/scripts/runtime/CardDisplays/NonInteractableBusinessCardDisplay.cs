/*
 * A business card whose presses do nothing.
 */
using SoltaVex;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class NonInteractableBusinessCardDisplay : BusinessCardDisplay
{
    #region ICardPressedHandler

    public override void HandleCardPressed() { }

    #endregion
}
