using UnityEngine;

namespace AssetBundles
{
    // Loads one asset of a pack that is already loaded, asynchronously; polled through Update until the request is made.
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation
    {
        protected string m_AssetBundleName;
        protected string m_AssetName;
        protected System.Type m_Type;
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull(string bundleName, string assetName, System.Type type)
        {
            m_AssetBundleName = bundleName;
            m_AssetName = assetName;
            m_Type = type;
        }

        public override T GetAsset<T>()
        {
            return m_Request != null && m_Request.isDone ? m_Request.asset as T : null;
        }

        // True while the pack is not loaded yet and the request still has to be made.
        public override bool Update()
        {
            if (m_Request != null)
                return false;
            foreach (AssetBundle bundle in AssetBundle.GetAllLoadedAssetBundles())
            {
                if (bundle.name == m_AssetBundleName)
                {
                    m_Request = bundle.LoadAssetAsync(m_AssetName, m_Type);
                    return false;
                }
            }
            return true;
        }

        public override bool IsDone()
        {
            return m_Request != null && m_Request.isDone;
        }
    }
}
