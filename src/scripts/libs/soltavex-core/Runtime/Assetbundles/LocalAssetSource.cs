/*
 * Reads asset bundles from the streaming assets folder, under an AssetBundles/Android subfolder
 * named after the source. Initialize must run first to build the base path. LoadManifest then
 * opens the bundle named after the source and stores its AssetBundleManifest in manifest, which
 * GetLocallyAvaiableBundles and LoadBundle both read. The loaders are coroutines that report
 * through callbacks instead of return values. DownloadBundle does no loading; it only logs a
 * warning and hands back an empty list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SoltaVex.Core
{
	public class LocalAssetSource : AssetSourceBase
	{
		public LocalAssetSource() { }

		public override void Initialize()
		{
			// The path ends with a slash so bundle names can be appended directly, as LoadManifest
			// and LoadBundle do.
			_pathToBundles = Application.streamingAssetsPath + "/AssetBundles/" + "Android/" + name + "/";
		}

		public override IEnumerator LoadManifest(Action<bool> onManifestLoaded, Action<Exception> onError)
		{
			string path = _pathToBundles + base.name;

			using (var www = new WWW(path))
			{
				yield return www;

				if (string.IsNullOrEmpty(www.error) == false)
				{
					if (onError != null)
						onError(new System.Resources.MissingManifestResourceException("[LocalAssetSource] www error caught on local manifest at " + path + ". Error: " + www.error));
				}
				else
				{
					this.manifest = ((AssetBundleManifest)(www.assetBundle.LoadAsset("AssetBundleManifest", typeof(AssetBundleManifest))));

					// isReady is checked right after the assignment; if it is still false, the
					// loaded asset is reported as the wrong type, and onManifestLoaded later
					// receives false.
					if (isReady == false)
					{
						if (onError != null)
							onError(new TypeLoadException("[LocalAssetSource] while grabbing the manifest at " + path + ", a type other than AssetBundleManifest was found"));
					}

					// Unload(false) releases the manifest bundle's data but keeps the already
					// loaded AssetBundleManifest object referenced by manifest.
					www.assetBundle.Unload(false);
				}
			}

			if (onManifestLoaded != null)
				onManifestLoaded(isReady);
		}

		//This funtion returns all bundles in the manifest.. an AssetBundleManifest only stores immediate asset bundle dependencies, so feel free to query this list however you wish
		public override List<string> GetLocallyAvaiableBundles()
		{
			if (manifest != null) return new List<string>(manifest.GetAllAssetBundles());
			else return new List<string>();
		}

		public override IEnumerator LoadBundle(string bundleName, Action<List<AssetBundle>> onBundlesLoaded, Action<Exception> onError)
		{
			List<AssetBundle> bundles = new List<AssetBundle>();

			// The collection initializer appends the requested bundle after its dependencies, so
			// with dependencies A and B the order is A, B, then the bundle itself; manifest must
			// already be loaded.
			foreach (var depBundle in new List<string>(manifest.GetAllDependencies(bundleName)) { bundleName }) //the bundle itself loads even when it has no dependencies
			{
				// Only bundles loaded earlier in this same call are compared, by name.
				if (bundles.Find(assetBundle => assetBundle.name == depBundle) == false) //if the bundle is not already loaded...
				{
					string path = _pathToBundles + depBundle;

					using (var www = new WWW(path))
					{
						yield return www;

						// A failed load reports the error, leaves that bundle out of the list and
						// moves on to the next name.
						if (string.IsNullOrEmpty(www.error) == false)
						{
							if (onError != null)
								onError(new System.Resources.MissingManifestResourceException("[LocalAssetSource] www error caught on local manifest at " + path + ". Error: " + www.error));
						}
						else
						{
							bundles.Add(www.assetBundle);
						}
					}
				}
				else
				{
					Debug.LogWarning("[LocalAssetSource] You requested a bundle " + bundleName + " which is already in memory, skipping the load, but providing it to the bundles callback");
				}
			}

			if (onBundlesLoaded != null)
				onBundlesLoaded(bundles);
		}

		public override IEnumerator DownloadBundle(string bundleName, Action<List<string>> onBundlesDownloaded, Action<Exception> onError)
		{
			// Yielding first defers the callback by a frame instead of running it inside the
			// caller's StartCoroutine.
			yield return null;

			SoltaVex.Services.Debugging.Debug.LogWarning("[LocalAssetSource] an attempt to download a local assetbundle was made... Doing nothing");
			if (onBundlesDownloaded != null)
				onBundlesDownloaded(new List<string>());
		}
	}
}
