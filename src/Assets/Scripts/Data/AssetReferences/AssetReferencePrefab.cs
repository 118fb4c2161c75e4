/*
 * Serializable, non-generic field type: AssetReference to GameObject prefabs.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[Serializable]
public class AssetReferencePrefab : AssetReference<GameObject> {}
