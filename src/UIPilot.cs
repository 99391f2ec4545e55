/*
 * Fills one pilot slot. A null pilot hides the portrait, lock icon, unavailable marker and medals,
 * then returns. Otherwise the slot loads either a full image or a photo and fades it to 0.3 alpha
 * when the pilot is not a key in the player's pilots. Medals are hidden first and stay off unless
 * an owned pilot's name equals aPilot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilot : MonoBehaviour
{
	public Image locked;
	public Image img;
	public GameObject notAvailable;
	
	public string pilot;
	
	public bool isLocked;
	public bool isAvailable;
	
	public Image[] medals;
	
	public void Init(string aPilot, int level, bool fromHangar, bool assemblerPhoto)
	{
		// Medals are switched off before either early return, so stale medals from a previous Init
		// never show.
		foreach(Image medal in medals)
		{
			medal.gameObject.SetActive(false);
		}
		this.pilot = aPilot;
		if (pilot == null)
		{
			img.enabled = false;
			isLocked = false;
			isAvailable = false;
			locked.gameObject.SetActive(false);
			if (notAvailable != null)
				notAvailable.SetActive(false);
			OffMedals();
			return;
		}
		
		img.enabled = true;
		if (assemblerPhoto)
			SharedImagesManagerEx.Instance.SetPilotFull(img, aPilot, false);
		else
			img.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(aPilot, false);
		isLocked = !PlayerManager.Instance.player.pilots.ContainsKey(aPilot);
		
		isAvailable = (!isLocked || PlayerManager.Instance.player.pilots.ContainsKey(aPilot));
		
		img.CrossFadeAlpha(isLocked ? 0.3f : 1, 0.1f, true);
		
		
		if (notAvailable != null)
			notAvailable.SetActive(!isAvailable);
		
		locked.gameObject.SetActive(isAvailable && isLocked);
		
		bool pilotLocked = false;
		// This check compares each owned pilot's name field, which is separate from the dictionary
		// key lookup above.
		foreach(var player_pilot_item in PlayerManager.Instance.player.pilots.Values)
		{
			if (player_pilot_item.name == aPilot)
			{
				pilotLocked = true;
				break;
			}
		}
		if (!pilotLocked)
		{
			OffMedals();
			return;
		}
		
		SetMedals(GameDataManager.Instance.pilots[aPilot], level);
	}
	
	public void OffMedals()
	{
		// An empty medal array needs no work.
		if (medals.Length == 0)
			return;
		for (int i = 0; i < medals.Length; i++)
		{
			medals[i].gameObject.SetActive(false);
		}
	}
	
	private void SetMedals(PilotData pd, int level)
	{
	}
}
