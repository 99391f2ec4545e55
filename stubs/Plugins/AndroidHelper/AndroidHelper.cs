// Stand-in for the bridge to the Android native helper: the device's serial number is the engine's device identifier.
using UnityEngine;

public static class AndroidHelper
{
	public static string GetDeviceSerialNumber()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
