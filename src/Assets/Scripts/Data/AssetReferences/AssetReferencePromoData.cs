/*
 * Serializable, non-generic field type: AssetReference to PromoData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferencePromoData : AssetReference<PromoData> {}
