/*
 * Serializable, non-generic field type: AssetReference to AudioClip assets.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[Serializable]
public class AssetReferenceAudioClip : AssetReference<AudioClip> {}
