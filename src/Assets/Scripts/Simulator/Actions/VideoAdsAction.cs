/*
 * Offers watching a video ad while no ad bonus is active; the constructor refreshes once so
 * availability is already set before the first outside refresh.
 */
using UnityEngine;

namespace SoltaVex.Simulator
{
    public class VideoAdsAction : BaseInputAction
    {
        public VideoAdsAction() : base(Category.VideoAds, ConditionType.ExternalConstraint, ConditionBehavior.Fixed)
        {
            Refresh();
        }
        
        public override bool Refresh()
        {
            bool old = available;

            available = !Singleton<DataManager>.instance.adBonusData.IsBonusActive();
            return old != available;
        }
        
        public override void Perform()
        {
            SimulatedAds.Watch();
        }
    }
}
