/*
 * Serializable, non-generic field type: AssetReference to Sprite assets.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[Serializable]
public class AssetReferenceSprite : AssetReference<Sprite> {}
