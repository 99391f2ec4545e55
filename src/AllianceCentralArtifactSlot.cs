/*
 * Holds an artifact that was moved to the central area, showing its rarity icon. When pressed, it
 * refills the linked left-page slot with the artifact, tells the central page to drop it, then
 * empties itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllianceCentralArtifactSlot : MonoBehaviour {
	
	public Image icon;
	public GameObject content;
	public Image frame;
	public Button btn;

    private Artifact artifact;
	private AllianceResourcesCentral page;

	private AllianceArtifactSlot linkedSlot;

	public void Init(Artifact a, AllianceResourcesCentral aPage, AllianceArtifactSlot aLinkedSlot)
	{
		this.artifact = a;
		this.page = aPage;
		this.linkedSlot = aLinkedSlot;

		if(this.artifact == null)
		{
			this.btn.interactable = false;
			this.content.SetActive(false);
		}
		else
		{
			this.btn.interactable = true;
			this.content.SetActive(true);
			this.icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact.rarity);
		}
	}

	public void Pressed()
	{
		// A null page keeps the linked slot's stored page, and set stays false, so its building
		// level is kept too.
		this.linkedSlot.Init(this.artifact, null);
		this.page.RemoveArtifact(this.artifact);

		this.btn.interactable = false;
		this.content.SetActive(false);
	}
}
