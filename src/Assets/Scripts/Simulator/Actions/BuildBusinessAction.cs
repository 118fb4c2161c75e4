/*
 * Offers building a business that has been purchased but not yet built, checked against the buying
 * cost in its base data; performing it builds through the shared business routine.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class BuildBusinessAction : BaseInputAction
    {
        Business _business;
        
        public BuildBusinessAction(Business biz) : base(Category.Build, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = available;

            costCash = _business.businessDataBase.buyingCost;

            available = _business.purchased && !_business.isBuilt && UserData.current.cash >= costCash;
            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.Build(_business);
        }
    }
}
