/*
 * Offers collecting waiting production from one business and is available exactly when that
 * business reports cash waiting; the business property exposes which business the action targets.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class CollectBusinessAction : BaseInputAction
    {
        Business _business;
        public Business business { get { return _business; } }
        
        public CollectBusinessAction(Business biz) : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            _business = biz;
        }
        
        public override bool Refresh()
        {
            bool old = this.available;
            available = _business.IsCashWaiting();

            return old != this.available;
        }
        
        public override void Perform()
        {
            SimulatedBusiness.CollectProduction(_business);
        }
    }
}
