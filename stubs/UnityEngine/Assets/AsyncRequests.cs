// Stand-in for Unity's asset load requests (UnityEngine): ResourceRequest, AssetBundleRequest and AssetBundleCreateRequest.
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object _asset;

        public Object asset
        {
            get { return _asset; }
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object[] _allAssets = new Object[0];

        public Object asset
        {
            get { return _allAssets.Length > 0 ? _allAssets[0] : null; }
        }

        public Object[] allAssets
        {
            get { return _allAssets; }
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle _assetBundle;

        public AssetBundle assetBundle
        {
            get { return _assetBundle; }
        }
    }
}
