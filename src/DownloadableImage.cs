using UnityEngine;

// An image that is loaded from Resources, an asset bundle or the shared images manager.
public interface DownloadableImage
{
	bool LoadFromResources();
	string GetAssetBundleName();
	string GetResourcesFolder();
	bool LoadFromSharedInstancesManager();
	Sprite GetSharedInstancesManager();
	DownloadableImageType GetImageType();
}
