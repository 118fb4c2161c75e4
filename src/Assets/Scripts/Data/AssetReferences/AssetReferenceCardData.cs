/*
 * Serializable, non-generic field type: AssetReference to CardData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceCardData : AssetReference<CardData> {}
