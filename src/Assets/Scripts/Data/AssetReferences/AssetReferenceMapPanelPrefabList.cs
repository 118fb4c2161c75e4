/*
 * Serializable, non-generic field type: AssetReference to MapPanelPrefabList assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceMapPanelPrefabList : AssetReference<MapPanelPrefabList> {}
