/*
 * Serializable, non-generic field type: AssetReference to CharacterData, not ResourcesReference.
 */
using System;
using SoltaVex.Core;

[Serializable]
public class ResourcesReferenceCharacter : AssetReference<CharacterData> {}
