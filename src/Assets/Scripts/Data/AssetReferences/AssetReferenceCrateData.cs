/*
 * Serializable, non-generic field type: AssetReference to CrateData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceCrateData : AssetReference<CrateData> {}
