/*
 * Serializable, non-generic field type: AssetReference to CharacterData assets.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class AssetReferenceCharacterData : AssetReference<CharacterData> {}
