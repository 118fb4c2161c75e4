/*
 * Carries out business actions for the simulator by calling the business's own methods and logging
 * each step to the report builder. A customer purchase subscribes to the breakpoint event only for
 * the length of that call, so crossing a breakpoint triggers a simulated breakpoint crate
 * collection.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public static class SimulatedBusiness
    {
        /// <summary>
        /// The handler sets this during a customer purchase, and it is cleared right after being
        /// checked so that one purchase's breakpoint never carries into the next.
        /// </summary>
        static bool _breakpointed = false;
        
        public static void Automate(Business business)
        {
            business.PurchaseAutoCollect();
            ReportBuilder.instance.AddEntry("AUTOMATED business " + business.GetDisplayName());
        }
        
        public static void BuyCustomers(Business business)
        {
            int customers = 0;
            // The multi-buy service fills in the customer count along with the cost, which is the
            // same call the availability check uses.
            double cost = MultiBuyService.instance.GetCost(business, ref customers);
            business.onBreakpointReached += Breakpointed;
            business.AddCustomers(customers, cost);

            ReportBuilder.instance.AddEntry( customers + " CUSTOMERS bought for " + business.GetDisplayName());
            if (_breakpointed) SimulatedBreakpoint.CollectCrate(business);
            _breakpointed = false;
            business.onBreakpointReached -= Breakpointed;
        }

        static void Breakpointed(BusinessData.Breakpoint b)
        {
            _breakpointed = true;
        }
        
        public static void Purchase(Business business)
        {
            business.Purchase();
            ReportBuilder.instance.AddEntry("PURCHASED business " + business.GetDisplayName());
        }
        
        public static void Build(Business business)
        {
            business.Build(true);
            ReportBuilder.instance.AddEntry("BUILT business " + business.GetDisplayName());
        }
        
        public static void CollectProduction(Business business)
        {
            if (business.IsCashWaiting()) {
                business.CollectProduction(true);
                ReportBuilder.instance.AddEntry("COLLECTED " + business.GetCurrentPayout() + " cash manually from " + business.GetDisplayName());
                business.StartProduction();
            }
        }
        
        public static void Upgrade(Business business)
        {
            // The entry is logged before upgrading, so current level plus one names the level
            // being reached.
            ReportBuilder.instance.AddEntry("UPGRADE business " + business.GetDisplayName() + " to " + (business.cardUpgradeLevel + 1));
            business.Upgrade();
        }
    }
}
