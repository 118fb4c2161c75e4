/*
 * Serializable, non-generic field type: AssetReference to ActiveBusinessData.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceActiveBusinessData : AssetReference<ActiveBusinessData> {}
