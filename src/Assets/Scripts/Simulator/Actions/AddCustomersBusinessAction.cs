/*
 * Offers buying customers for a purchased, built business, priced by the multi-buy service's
 * current cost, and hands the purchase to the shared business routine when performed.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class AddCustomersBusinessAction : BaseInputAction
    {
        Business _business;
        
        public AddCustomersBusinessAction(Business biz) : base(Category.BusinessAddCustomers, ConditionType.CashCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = available;
            int amountQueued = 0;
            // The service also fills in the queued customer count, but only the cost is kept here.
            costCash = MultiBuyService.instance.GetCost(_business, ref amountQueued);

            available = _business.purchased && _business.isBuilt && UserData.current.cash >= costCash;

            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.BuyCustomers(_business);
        }
    }
}
