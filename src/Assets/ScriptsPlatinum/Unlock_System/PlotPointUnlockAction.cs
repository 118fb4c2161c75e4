/*
 * Unlock action that only holds a plot point sequence and its reward as read-only data for other
 * code to read. Its Perform and Undo have empty bodies, so running or undoing it changes no state.
 */
using UnityEngine;
using SoltaVex.RalleTo.Features.PlotPoints;

// Pairs up a PlotPointSequenceData with its corresponding reward ScriptableObject.
public class PlotPointUnlockAction : UnlockAction
{
    [SerializeField]
    private PlotPointSequenceData _plotPointData;
    [SerializeField]
    private PlotPointReward _reward;

    public PlotPointSequenceData plotPointData { get { return _plotPointData; } }
    public PlotPointReward reward { get { return _reward; } }

    public override void Perform()
    {
    }

    public override void Undo()
    {
    }
}
