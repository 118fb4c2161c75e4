/*
 * Offers buying one seasonal store trunk, available whenever the crate entry reports that the
 * current user can afford it; performing it passes the crate data to the simulated store, which
 * looks up the matching entry to charge.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class StorePurchaseTrunkAction : BaseInputAction
    {
        SeasonData.SeasonalStoreCrateData _seasonalCrate;
        
        public StorePurchaseTrunkAction(SeasonData.SeasonalStoreCrateData crate) : base(Category.StoreAction, ConditionType.HashCoinCost, ConditionBehavior.Dynamic)
        {
            _seasonalCrate = crate;
        }
        
        public override bool Refresh()
        {
            bool old = available;
            available = _seasonalCrate.CanAfford(UserData.current);
            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedStore.PurchaseTrunk(_seasonalCrate.crateData);
        }
    }
}
