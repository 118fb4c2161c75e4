/*
 * Serializable, non-generic field type: AssetReference to PlotPointSequenceData assets.
 */
using System;
using SoltaVex.RalleTo.Features.PlotPoints;
using SoltaVex.Core;

[Serializable]
public class AssetReferencePlotPointSequenceData : AssetReference<PlotPointSequenceData> {}
