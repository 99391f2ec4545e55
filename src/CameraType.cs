/// <summary>
/// Two values; SCENE is first, so it is the default.
/// </summary>
public enum CameraType
{
	SCENE,
	UI
}
