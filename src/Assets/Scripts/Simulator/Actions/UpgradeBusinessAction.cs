/*
 * Offers upgrading a purchased, built business when the user holds enough cash, liquor and owned
 * cards for its next upgrade costs; performing it upgrades through the shared business routine.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class UpgradeBusinessAction : BaseInputAction
    {
        Business _business;
        
        public UpgradeBusinessAction(Business biz) : base(Category.Upgrade, ConditionType.CashCost | ConditionType.LiquorCost | ConditionType.CardCost, ConditionBehavior.Dynamic)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = available;

            // Availability is cleared first, so an unbuilt business or one with no further upgrade
            // costs reads as unavailable, while the cost fields keep their last values.
            available = false;
            if(_business.isBuilt && _business.purchased && _business.GetUpgradeCosts() != null)
            {
                UpgradeCosts cost = _business.GetUpgradeCosts();

                costCards = cost.cards;
                costCash = cost.cash;
                costLiquor = cost.liquor;

                available = UserData.current.cash >= costCash
                         && UserData.current.liquors >= costLiquor
                         && _business.GetNumberOfOwnedCards() >= costCards;
            }

            return available != old;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.Upgrade(_business);
        }
    }
}
