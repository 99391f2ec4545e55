/// <summary>
/// Kinds of DownloadableImage that GetImageType returns; TEXTURE is the only one.
/// </summary>
public enum DownloadableImageType
{
	TEXTURE
}
