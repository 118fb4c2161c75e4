/*
 * Serializable, non-generic field type: AssetReference to Economy assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceEconomy : AssetReference<Economy> {}
