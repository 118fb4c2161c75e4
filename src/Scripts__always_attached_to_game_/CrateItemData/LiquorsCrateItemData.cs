/*
 * Describes a crate entry that pays out the Liquor currency at a rarity set on the asset. It is
 * its own reward: GenerateReward hands back this same instance, and RewardPlayer adds the quantity
 * straight to the current user's Liquor balance.
 */
using SoltaVex;
using SoltaVex.Services.Debugging;

[UnityEngine.CreateAssetMenu]
public class LiquorsCrateItemData : CrateItemDataBase
{
  [UnityEngine.SerializeField] protected ItemRarity _rarity;

  public override ItemRarity GetRarity()
  {
    return _rarity;
  }

  public override bool IsRarityEqualOrBetter(ItemRarity rarity)
  {
    // Compares the underlying enum values, so any ItemRarity with an equal or higher value passes.
    return _rarity >= rarity;
  }

  public override CrateContentType GetCrateContentType()
  {
    return CrateContentType.Liquors;
  }

  public override CrateItemDataBase GenerateReward()
  {
    return this;
  }

  public override void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0)
  {
    UserData.current.AddCurrency(UserData.Currency.Liquor, quantity, true, source, subsource, itemType, string.Empty, itemName, string.Empty, 0, itemAmount);
  }

  public override string GetRewardName()
  {
    return "Liquors!";
  }

  public override UnityEngine.Sprite GetRewardIcon()
  {
    return DataManager.instance.coreConfigurationData.crateLiquorsIcon.asset;
  }
}
