/*
 * Opens an asset bundle synchronously from a local file path inside the constructor, so the
 * operation reports DownloadIsDone as true at once. A failed load sets Error instead of
 * AssetBundle.
 */
using UnityEngine;

namespace AssetBundlesWK
{
	public class AssetBundleOpenFromDiskOperationWK : AssetBundleDownloadOperationWK {
		public override string GetSourceURL() {
			return AssetBundleName;
		}

		protected override bool DownloadIsDone {
			get { return true; }
		}

		protected override void FinishDownload() {
		}

		public AssetBundleOpenFromDiskOperationWK (string assetBundleName, string name = null, int index = -1, System.Action<int> onComplete = null) : base (assetBundleName, name, index, onComplete)
		{
			AssetBundle bundle = AssetBundle.LoadFromFile (assetBundleName);
			if (bundle == null) {
				Error = string.Format ("Failed to load {0}", assetBundleName);
			} else {
				AssetBundle = bundle;
			}
		}
	}
}
