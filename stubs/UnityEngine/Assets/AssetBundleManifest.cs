// Stand-in for Unity's AssetBundleManifest (UnityEngine): the bundles of an asset source, their dependencies and hashes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AssetBundleManifest : Object
    {
        [Serializable]
        internal class BundleInfo
        {
            public string name;
            public string[] dependencies;
            public string hash;
        }

        [SerializeField]
        private List<BundleInfo> bundles = new List<BundleInfo>();

        internal AssetBundleManifest()
        {
        }

        public string[] GetAllAssetBundles()
        {
            List<string> names = new List<string>();
            foreach (BundleInfo bundle in bundles)
            {
                names.Add(bundle.name);
            }
            return names.ToArray();
        }

        // Every bundle this one needs, directly or through others (not the bundle itself), as in Unity.
        public string[] GetAllDependencies(string assetBundleName)
        {
            List<string> result = new List<string>();
            Collect(assetBundleName, result);
            result.Remove(assetBundleName);
            return result.ToArray();
        }

        private void Collect(string bundleName, List<string> result)
        {
            BundleInfo bundle = Find(bundleName);
            if (bundle == null || bundle.dependencies == null)
            {
                return;
            }
            foreach (string dependency in bundle.dependencies)
            {
                if (!result.Contains(dependency))
                {
                    result.Add(dependency);
                    Collect(dependency, result);
                }
            }
        }

        // The hash the manifest gives, else one made from the bundle's name.
        public Hash128 GetAssetBundleHash(string assetBundleName)
        {
            BundleInfo bundle = Find(assetBundleName);
            if (bundle == null)
            {
                return default(Hash128);
            }
            return Hash128.Parse(string.IsNullOrEmpty(bundle.hash) ? bundle.name : bundle.hash);
        }

        private BundleInfo Find(string bundleName)
        {
            foreach (BundleInfo bundle in bundles)
            {
                if (bundle != null && string.Equals(bundle.name, bundleName, StringComparison.OrdinalIgnoreCase))
                {
                    return bundle;
                }
            }
            return null;
        }
    }
}
