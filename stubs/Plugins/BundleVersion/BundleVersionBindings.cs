// Stand-in for the bindings that read the native bundle's version and identifier: the application's, as the build sets them.
using UnityEngine;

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
