/*
 * Offers purchasing a business that is neither purchased nor built, when the user's cash covers
 * the buying cost in its base data; performing it purchases through the shared business routine.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class PurchaseBusinessAction : BaseInputAction
    {
        Business _business;
        
        public PurchaseBusinessAction(Business biz) : base(Category.BusinessPurchase, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = available;

            costCash = _business.businessDataBase.buyingCost;

            // The comparison is inclusive, so cash exactly equal to the cost is enough.
            available = !_business.purchased && !_business.isBuilt && UserData.current.cash >= costCash;
            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.Purchase(_business);
        }
    }
}
