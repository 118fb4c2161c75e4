/*
 * Analytics event "cashIn" that records a cash amount split into a mantissa and a power-of-ten
 * exponent, plus the source and item details. Null strings become empty before formatting.
 */
using System.Collections;
using UnityEngine;

public class ELRIRACashInEvent : ELRIRAMentorEvent
{
    private string _amountBase;
    private int _amountExp;
    private string _source;
    private string _subSource;

    private string _itemType;
    private string _itemName;
    private int _itemAmount;

    public ELRIRACashInEvent(double amount, string source, string subsource, string itemType, string itemName, int itemAmount) : base("cashIn")
    {
        int amountExp = 0;
        // For example, 1,234,567 splits into 1.234567 with exponent 6, and F3 turns that into
        // "1.235".
        float amountBase = ELRIRAMentorEvent.SplitDoubleIntoComponents(amount, ref amountExp);
        _amountBase = string.Format("{0:F3}", amountBase);
        _amountExp = amountExp;

        _source = FormatString(source == null ? string.Empty : source, 64);
        _subSource = FormatString(subsource == null ? string.Empty : subsource, 64);

        _itemType = FormatString(itemType == null ? string.Empty : itemType, 64);
        _itemName = FormatString(itemName == null ? string.Empty : itemName, 64);
        _itemAmount = itemAmount;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["amount_base"] = _amountBase;
        data["amount_exp"] = _amountExp;
        data["source"] = _source;
        data["subsource"] = _subSource;

        data["item_type"] = _itemType;
        data["item_name"] = _itemName;
        data["item_amount"] = _itemAmount;
    }
}
