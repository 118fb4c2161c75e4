/*
 * Offers buying auto-collect for a business that lacks it, but only when the current season's
 * active data for that business allows the purchase; performing it goes through the shared
 * business routine.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class AutomateBusinessAction : BaseInputAction
    {
        Business _business;
        
        public AutomateBusinessAction(Business biz) : base(Category.BusinessAutoCollect, ConditionType.CashCost | ConditionType.CharacterRequirement, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = available;

            available = !_business.hasAutoCollect;
            // The season lookup runs only while auto-collect is still missing, and a missing
            // active-data entry leaves the action unavailable.
            if(available)
            {
                var activeBusinessData = SeasonService.instance.currentSeasonData.GetActiveBusinessData(_business.businessData);
                available = activeBusinessData != null && activeBusinessData.canPurchaseAutoCollect;
            }

            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.Automate(_business);
        }
    }
}
