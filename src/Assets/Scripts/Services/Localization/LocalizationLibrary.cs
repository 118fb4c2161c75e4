/*
 * Stores one language's key-to-text table as a Unity asset and answers lookups by key, with a
 * fallback when a key is absent or its text is empty.
 */
using UnityEngine;

namespace SoltaVex.Services.Localization
{
    public class LocalizationLibrary : ScriptableObject
    {
        [System.Serializable]
        public class LocalizationLookup : SoltaVex.Core.SerializableDictionary<string,string>
        {
        }
        
        [SerializeField, HideInInspector]
        	LocalizationLookup _lookUp;

        public string this[string guid]
        {
            get
            {
                if (_lookUp != null && _lookUp.ContainsKey(guid) && !string.IsNullOrEmpty(_lookUp[guid]))
                {
                    return _lookUp[guid];
                }
                // Missing or empty entries give either an empty string or the missing-text marker,
                // as the library's language allows. This reads language, so a library with no
                // language throws here.
                return language.allowEmptyStrings ? string.Empty : LocalizableString.DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING;
            }
        }


        [SerializeField, HideInInspector]
        	LocalizationLanguage _language;
        public LocalizationLanguage language { get { return _language;} }
    }
}
