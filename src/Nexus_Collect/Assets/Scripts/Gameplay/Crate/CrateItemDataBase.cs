/*
 * Abstract ScriptableObject base for crate rewards. Subclasses supply the rarity, content type,
 * reward granting, name and icon. This class holds two economy equations that bound the reward
 * quantity. SetRewardQuantityEquations swaps in new equations, disabling the old ones in
 * EconomyService before enabling the new ones. GetRewardItemQuantity evaluates both equations to
 * pick a random amount between them.
 */
using UnityEngine;

public abstract class CrateItemDataBase : ScriptableObject
{
	[SerializeField][EconomyDisplay("rewardQuantityMin", "Inverse of unlockChance (Min)")]
    protected EconomyEquation _rewardQuantityMin;
	[EconomyDisplay("rewardQuantityMax", "Inverse of unlockChance (Max)")][SerializeField]
    protected EconomyEquation _rewardQuantityMax;

    public abstract ItemRarity GetRarity();
    public abstract void RewardPlayer(double quantity, string source, string subsource, string itemType = "", string itemName = "", int itemAmount = 0);
    public abstract CrateContentType GetCrateContentType();
    public abstract bool IsRarityEqualOrBetter(ItemRarity rarity);
    public abstract CrateItemDataBase GenerateReward();
    public abstract string GetRewardName();
    public abstract Sprite GetRewardIcon();

    public void SetRewardQuantityEquations(EconomyEquation rewardQuantityMin, EconomyEquation rewardQuantityMax)
    {
        // The current equations are disabled before being replaced, so EconomyService stops
        // handling equations this item no longer references.
        if(_rewardQuantityMin != null)
        {
            EconomyService.main.DisableEquation(_rewardQuantityMin);
        }
        
        if(_rewardQuantityMax != null)
        {
            EconomyService.main.DisableEquation(_rewardQuantityMax);
        }
        
        _rewardQuantityMin = rewardQuantityMin;
        _rewardQuantityMax = rewardQuantityMax;
        EconomyService.main.EnableEquation(_rewardQuantityMin);
        EconomyService.main.EnableEquation(_rewardQuantityMax);
    }

    public virtual double GetRewardItemQuantity()
    {
        // A missing equation counts as 0, so with no max equation the quantity ranges between the
        // min value and 0.
        var min = 0d;
        if (null != _rewardQuantityMin)
        {
            min = _rewardQuantityMin .Evaluate();
        }
        
        var max = 0d;
        if (null != _rewardQuantityMax)
        {
            max = _rewardQuantityMax.Evaluate();
        }

        // Equations can evaluate out of order, so the bounds are swapped: min 10 and max 4 become
        // min 4 and max 10.
        if (max < min)
        {
            double temp = min;
            min = max;
            max = temp;
        }

        // Random.value lies in [0,1], so the result is an unrounded value from min to max; with 4,
        // 10 and Random.value 0.5 it returns 7.
        return Random.value * (max - min) + min;
    }

    /// <summary>
    /// Unlike GetRewardItemQuantity, these getters return raw evaluations and never reorder the
    /// bounds.
    /// </summary>
    public double GetMinRewardQuantity()
    {
        if(null == _rewardQuantityMin)
        {
            return 0d;
        }

        return _rewardQuantityMin.Evaluate();
    }

    public double GetMaxRewardQuantity()
    {
        if (null == _rewardQuantityMax)
        {
            return 0d;
        }

        return _rewardQuantityMax.Evaluate();
    }
}
