/*
 * Serializable, non-generic field type: AssetReference to BossData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceBossData : AssetReference<BossData> {}
