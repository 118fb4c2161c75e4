/*
 * Analytics event "trunkOpened" that records the source, the item and a compact reward list. The
 * list is built from the cash reward and each crate item as "name,quantity|" segments, then
 * formatted to REWARDS_SIZE.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class TrunkOpenedEvent : ELRIRAMentorEvent
{
    public const int SOURCE_SIZE = 64;
    public const int SUBSOURCE_SIZE = 64;
    public const int ITEM_TYPE_SIZE = 64;
    public const int ITEM_NAME_SIZE = 64;
    public const int REWARDS_SIZE = 256;

    private string _source;
    private string _subSource;
    private string _itemType;
    private string _itemName;
    private double _cashReward;
    private string _rewards;

    public TrunkOpenedEvent(string source, string subSource, string itemType, string itemName, double cashReward, List<CrateItemDataBase> rewards)
    : base("trunkOpened")
    {
        // These strings go to FormatString unchanged, with no null substitution.
        _source = FormatString(source, SOURCE_SIZE);
        _subSource = FormatString(subSource, SUBSOURCE_SIZE);
        _itemType = FormatString(itemType, ITEM_TYPE_SIZE);
        _itemName = FormatString(itemName, ITEM_NAME_SIZE);
        // _cashReward must be set before GenerateRewardString runs, because that method reads the
        // field.
        _cashReward = cashReward;
        _rewards = FormatString(GenerateRewardString(rewards), REWARDS_SIZE);
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["source"] = _source;
        data["subsource"] = _subSource;
        data["item_name"] = _itemName;
        data["item_type"] = _itemType;
        data["reward"] = _rewards;
    }

    private string GenerateRewardString(List<CrateItemDataBase> rewards)
    {
        StringBuilder rewardString = new StringBuilder();

        // Cash comes first, and only when it is positive.
        if(_cashReward > 0.0d)
        {
            rewardString.AppendFormat("cash,{0}|", FormattingUtilities.GetFormattedNumber(_cashReward, true, true, 3, true));
        }

        // Each item adds one segment. For example, a card reward with quantity 3 gives "<reward
        // name> card,3|", and every segment keeps its trailing bar.
        for (int i = 0; i < rewards.Count; i++)
        {
            rewardString.AppendFormat("{0},{1:F0}|", GetRewardName(rewards[i]), rewards[i].GetRewardItemQuantity());
        }

        return rewardString.ToString();
    }

    /// <summary>
    /// Maps the crate content type to a label. Cards and characters get a suffix on the reward
    /// name, and any type not listed gives "unknown".
    /// </summary>
    private string GetRewardName(CrateItemDataBase item)
    {
        switch (item.GetCrateContentType())
        {
            case (CrateContentType.Card):
                {
                    return item.GetRewardName() + " card";
                }
            case (CrateContentType.Cash):
                {
                    return "cash";
                }
            case (CrateContentType.Character):
                {
                    return item.GetRewardName() + " character";
                }
            case (CrateContentType.HashCoins):
                {
                    return "hash coins";
                }
            case (CrateContentType.Liquors):
                {
                    return "liquors";
                }
        }

        return "unknown";
    }
}
