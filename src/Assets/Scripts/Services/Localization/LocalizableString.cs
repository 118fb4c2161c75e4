/*
 * Wraps a serialized key that turns into text through the shared LocalizationManager, so the
 * object can be used anywhere a string is expected, including formatting.
 */
using UnityEngine;



namespace SoltaVex.Services.Localization
{
	[System.Serializable]
	public class LocalizableString
	{
        public static string DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING = "MISSING LOCALIZATION";

		[SerializeField]
        	string _guid;
        public string guid
        {
            	get { return _guid; }
        }

	    public void Reset ()
	    {
	        _guid = string.Empty;
	    }

	    public static implicit operator string ( LocalizableString localizable )
	    {
	        // A null reference yields the missing-text marker instead of throwing, but a non-null
	        // one still throws if Init has not run or no library is set.
	        return localizable == null ? DEFAULT_VALUE_IF_LOCALIZATION_IS_MISSING : localizable.GetLocalized();
	    }   
        public override string ToString()
	    {
	        return this;
	    }

	    public string GetLocalized ()
	    {
            return LocalizationManager.Instance.GetLocalized(guid);
	    }


        public string FormatLocalized(params object[] args)
        {
            string input = this;
            // Literal backslash-n pairs in the text become real line breaks before formatting, so
            // a stored "A\nB" prints as two lines.
            input = input.Replace(@"\n", "\n");
            return string.Format(input, args);
        }
    }
}
