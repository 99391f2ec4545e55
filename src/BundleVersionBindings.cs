using UnityEngine;

// The bundle's version and identifier, as the build sets them.
public static class BundleVersionBindings
{
	public static string BundleVersion
	{
		get { return Application.version; }
	}

	public static string BundleIdentifier
	{
		get { return Application.identifier; }
	}
}
