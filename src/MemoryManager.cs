/*
 * Handles low-memory messages by unloading unused assets and reporting the warning through
 * ConnectionManager.
 */
using UnityEngine;

public class MemoryManager : MonoBehaviour
{
	private int lastTs = 0;
	
	public void ReceivedMemoryWarning( string message )
	{
		Debug.Log("Memory Manager RECEIVED LOW MEMORY WARNING!");

		int now = Utils.GetTimestamp();
		// A warning within 10 GetTimestamp units of the last handled one is only logged.
		if(now - lastTs > 10)
		{
			lastTs = now;
			
			Resources.UnloadUnusedAssets();
			ConnectionManager.Instance.SendMemoryWarning(message);
		}
	}
}
