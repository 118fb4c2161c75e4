/*
 * Serializable asset that records which Unity SystemLanguage a localization set targets and
 * whether empty strings are allowed. Both values are read-only properties, set through serialized
 * data.
 */
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    [System.Serializable]
    public class LocalizationLanguage : ScriptableObject
    {
		[SerializeField]
		[Tooltip("The Unity SystemLanguage for this language.")]
        	SystemLanguage _systemLanguage;
        public SystemLanguage systemLanguage
        {
            get { return _systemLanguage; }
        }

        [SerializeField]
        [Tooltip("If left unchecked, \"\" will be replaced with \"MISSING LOCALIZATION\"")]
        	bool _allowEmptyStrings;
        public bool allowEmptyStrings
        {
            get { return _allowEmptyStrings; }
        }
    }
        
}
