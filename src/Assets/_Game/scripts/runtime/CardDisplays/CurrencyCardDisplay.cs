/*
 * Base view for a currency card. It holds the serialized title text, the currency icon and the
 * card backing image. Setup and the refresh and notification hooks are empty virtual methods, so a
 * subclass overrides Setup to fill these fields from its own display data.
 */
using System;
using SoltaVex;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CurrencyCardDisplay : MonoBehaviour, ICardDisplay
{
    #region Classes

    /// <summary>
    /// Pairs a currency with a color so the two can be set together in the Inspector; the
    /// properties only read the serialized values.
    /// </summary>
    [Serializable]
    protected class CurrencyColor
    {
        [SerializeField]
        UserData.Currency _currency = UserData.Currency.None;
        public UserData.Currency currency { get { return _currency; } }
        [SerializeField]
        Color _color = Color.black;
        public Color color { get { return _color; } }
    }

    #endregion

    #region Fields

    /// <summary>
    /// These are protected because derived cards, such as the tradable currency card, assign them
    /// in their own Setup.
    /// </summary>
    [SerializeField] protected TextMeshProUGUI _titleText;
    [SerializeField] protected Image _currencyIconImage;
    [SerializeField] protected Image _cardBackingImage;

    #endregion

    #region ICardDisplay

    public virtual void Setup(ICardDisplayData cardDisplayData)
    {
        
    }

    public virtual void Cleanup()
    {
    }

    public virtual CardData GetCardData()
    {
        throw new System.NotImplementedException();
    }

    public virtual ItemRarity GetCardRarity()
    {
        throw new System.NotImplementedException();
    }

    public virtual void OnScreenEnter()
    {
    }

    public virtual void Refresh()
    {
    }

    public virtual void SetAffordableNotificationState(bool state)
    {
    }

    public virtual void SetNewNotificationState(bool state)
    {
    }

    #endregion
}
