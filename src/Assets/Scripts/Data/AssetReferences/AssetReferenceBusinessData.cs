/*
 * Serializable, non-generic field type: AssetReference to BusinessData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceBusinessData : AssetReference<BusinessData> {}
