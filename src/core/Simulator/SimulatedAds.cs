/*
 * Shows a rewarded video ad, then records the watch as a report entry.
 */
namespace SoltaVex.Simulator
{
    public static class SimulatedAds
    {
        public static void Watch()
        {
            AdMediation.instance.ShowRewardedVideoAd();

            ReportBuilder.instance.AddEntry("WATCHED an ad");
        }
    }
}
