using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace SoltaVex.Core
{
	/// <summary>
	/// A place asset bundles come from (the streaming assets folder, a download endpoint...). The source's name
	/// names its folder and its manifest bundle. The AssetManager initializes each source, loads its manifest,
	/// then loads the bundles it lists.
	/// </summary>
	public abstract class AssetSourceBase : ScriptableObject
	{
		// folder (or url) the source's bundles are read from, set by Initialize
		protected string _pathToBundles = string.Empty;
		protected AssetBundleManifest _manifest;

		public AssetBundleManifest manifest
		{
			get { return _manifest; }
			protected set { _manifest = value; }
		}

		// a source is ready once its manifest is loaded
		public bool isReady { get { return _manifest != null; } }

		public abstract void Initialize();

		public abstract IEnumerator LoadManifest(Action<bool> onManifestLoaded, Action<Exception> onError);

		// bundles this source can load without a download
		public abstract List<string> GetLocallyAvaiableBundles();

		public abstract IEnumerator LoadBundle(string bundleName, Action<List<AssetBundle>> onBundlesLoaded, Action<Exception> onError);

		public abstract IEnumerator DownloadBundle(string bundleName, Action<List<string>> onBundlesDownloaded, Action<Exception> onError);
	}
}
