/*
 * Offers opening the store's timer trunks for free once the user's free-crate countdown has
 * reached zero; performing it opens every timer-type crate in the current season's store and then
 * restarts the countdown.
 */
using UnityEngine;
using System.Linq;

namespace SoltaVex.Simulator
{
    public class CollectFreeTrunkAction : BaseInputAction
    {
        public CollectFreeTrunkAction() : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            
        }
        
        public override bool Refresh()
        {
            bool old = available;
            var storeCrates = SeasonService.instance.currentSeasonData.storeTrunkCrates;
            if(storeCrates != null)
            {
                // Without any timer crate in the store, availability keeps its previous value;
                // with no store crate list at all, no change is reported.
                if((storeCrates.Find(x => x.crateData.crateType == CrateType.Timer)) != null)
                {
                    available = UserData.current.timeUntilFreeCrate.TotalSeconds <= 0.0;
                }
            }
            else return false;
            
            return old != available;
        }
        
        public override void Perform()
        {
            var storeCrates = SeasonService.instance.currentSeasonData.storeTrunkCrates.Where(x => x.crateData.crateType == CrateType.Timer);
            foreach(var crate in storeCrates)
            {
                SimulatedCrate.SimulateCrateOpened(crate.crateData, "free trunk: " + crate.crateData.displayName + " timer");
            }
            // The countdown is reset only after every timer crate has been opened, so a store
            // holding two timer crates yields two openings per perform.
            UserData.current.ResetFreeTrunkCrateTimer();
        }
    }
}
