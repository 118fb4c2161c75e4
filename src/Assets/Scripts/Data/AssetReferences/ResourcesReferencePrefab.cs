/*
 * Serializable, non-generic field type: ResourcesReference to GameObject prefabs.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[Serializable]
public class ResourcesReferencePrefab : ResourcesReference<GameObject> {}
