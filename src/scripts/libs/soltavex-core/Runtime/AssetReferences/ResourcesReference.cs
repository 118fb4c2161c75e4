using UnityEngine;
using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// A serialized reference to an asset in a Resources folder, loaded on first use.
	/// path is the asset's path under Resources, without extension.
	/// </summary>
	[Serializable]
	public class ResourcesReference<T> where T : UnityEngine.Object
	{
		[SerializeField] private string _path = string.Empty;

		private T _asset;

		public T asset
		{
			get
			{
				if (_asset == null && !string.IsNullOrEmpty(_path))
				{
					_asset = Resources.Load<T>(_path);
				}
				return _asset;
			}
		}

		/// <summary>
		/// Lets go of the asset; reading asset loads it again.
		/// </summary>
		public void Unload()
		{
			_asset = null;
		}
	}
}
