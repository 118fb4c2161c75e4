/*
 * A Unity asset holding a serialized list of strings. It is passed to LocalizationManager.Init and
 * exposed there as metaData, and FILENAME gives its asset file name.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SoltaVex.Services.Localization
{
	[System.Serializable]
	public class LocalizationMetaData : ScriptableObject
	{
		#region Constants

		public const string FILENAME = "LocalizationMetaData.asset";

		#endregion

		#region Instance Data

		[SerializeField] List<string> _libraries;
        public List<string> libraries { get { return _libraries; } }

		#endregion
	}
}
