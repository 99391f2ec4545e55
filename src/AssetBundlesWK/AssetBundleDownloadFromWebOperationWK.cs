/*
 * Downloads an asset bundle through a WWW object. DownloadIsDone reports the request's state.
 * FinishDownload takes either the error or the bundle, then disposes of the request.
 */
using UnityEngine;

namespace AssetBundlesWK
{
	// Downloads a pack through WWW (from the cache when it holds it); done once the request is.
	public class AssetBundleDownloadFromWebOperationWK : AssetBundleDownloadOperationWK
	{
		private WWW _www;
		private string _url;

		public AssetBundleDownloadFromWebOperationWK(string assetBundleName, WWW www, string name = null, int index = -1, System.Action<int> onComplete = null) : base(assetBundleName, name, index, onComplete)
		{
			_www = www;
			// The URL is copied here because FinishDownload disposes of _www and sets it to null,
			// and GetSourceURL must still answer after that.
			_url = www.url;
		}

		protected override bool DownloadIsDone
		{
			get { return _www.isDone; }
		}

		protected override void FinishDownload()
		{
			Error = _www.error;
			if (string.IsNullOrEmpty(Error))
			{
				AssetBundle = _www.assetBundle;
				// A download with no error but no bundle is still reported as an error.
				if (AssetBundle == null)
					Error = string.Format("{0} is not a valid asset bundle.", AssetBundleName);
			}
			_www.Dispose();
			_www = null;
		}

		public override string GetSourceURL()
		{
			return _url;
		}
	}
}
