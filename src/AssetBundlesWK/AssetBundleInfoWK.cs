/*
 * Holds one loaded bundle with its count, name and id; OnUnload unloads it, clears the field, then
 * runs every SetUnload handler.
 */
using System;
using UnityEngine;

namespace AssetBundlesWK
{
	public class AssetBundleInfoWK
	{
		public AssetBundle assetBundle;
		public int referencesCount;
		public string name;
		public int id;
		/// <summary>
		/// This constructor leaves referencesCount at 0, while the parameterless one starts it at
		/// 1.
		/// </summary>
		public AssetBundleInfoWK(AssetBundle assetBundle)
		{
			this.assetBundle = assetBundle;
		}

		public AssetBundleInfoWK()
		{
			referencesCount = 1;
		}

		internal event Action unload;

		public void SetUnload(Action unload)
		{
			this.unload += unload;
		}

		internal void OnUnload(bool withObjects = false)
		{
			assetBundle.Unload(withObjects);
			assetBundle = null;
			if (unload != null)
				unload();
		}
	}
}
