using UnityEngine;

// A build made with low-detail atlases carries a flag file beside them in Resources.
public static class LodsHelper
{
	private const string LodsFlagFile = "Atlases/lods";

	public static bool DoesLodsFlagFileExist()
	{
		return Resources.Load<TextAsset>(LodsFlagFile) != null;
	}
}
