using System;
using SoltaVex.Core;

[Serializable]
public class ResourcesReferenceCharacter : ResourcesReference<CharacterData> {}
