/*
 * Serializable, non-generic field type: AssetReference to TradeData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceTradeData : AssetReference<TradeData> {}
