/*
 * Pairs a plot point with its gating business, level breakpoint, unlock action and required
 * character, and checks that data against the current user's progress.
 */
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints;

public class PlotPointInfo : ScriptableObject
{
    [SerializeField] public BusinessData businessData;
    [SerializeField] public int breakpointLevel;
    [SerializeField] public PlotPointUnlockAction plotPointUnlockAction;
    [SerializeField] public CharacterData requiredCharacter;

    /// <summary>
    /// Returns false at the first unmet condition: business missing, not purchased, below the
    /// breakpoint, then character locked. For example, breakpoint 10 with business level 9 gives
    /// false.
    /// </summary>
    public static bool IsReadyForViewing(PlotPointInfo ppInfo)
    {
        Business business = BaseGameController.instance.user.userData.GetBusinessFromBusinessData(ppInfo.businessData);
        if (business == null)
            return false;

        if (business.purchased == false)
            return false;

        if (business.level < ppInfo.breakpointLevel)
            return false;

        if (BaseGameController.instance.user.userData.IsCharacterUnlocked(ppInfo.requiredCharacter) == false)
            return false;

        return true;
    }
}
