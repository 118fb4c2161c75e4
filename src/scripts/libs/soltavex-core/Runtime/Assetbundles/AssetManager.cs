using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// Loads the asset bundles of its asset sources when it starts and finds assets in the loaded bundles.
	/// An asset is named by its path in the project ("Assets/AssetBundles/Data/Characters/X.asset"), by its
	/// file name ("X.asset") or by its name alone ("X"). An asset is loaded once; later requests get the same object.
	/// When no source is set, the sources are the bundles under StreamingAssets/AssetBundles/Android/Local/
	/// (LocalAssetSource named "Local", whose manifest bundle is that folder's "Local" file).
	/// </summary>
	public class AssetManager : MonoBehaviour
	{
		const string DEFAULT_SOURCE_NAME = "Local";

		static AssetManager _instance;

		[SerializeField] List<AssetSourceBase> _assetSources = new List<AssetSourceBase>();

		Dictionary<string, AssetBundle> _loadedBundles = new Dictionary<string, AssetBundle>();
		Dictionary<string, UnityEngine.Object> _loadedAssets = new Dictionary<string, UnityEngine.Object>();
		bool _areSourcesLoaded;

		public static AssetManager Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = FindObjectOfType<AssetManager>();
					if (_instance == null)
					{
						_instance = new GameObject("AssetManager").AddComponent<AssetManager>();
					}
				}
				return _instance;
			}
		}

		void Awake()
		{
			if (_instance == null)
			{
				_instance = this;
			}
			DontDestroyOnLoad(gameObject);
		}

		void Start()
		{
			StartCoroutine(LoadSources());
		}

		IEnumerator LoadSources()
		{
			if (_assetSources.Count == 0)
			{
				LocalAssetSource localSource = ScriptableObject.CreateInstance<LocalAssetSource>();
				localSource.name = DEFAULT_SOURCE_NAME;
				_assetSources.Add(localSource);
			}

			foreach (AssetSourceBase source in _assetSources)
			{
				if (source == null)
				{
					continue;
				}

				source.Initialize();
				yield return source.LoadManifest(null, (error) => SoltaVex.Services.Debugging.Debug.LogWarning("[AssetManager] " + error.Message));

				if (!source.isReady)
				{
					continue;
				}

				foreach (string bundleName in source.GetLocallyAvaiableBundles())
				{
					if (!IsBundleLoaded(bundleName))
					{
						yield return LoadBundle(source, bundleName);
					}
				}
			}

			_areSourcesLoaded = true;
		}

		IEnumerator LoadBundle(AssetSourceBase source, string bundleName)
		{
			yield return source.LoadBundle(bundleName,
				(bundles) =>
				{
					// the dependencies come first, the bundle asked for last
					for (int i = 0; i < bundles.Count; i++)
					{
						AssetBundle bundle = bundles[i];
						string name = (i == bundles.Count - 1) ? bundleName : bundle == null ? null : bundle.name;
						if (bundle != null && !string.IsNullOrEmpty(name))
						{
							_loadedBundles[name] = bundle;
						}
					}
				},
				(error) => SoltaVex.Services.Debugging.Debug.LogWarning("[AssetManager] " + error.Message));
		}

		public bool IsBundleLoaded(string bundleName)
		{
			return _loadedBundles.ContainsKey(bundleName);
		}

		/// <summary>
		/// Finds the asset in the loaded bundles (only in bundleName's when given); null when it is not there.
		/// </summary>
		public T GetAsset<T>(string path, string bundleName = null) where T : UnityEngine.Object
		{
			if (string.IsNullOrEmpty(path))
			{
				return null;
			}

			foreach (KeyValuePair<string, AssetBundle> pair in _loadedBundles)
			{
				if (bundleName != null && pair.Key != bundleName)
				{
					continue;
				}

				foreach (string assetName in FindAssetNames(pair.Value, path))
				{
					string key = pair.Key + "/" + assetName + ":" + typeof(T).FullName;
					UnityEngine.Object asset;
					if (!_loadedAssets.TryGetValue(key, out asset) || asset == null)
					{
						asset = pair.Value.LoadAsset(assetName, typeof(T));
						if (asset != null)
						{
							_loadedAssets[key] = asset;
						}
					}

					T result = asset as T;
					if (result != null)
					{
						return result;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Waits until the sources' bundles are loaded, then hands the asset to onLoaded, or a message to onError
		/// when no loaded bundle holds it.
		/// </summary>
		public IEnumerator GetAssetAsync<T>(string path, Action<T> onLoaded, Action<string> onError) where T : UnityEngine.Object
		{
			while (!_areSourcesLoaded)
			{
				yield return null;
			}

			T asset = GetAsset<T>(path);
			if (asset != null)
			{
				if (onLoaded != null)
					onLoaded(asset);
			}
			else if (onError != null)
			{
				onError("[AssetManager] No loaded bundle holds a " + typeof(T).Name + " at " + path);
			}
		}

		/// <summary>
		/// The version of the online source of that name, or an empty string when there is no such source
		/// or it has no manifest (the game then runs on its local assets).
		/// </summary>
		public string GetOnlineAssetVersion(string sourceName)
		{
			foreach (AssetSourceBase source in _assetSources)
			{
				OnlineAssetSource onlineSource = source as OnlineAssetSource;
				if (onlineSource != null && onlineSource.name == sourceName && onlineSource.isReady)
				{
					return onlineSource.version;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Materials of images instantiated from a bundle keep a copy of their shader; this points them back
		/// at the shader of that name that the player has.
		/// </summary>
		public void LinkImageShaders(GameObject gameObject)
		{
			foreach (Image image in gameObject.GetComponentsInChildren<Image>())
			{
				Material material = image.material;
				if (material != null && material.shader != null)
				{
					material.shader = Shader.Find(material.shader.name);
				}
			}
		}

		// names of the bundle's assets that match the path: the same path first, then the same file name, then the same name
		static List<string> FindAssetNames(AssetBundle bundle, string path)
		{
			string wanted = path.Replace('\\', '/').ToLowerInvariant();
			string wantedFile = Path.GetFileName(wanted);
			string wantedName = Path.GetFileNameWithoutExtension(wanted);

			List<string> samePath = new List<string>();
			List<string> sameFile = new List<string>();
			List<string> sameName = new List<string>();

			foreach (string assetName in bundle.GetAllAssetNames())
			{
				string candidate = assetName.Replace('\\', '/').ToLowerInvariant();
				if (candidate == wanted)
				{
					samePath.Add(assetName);
				}
				else if (Path.GetFileName(candidate) == wantedFile)
				{
					sameFile.Add(assetName);
				}
				else if (Path.GetFileNameWithoutExtension(candidate) == wantedName)
				{
					sameName.Add(assetName);
				}
			}

			samePath.AddRange(sameFile);
			samePath.AddRange(sameName);
			return samePath;
		}
	}
}
