/*
 * Builds on the non-interactable character card, and hides the card-count area after the base
 * Setup has filled it in.
 */
using SoltaVex;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class NewCharacterCardDisplay : NonInteractableCharacterCardDisplay
{
    #region Fields

    [SerializeField] private GameObject _cardCountContainer;

    #endregion

    #region ICardDisplay

    public override void Setup(ICardDisplayData cardDisplayData)
    {
        base.Setup(cardDisplayData);
        _cardCountContainer.SetActive(false);
    }

    #endregion
}
