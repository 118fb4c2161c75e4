/*
 * Offers claiming a goal whenever the goal service reports one as claimable; no currency is
 * checked, and performing it runs the simulated goal collection.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class ClaimGoalAction : BaseInputAction
    {
        public ClaimGoalAction() : base(Category.Collection, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            
        }
        
        public override bool Refresh()
        {
            bool old = available;
            available = GoalService.instance.hasClaimableGoal;
            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedGoal.Collect();
        }
    }
}
