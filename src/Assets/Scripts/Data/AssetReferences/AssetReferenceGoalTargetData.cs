/*
 * Serializable, non-generic field type: AssetReference to GoalTargetData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceGoalTargetData : AssetReference<GoalTargetData> {}
