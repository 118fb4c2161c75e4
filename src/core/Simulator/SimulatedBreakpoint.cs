/*
 * Simulates opening a business's breakpoint crate from current season data, with a reason naming
 * the business and its level.
 */
namespace SoltaVex.Simulator
{
    public static class SimulatedBreakpoint
    {
        public static void CollectCrate(Business business)
        {
            SimulatedCrate.SimulateCrateOpened(SeasonService.instance.currentSeasonData.GetActiveBusinessData(business.businessData).breakpointCrateData, string.Format("business {0} reached breakpoint level {1}", business.dataName, business.level));
        }
    }
}
