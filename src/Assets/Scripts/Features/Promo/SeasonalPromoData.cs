/*
 * Timed promo asset, creatable from the Promos asset menu, that adds a season index and three
 * triggers: a goal activation, a business build, and a plot point sequence.
 */
using System;
using UnityEngine;

using SoltaVex.Core;
using SoltaVex.RalleTo.Features.PlotPoints;

[CreateAssetMenu(menuName = "Promos/Seasonal Promo Data")]
public class SeasonalPromoData : TimedPromoData
{
    [SerializeField, Tooltip("Zero-based season index")] private int _availableSeason = default;
    [SerializeField, Tooltip("Goal whose activation triggers promo")] private GoalTargetData _goalActivationTrigger = default;
    [SerializeField, Tooltip("Business build that triggers promo")] private BusinessData _businessBuildTrigger = default;
    /// <summary>
    /// Only the plot point trigger is a weak reference; the goal and business triggers are plain
    /// asset links.
    /// </summary>
    [Header("Trigger PlotPoint"), WeakReference]
    [SerializeField] protected AssetReferencePlotPointSequenceData _triggerPromoPlotPointAssetReference = default;

    public int availableSeason => _availableSeason;
    public GoalTargetData goalActivationTrigger => _goalActivationTrigger;
    public BusinessData businessBuildTrigger => _businessBuildTrigger;
    /// <summary>
    /// Reads the sequence straight from the weak reference's asset.
    /// </summary>
    public PlotPointSequenceData triggerPromoPlotPoint => _triggerPromoPlotPointAssetReference.asset;
}
