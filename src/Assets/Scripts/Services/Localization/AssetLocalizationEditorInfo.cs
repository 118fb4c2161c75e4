/*
 * An empty ScriptableObject type that holds no data or behaviour.
 */
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    public class AssetLocalizationEditorInfo : ScriptableObject
    {
    }
}
