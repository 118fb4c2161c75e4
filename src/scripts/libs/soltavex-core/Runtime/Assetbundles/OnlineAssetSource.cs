/*
 * Loads asset bundles from a remote folder built from prodAssetsEndpoint, version and this
 * source's name, with a fixed Android segment. Initialize must run first, since it sets the bundle
 * path and the manifest cache file that every other method reads. LoadManifest fetches the
 * manifest online, saves its raw bytes to a file under persistentDataPath and records the version
 * in PlayerPrefs. Without a connection, or when the online load fails and no forced update
 * applies, it reads that saved file instead. DownloadBundle, LoadBundle and
 * GetLocallyAvaiableBundles all rely on the loaded manifest for dependency lists and hashes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Net;

namespace SoltaVex.Core
{
	public class OnlineAssetSource : AssetSourceBase
	{
		/// <summary>
		/// Prefixed with name when used, so name "Ui" stores its last version under the key
		/// "UiLastVersionDownloaded".
		/// </summary>
		public const string LAST_VERSION_PREFS = "LastVersionDownloaded";
        /// <summary>
        /// Stays empty until Initialize builds it.
        /// </summary>
        string _cachedManifestPath = string.Empty;

		public string devAssetsEndpoint = "INVALID";
		public string stageAssetsEndpoint = "INVALID";
		public string prodAssetsEndpoint = "INVALID";
		public string version = "1.0.0";

		/// <summary>
		/// If this variable is true, every time the version prefs differs from this value, the asset source 
		/// will redownload a new manifest and new bundles. Therefore, the application may have network 
		/// access to function
		/// </summary>
		public bool versionChangeForcesUpdate = true;

		public OnlineAssetSource() { }

		public override void Initialize()
		{
			this._cachedManifestPath = Application.persistentDataPath + "/" + name + "Manifest.dat";
			// With endpoint E, version "1.0.0" and name "Ui", bundles are fetched from E +
			// "AssetBundles/Android/1.0.0/Ui/".
			var endPoint = "AssetBundles/" + "Android/" + version + "/" + name + "/"; //this should always be endpoint specific.. prod,stage,etc
			_pathToBundles = prodAssetsEndpoint + endPoint;
		}

		// user must wrap this function in a try/catch
		public override IEnumerator DownloadBundle(string bundleName, Action<List<string>> onBundlesDownloaded, Action<Exception> onError)
		{
            var path = _pathToBundles + bundleName;
            var bundlesDownloaded = new List<string>();

			// When offline nothing is fetched, but the callback below still receives an empty
			// list.
			if (ConnectionTester.isConnected)
			{
				Debug.Log("Going to download bundle: " + path);
				// The collection initializer appends the requested bundle after its dependencies,
				// so dependencies are fetched first.
				foreach (var depBundle in new List<string>(manifest.GetAllDependencies(bundleName)) { bundleName })
				{
					var url = _pathToBundles + depBundle;
					Debug.Log("Downloading bundle: " + url);

					// The manifest hash acts as the cache version, so a bundle already cached with
					// that hash is reused rather than downloaded again.
					using (WWW www = WWW.LoadFromCacheOrDownload(url, manifest.GetAssetBundleHash(depBundle)))
					{
						yield return www;

						// A failure is reported but the loop continues, so the callback may
						// receive only part of the set.
						if (string.IsNullOrEmpty(www.error) == false)
						{
                            if (onError != null)
							{
								onError(new WebException("[OnlineAssetSource] url " + url + " failed with error while attempting to download, and no previously cached download was available: " + www.error));
							}
						}
						else
						{
							bundlesDownloaded.Add(depBundle);
						}
					}
				}
			}

            if (onBundlesDownloaded != null)
				onBundlesDownloaded(bundlesDownloaded);
		}

		//This only returns bundles that have been downloaded and are cached
		public override List<string> GetLocallyAvaiableBundles()
		{
			// Before a manifest is loaded, no bundle can be checked, so the result is empty.
			if (manifest == null) return new List<string>();

			List<string> cachedBundles = new List<string>();

			foreach (var bundleName in manifest.GetAllAssetBundles())
			{
				// Uses the same URL and hash as the download, so only copies matching the current
				// manifest count.
				if (Caching.IsVersionCached(this._pathToBundles + bundleName, manifest.GetAssetBundleHash(bundleName)))
				{
					cachedBundles.Add(bundleName);
				}
			}

			return cachedBundles;
		}

		public override IEnumerator LoadManifest(Action<bool> onManifestLoaded, Action<Exception> onError)
		{
			// The manifest bundle carries the source's own name and sits in the same folder as the
			// other bundles.
			var onlinePath = _pathToBundles + this.name;

			if (ConnectionTester.isConnected)
			{
				using (var www = new WWW(onlinePath))
				{
					yield return www;

					if (string.IsNullOrEmpty(www.error) == true)
					{
						this.manifest = ((AssetBundleManifest)(www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest))));

						if (isReady == false)
						{
							if (onError != null)
								onError(new TypeLoadException("[OnlineAssetSource] During an attempt to load the manifest, the endpoint " + onlinePath + " did not return data of type AssetBundleManifest"));
						}
						else //Save down a cached version of the manifest for offline loading
						{
							// FileMode.Create overwrites any earlier copy, so the file always
							// holds the latest manifest that loaded successfully.
							using (FileStream persistentData = new FileStream(this._cachedManifestPath, FileMode.Create))
							{
								persistentData.Write(www.bytes, 0, www.bytes.Length);
							}

							// Unloading with false frees the bundle but keeps the manifest object
							// already taken from it.
							www.assetBundle.Unload(false);

							PlayerPrefs.SetString(name + LAST_VERSION_PREFS, version);
						}
					}
					else
					{
						if (onError != null)
							onError(new WebException("[OnlineAssetSource] Url " + onlinePath + " failed with error while attempting to download the manifest: " + www.error));
					}
				}
			}

			//If there is no connection, or we want to use the local prefs
			if (this.isReady == false)
			{
				// The saved file is used when offline, when updates are not forced, or when the
				// stored version matches. For example, online and forced, stored "1.0.0" against
				// version "1.1.0" skips the file and reports the forced-update error instead.
				if (ConnectionTester.isConnected == false || this.versionChangeForcesUpdate == false || PlayerPrefs.GetString(name + LAST_VERSION_PREFS, string.Empty) == this.version)
				{
					if (File.Exists(this._cachedManifestPath)) //If we have a cached manifest
					{
						using (var stream = new FileStream(this._cachedManifestPath, FileMode.Open)) //open it
						{
							var data = new byte[stream.Length];
							// The whole file is read in a single call and loaded back as a bundle.
							stream.Read(data, 0, (int)stream.Length);
							var request = AssetBundle.LoadFromMemoryAsync(data);

							yield return request;

							this._manifest = ((AssetBundleManifest)(request.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest))));

							if (isReady == false)
							{
								if (onError != null)
									onError(new TypeLoadException("[OnlineAssetSource] while grabbing the local manifest at " + this._cachedManifestPath + ", a type other than AssetBundleManifest was found"));
							}
						}
					}
					else
					{
						if (onError != null)
							onError(new FileNotFoundException("[OnlineAssetSource] No local or online manifest could be found/reached at " + this._cachedManifestPath + " or " + onlinePath));
					}
				}
				else if (ConnectionTester.isConnected == true && this.versionChangeForcesUpdate == true)
				{
					if (onError != null)
						onError(new AssetSourceException(this, "[OnlineAssetSource] A force update was called, and no online assets could be reached at " + onlinePath));
				}
			}

			// Reached on every path, including after errors, so callers learn the outcome from
			// isReady.
			if (onManifestLoaded != null)
				onManifestLoaded(isReady);
		}

		public override IEnumerator LoadBundle(string bundleName, Action<List<AssetBundle>> onBundlesLoaded, Action<Exception> onError)
		{
            var bundles = new List<AssetBundle>();

			foreach (var depBundle in new List<string>(manifest.GetAllDependencies(bundleName)) { bundleName }) //the bundle itself loads even when it has no dependencies
			{
				// Only bundles loaded during this call are checked; a null result from Find
				// converts to false.
				if (bundles.Find(assetBundle => assetBundle.name == depBundle) == false) //if the bundle is not already loaded...
				{
					var path = _pathToBundles + depBundle;

					using (var www = WWW.LoadFromCacheOrDownload(path, this.manifest.GetAssetBundleHash(depBundle)))
					{
						yield return www;

						// The error is reported and loading moves on to the next bundle.
						if (string.IsNullOrEmpty(www.error) == false)
						{
							if (onError != null)
								onError(new CachingException(this, "[OnlineAssetSource] Url " + path + " failed with error while attempting to load the bundle: " + www.error));
						}
						else
						{
							bundles.Add(www.assetBundle); //add it to the local bundles
						}
					}
				}
				else
				{
					Debug.LogWarning("[OnlineAssetSource] You requested a bundle " + bundleName + " which is already in memory, skipping the load, but providing it to the bundles callback");
				}
			}

			if (onBundlesLoaded != null)
				onBundlesLoaded(bundles);
		}
	}
}
