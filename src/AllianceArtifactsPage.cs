/*
 * Fills a fixed array of slots from an artifact list starting at startIndex, and passes slot
 * presses on to the resources controller.
 */
using UnityEngine;
using System.Collections.Generic;

public class AllianceArtifactsPage : MonoBehaviour {

	public AllianceArtifactSlot[] slots;
	
	private PopupResourcesModule controller;

    void OnDestroy()
    {
        controller = null;
        CleanUpUtils.CleanUp(ref slots);
    }

	public void Init(List<Artifact> artifacts, PopupResourcesModule aController, int buildingLevel, int startIndex = 0)
	{
		this.controller = aController;
		int i = startIndex;
		
		foreach(AllianceArtifactSlot slot in this.slots)
		{
			// Slots past the end of the list are emptied; with startIndex 4 and 6 artifacts, the
			// first two slots get items 4 and 5.
			if(artifacts.Count > i)
			{
				slot.Init(artifacts[i], this, buildingLevel, true);
			}
			else
			{
				slot.Init(null, this);
			}
			
			i++;
		}
	}

	public bool ArtifactPressed(Artifact a, AllianceArtifactSlot slot)
	{
		return this.controller.LeftPageArtifactPressed(a, slot);
	}
}
