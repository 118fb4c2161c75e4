/*
 * Holds the settings for a HUD button: which screen it opens and the season and completed-goal
 * count it needs before unlocking.
 */
using System;
using UnityEngine;

[Serializable]
public class HudButtonSettings
{
    [SerializeField]
    private int _unlockSeason;

    [SerializeField]
    private int _completedGoalsRequired;
    [SerializeField]
    private ScreenID _screenId = ScreenID.BusinessUpgrade;

    public ScreenID screenId { get { return _screenId; } }
    public int unlockSeason { get { return _unlockSeason; } }
    public int completedGoalsRequired { get { return _completedGoalsRequired; } }
}
