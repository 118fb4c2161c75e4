/*
 * Serializable, non-generic field type: AssetReference to FinaleBossData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceFinaleBossData : AssetReference<FinaleBossData> {}
