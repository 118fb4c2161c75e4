/*
 * A lazily created singleton that tracks loaded asset bundles and the file names of the assets
 * they contain. Initialize must run before bundles are added. It also clears any earlier state.
 * Assets are looked up by file name, with or without the extension, and directories are ignored.
 * Each loader first checks the name list. It then scans the bundles in the order they were added
 * and loads from the first bundle that contains a match.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using UnityEngine;

public class ABTestManager
{
    private static ABTestManager _instance;
    private bool _initialized = false;
    
    /// <summary>
    /// Bundles in the order they were added. That order decides which bundle wins when two contain
    /// the same file name.
    /// </summary>
    List<AssetBundle> _abTests;
    /// <summary>
    /// A flat list of file names taken from every added bundle, used for quick membership checks.
    /// </summary>
    private List<string> _allAssetNames;

    private ABTestManager ()
    {
    }

    #region Properties

    public static ABTestManager instance
    {
        get 
        {
            if( _instance == null )
                _instance = new ABTestManager();

            return _instance;
        }
    }

    public bool initialized
    {
        get { return _initialized; }
    }

    #endregion

    /// <summary>
    /// Calling this again discards every previously added bundle and name.
    /// </summary>
    public void Initialize ()
    {
        _abTests = new List<AssetBundle>();
        _allAssetNames = new List<string>();
        _initialized = true;
    }

    public void AddBundle ( AssetBundle bundle )
    {
        if ( !_initialized )
            throw new InvalidOperationException("ABTestManager Not Initialized");

        if( bundle == null )
            return;

        _abTests.Add(bundle);
        // Only file names are kept. For example, assets/ab/hero.prefab is stored as hero.prefab.
        _allAssetNames.AddRange(bundle.GetAllAssetNames().Select(Path.GetFileName));
    }

    public bool IsAssetInLoadedABTests ( string asset )
    {
        asset = Path.GetFileName(asset);
        // Returns false before Initialize. The check for _initialized comes first, so the name
        // list is never read while it is still null.
        return _initialized && string.IsNullOrEmpty(_allAssetNames.Find((x) => IsPathOfAsset(x, asset)) ) == false;
    }

    // The asset path names the asset by its file name, with or without the extension.
    private static bool IsPathOfAsset ( string path, string asset )
    {
        return Path.GetFileName(path) == asset || Path.GetFileNameWithoutExtension(path) == asset;
    }

    public T LoadFromABTest<T> ( string asset ) where T : UnityEngine.Object
    {
        asset = Path.GetFileName(asset);
        // The lookup below repeats the match per bundle, because the name list does not record
        // which bundle each name came from.
        if( _initialized == false || IsAssetInLoadedABTests(asset) == false )
            return null;

        foreach( var bundle in _abTests )
        {
            var assetPath = Array.Find(bundle.GetAllAssetNames(), (x) => IsPathOfAsset(x, asset));
            if( string.IsNullOrEmpty(assetPath) == false )
                return bundle.LoadAsset<T>(assetPath);
        }
        return null;
    }

	public UnityEngine.Object LoadFromABTest ( string asset )
    {
        asset = Path.GetFileName(asset);
        if( _initialized == false || IsAssetInLoadedABTests(asset) == false )
            return null;

        foreach( var bundle in _abTests )
        {
            var assetPath = Array.Find(bundle.GetAllAssetNames(), (x) => IsPathOfAsset(x, asset));
            if( string.IsNullOrEmpty(assetPath) == false )
                return bundle.LoadAsset(assetPath);
        }
        return null;
    }

    public AssetBundleRequest LoadFromABTestAsync<T> ( string asset ) where T : UnityEngine.Object
    {
        asset = Path.GetFileName(asset);
        if( _initialized == false || IsAssetInLoadedABTests(asset) == false )
            return null;

        foreach( var bundle in _abTests )
        {
            var assetPath = Array.Find(bundle.GetAllAssetNames(), (x) => IsPathOfAsset(x, asset));
            if( string.IsNullOrEmpty(assetPath) == false )
                return bundle.LoadAssetAsync<T>(assetPath);
        }
        return null;
    }

	public AssetBundleRequest LoadFromABTestAsync ( string asset )
    {
        asset = Path.GetFileName(asset);
        if( _initialized == false || IsAssetInLoadedABTests(asset) == false )
            return null;

        foreach( var bundle in _abTests )
        {
            var assetPath = Array.Find(bundle.GetAllAssetNames(), (x) => IsPathOfAsset(x, asset));
            if( string.IsNullOrEmpty(assetPath) == false )
				return bundle.LoadAssetAsync(assetPath);
        }
        return null;
    }

    /// <summary>
    /// Yields once per bundle, in the order they were added. It assumes Initialize has run, because
    /// the bundle list is read without a check.
    /// </summary>
    public IEnumerator LoadAllAssets ()
    {
        foreach( var bundle in _abTests )
        {
            yield return bundle.LoadAllAssets();
        }
    }

    public IEnumerator LoadAllAssetsAsync ()
    {
        foreach( var bundle in _abTests )
        {
            // Each yielded request is an AsyncOperation, so a Unity coroutine waits for one bundle
            // to finish before starting the next.
            yield return bundle.LoadAllAssetsAsync();
        }
    }
}
