/*
 * Runs a download in steps: each Update polls the subclass's DownloadIsDone and, the first time it
 * is true, calls FinishDownload once and latches _isDone. Subclasses supply the completion check,
 * the finishing work and the source URL, and set AssetBundle and Error. CleanUp drops the bundle
 * and the OnComplete callbacks.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace AssetBundlesWK
{
	public abstract class AssetBundleDownloadOperationWK : AssetBundleLoadOperationWK
	{
		bool _isDone;
		int _index;
		string _internalName;
		protected abstract bool DownloadIsDone { get; }
		protected abstract void FinishDownload();
		public abstract string GetSourceURL();
		public AssetBundleDownloadOperationWK(string assetBundleName, string name = null, int index = -1, Action<int> onComplete = null)
		{
			AssetBundleName = assetBundleName;
			_index = index;
			_internalName = name;
			if (onComplete != null)
				OnComplete += onComplete;
		}
		public string AssetBundleName { get; private set; }
		public string Error { get; protected set; }
		private AssetBundle _assetBundle;
		public AssetBundle AssetBundle 
		{
			get 
			{
				return _assetBundle;
			}

			protected set
			{
				_assetBundle = value;
			}
		}

		public Action <int> OnComplete;

        public int Index
        {
            get { return _index; }

            set { _index = value; }
        }

        public string Name
        {
            get { return _internalName; }

            set { _internalName = value; }
        }


		public override bool Update()
		{
			// Setting _isDone only after FinishDownload keeps later calls from finishing a second
			// time.
			if (!_isDone && DownloadIsDone)
			{
				FinishDownload();
				_isDone = true;
			}
			// True means the download is still pending, so callers keep calling Update until it
			// returns false.
			return !_isDone;
		}

		public override bool IsDone()
		{
			return _isDone;
		}

		public virtual void CleanUp()
		{
			AssetBundle = null;
			OnComplete = null;
		}

		public virtual Action GetOnUnload()
		{
			return null;
		}
	}
}
