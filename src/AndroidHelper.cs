using UnityEngine;

public static class AndroidHelper
{
	public static string GetDeviceSerialNumber()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}
}
