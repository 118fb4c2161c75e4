/*
 * Serializable, non-generic field type: ResourcesReference to AudioClip assets.
 */
using System;
using SoltaVex.Core;
using UnityEngine;

[Serializable]
public class ResourcesReferenceAudioClip : ResourcesReference<AudioClip> {}
