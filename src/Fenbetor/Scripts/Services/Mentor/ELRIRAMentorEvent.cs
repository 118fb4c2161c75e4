/*
 * Base for this game's mentor analytics events, adding currency and card entries to the inherited
 * in and out lists. Each entry is a Hashtable with the same ten keys, so every row has one shape.
 * SplitDoubleIntoComponents gives subclasses a mantissa and exponent for large amounts.
 */
using SoltaVex.Services.Mentor;

using System.Collections;

using UnityEngine;

public class ELRIRAMentorEvent : MentorEvent
{
    public ELRIRAMentorEvent(string eventName) : base(eventName)
    {
    }

    /// <summary>
    /// Appends one income row to _currencyIn. The currency name is lowercased, and most text fields
    /// have null replaced by an empty string and are formatted to size 64.
    /// </summary>
    public void AddCurrencyIn(UserData.Currency currency, double amount, string source, string subsource, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName)
    {
        Hashtable addCurrencyData = new Hashtable();
        addCurrencyData.Add("currencyName", currency.ToString().ToLower());
        // The cast drops the fraction, so 2.9 is recorded as 2.
        addCurrencyData.Add("amount", (int)amount);
        addCurrencyData.Add("source", FormatString(source == null ? string.Empty : source, 64));
        addCurrencyData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
        addCurrencyData.Add("itemType", FormatString(itemType == null ? string.Empty : itemType, 64));
        // itemSubType and itemDisplayName only get null replaced. They are not passed through
        // FormatString.
        addCurrencyData.Add("itemSubType", itemSubType == null ? string.Empty : itemSubType);
        addCurrencyData.Add("itemName", FormatString(itemName == null ? string.Empty : itemName, 64));
        addCurrencyData.Add("itemAmount", numPurchases);
        addCurrencyData.Add("itemCount", itemCountPerPurchase);
        addCurrencyData.Add("itemDisplayName", itemDisplayName == null ? string.Empty : itemDisplayName);
        _currencyIn.Add(addCurrencyData);
    }

    /// <summary>
    /// Mirrors AddCurrencyIn, but appends the row to _currencyOut.
    /// </summary>
    public void AddCurrencyOut(UserData.Currency currency, double amount, string source, string subsource, string itemType, string itemSubType, string itemName, int numPurchases, int itemCountPerPurchase, string itemDisplayName)
    {
        Hashtable subData = new Hashtable();
        subData.Add("currencyName", currency.ToString().ToLower());
        subData.Add("amount", (int)amount);
        subData.Add("source", FormatString(source == null ? string.Empty : source, 64));
        subData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
        subData.Add("itemType", FormatString(itemType == null ? string.Empty : itemType, 64));
        subData.Add("itemSubType", itemSubType == null ? string.Empty : itemSubType);
        subData.Add("itemName", FormatString(itemName == null ? string.Empty : itemName, 64));
        subData.Add("itemAmount", numPurchases);
        subData.Add("itemCount", itemCountPerPurchase);
        subData.Add("itemDisplayName", itemDisplayName == null ? string.Empty : itemDisplayName);
        _currencyOut.Add(subData);
    }

    /// <summary>
    /// Takes the card data from the upgradeable and defers to the CardData overload.
    /// </summary>
    public void AddCardsIn(int amount, string source, string subsource, IUpgradeable cardAssociation, string itemName = "", int itemAmount = 0)
    {
        AddCardsIn(amount, source, subsource, cardAssociation.GetCardData(), itemName, itemAmount);
    }

    public void AddCardsIn(int amount, string source, string subsource, CardData cardData, string itemName, int itemAmount)
    {
        Hashtable subData = new Hashtable();
        // Card rows use the fixed name "cards". The card's name goes into itemType, and
        // itemSubType, itemCount and itemDisplayName get fixed blank or zero values.
        subData.Add("currencyName", "cards");
        subData.Add("amount", amount);
        subData.Add("source", FormatString(source == null ? string.Empty : source, 64));
        subData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
        subData.Add("itemType", FormatString(cardData.name, 64));
        subData.Add("itemSubType", string.Empty);
        // itemName is stored as given, not formatted.
        subData.Add("itemName", itemName);
        subData.Add("itemAmount", itemAmount);
        subData.Add("itemCount", 0);
        subData.Add("itemDisplayName", string.Empty);
        _currencyIn.Add(subData);
    }

    /// <summary>
    /// The outgoing card row has the same layout as AddCardsIn and is appended to _currencyOut.
    /// </summary>
    public void AddCardsOut(int amount, string source, string subsource, IUpgradeable cardAssociation, string itemName, int itemAmount)
    {
        Hashtable subData = new Hashtable();
        subData.Add("currencyName", "cards");
        subData.Add("amount", amount);
        subData.Add("source", FormatString(source == null ? string.Empty : source, 64));
        subData.Add("subsource", FormatString(subsource == null ? string.Empty : subsource, 64));
        subData.Add("itemType", FormatString(cardAssociation.GetCardData().name, 64));
        subData.Add("itemSubType", string.Empty);
        subData.Add("itemName", itemName);
        subData.Add("itemAmount", itemAmount);
        subData.Add("itemCount", 0);
        subData.Add("itemDisplayName", string.Empty);
        _currencyOut.Add(subData);
    }

    /// <summary>
    /// Divides by 1000 until the amount is at most 999, adding 3 to the exponent each time. For
    /// example, 1000 gives 1 with exponent 3, while 999.5 and any negative amount come back
    /// unchanged with exponent 0.
    /// </summary>
    public static float SplitDoubleIntoComponents(double amount, ref int exponent)
    {
        exponent = 0;
        while (amount > 999d)
        {
            amount /= 1000d;
            exponent += 3;
        }

        return (float)amount;
    }
}
