using UnityEngine;
using System.Collections;
using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// A serialized reference to an asset kept in an asset bundle, loaded through the AssetManager only when
	/// it is needed. path names the asset as the AssetManager finds it (its project path, file name or name);
	/// an empty path references nothing. Reading asset loads it at once when it is not loaded yet.
	/// </summary>
	[Serializable]
	public class AssetReference<T> where T : UnityEngine.Object
	{
		[SerializeField] private string _path = string.Empty;

		private T _asset;

		public string path { get { return _path; } }

		public bool IsAssetLoaded { get { return _asset != null; } }

		public T asset
		{
			get
			{
				if (_asset == null && !string.IsNullOrEmpty(_path))
				{
					_asset = AssetManager.Instance.GetAsset<T>(_path);
				}
				return _asset;
			}
		}

		/// <summary>
		/// Loads the asset once the bundles are loaded, then calls onLoaded with this reference
		/// (whose asset is still null when the asset could not be found).
		/// </summary>
		public IEnumerator LoadAsyncCoroutine(Action<AssetReference<T>> onLoaded = null)
		{
			if (_asset == null && !string.IsNullOrEmpty(_path))
			{
				yield return AssetManager.Instance.GetAssetAsync<T>(_path, (loaded) => _asset = loaded, null);
			}

			if (onLoaded != null)
				onLoaded(this);
		}

		/// <summary>
		/// Starts loading the asset and calls onLoaded with it when done.
		/// </summary>
		public void LoadAsync(Action<T> onLoaded)
		{
			AssetManager.Instance.StartCoroutine(LoadAsyncCoroutine((reference) =>
			{
				if (onLoaded != null)
					onLoaded(reference._asset);
			}));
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
