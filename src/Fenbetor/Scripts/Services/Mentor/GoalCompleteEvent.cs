/*
 * Analytics event "questEnd" that records the goal's name and the chain name, step and total
 * steps. A null chain name becomes empty, but the goal's name is formatted directly.
 */
using System.Collections;
using UnityEngine;

public class GoalCompleteEvent : ELRIRAMentorEvent
{
    protected string _goalName;
    protected string _chainName;
    protected int _chainStepNumber;
    protected int _chainTotalSteps;

    public GoalCompleteEvent(GoalTargetData goalTargetData, string chainName, int chainStepNumber, int chainTotalSteps) : base("questEnd")
    {
        _goalName = FormatString(goalTargetData.name, 64);
        _chainName = chainName == null ? string.Empty : FormatString(chainName, 64);
        _chainStepNumber = chainStepNumber;
        _chainTotalSteps = chainTotalSteps;
    }

    public override void AddEventData(Hashtable data)
    {
        base.AddEventData(data);

        data["name"] = _goalName;
        data["chainName"] = _chainName;
        data["chainStepNumber"] = _chainStepNumber;
        data["chainTotalSteps"] = _chainTotalSteps;
    }
}
