/*
 * Shows one artifact in the alliance send list and greys it out when its rarity is above the cap
 * for the alliance building level. Init fills or empties the slot, and Pressed asks the owning
 * page to accept the artifact; the slot hides itself only if the page agrees.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceArtifactSlot : MonoBehaviour {
	public FullCardArtifact card;
	public GameObject content;
	public Button btn;
	
	private Artifact artifact;
	private AllianceArtifactsPage page;
	
	private int buildingLevel = 1;

    void OnDestroy()
    {
        content = null;
        artifact = null;
        page = null;
        CleanUpUtils.CleanUp(ref btn);
    }

	public void Init(Artifact a, AllianceArtifactsPage aPage, int aBuildingLevel = 1, bool set = false)
	{
		this.artifact = a;

		if(aPage != null)
			this.page = aPage;

		// The level changes only when set is true, so a refill from the central slot keeps the
		// level stored by the page's earlier call.
		if(set) this.buildingLevel = aBuildingLevel;

		if(this.artifact == null)
		{
			this.btn.interactable = false;
			this.content.SetActive(false);
		}
		else
		{
			this.content.SetActive(true);
			this.card.Init(a, false, false, 0.3f, 0);
			
			// Rarity
			AllianceSendResources asr = GameDataManager.Instance.allianceData.sendResources[buildingLevel];
			// Rarities are compared as integer enum values; for example, rarity 3 against a cap of
			// 2 greys the images and disables the button.
			int rarity = (int)asr.maxArtifactRarity;
			int currentRarity = (int)a.rarity;

			Image[] imgs = this.content.GetComponentsInChildren<Image>();

			if(currentRarity > rarity)
			{
				foreach(Image img in imgs)
				{
					img.material = SharedImagesManagerEx.Instance.disabledUI;
				}

				this.btn.interactable = false;
			}
			else
			{
				foreach(Image img in imgs)
				{
					img.material = null;
				}

				this.btn.interactable = true;
			}
		}
	}

	public void Pressed()
	{
		if(!this.page.ArtifactPressed(this.artifact, this)) return;

		this.btn.interactable = false;
		this.content.SetActive(false);
	}
}
