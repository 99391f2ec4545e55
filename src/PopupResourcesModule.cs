/*
 * Runs a popup where the player picks titan pieces and artifacts from paged lists and chooses
 * resources to send. The alliance building level selects the limits from the game's alliance data.
 * Init resets both page indices, then builds the artifact pages, the piece pages and the central
 * page. The first page of each list is the scene's template, and one clone is added for each
 * further group of four items, kept inactive until paged to. Slot presses go to the central page,
 * which holds the selection; Send and Cancel report to the hooked controller before closing.
 */
#pragma warning disable 0219

using UnityEngine;
using System.Collections.Generic;
public class PopupResourcesModule : MonoBehaviour
{
	public AllianceArtifactsPage artifactsPage;
	public AlliancePiecesPage piecesPage;
	public AllianceResourcesCentral centralPage;

	private int piecesPageIndex;
	private int artifactsPageIndex;

	private List<AlliancePiecesPage> piecesPages;
	private List<AllianceArtifactsPage> artifactsPages;

	private int allianceBuildingLevel;

	/// <summary>
	/// Set in Init; CancelPressed and SendPressed call it, so Init must run before either button
	/// works.
	/// </summary>
	private IResourcesModuleHooked hookedController;

	private void OnDestroy()
	{
		artifactsPage = null;
		piecesPage = null;
		centralPage = null;
		CleanUpUtils.CleanUp (ref piecesPages);
		CleanUpUtils.CleanUp (ref artifactsPages);
	}

	public void Init(IResourcesModuleHooked hooked)
	{
		hookedController = hooked;
		piecesPageIndex = 0;
		artifactsPageIndex = 0;

		allianceBuildingLevel = PlayerManager.Instance.player.GetBuildingLevelByBuildingType (BuildingType.ALLIANCE);
		// A level of 0 is read as 1, so the sendResources lookup uses index 1 instead of 0.
		if (allianceBuildingLevel == 0)
		{
			allianceBuildingLevel = 1;
		}

		UpdateArtifactsPage();
		UpdatePiecesPage ();
		UpdateCentralPage();
	}

	private void UpdateCentralPage()
	{
		int p,a,t,u;
		p = GameDataManager.Instance.allianceData.sendResources[allianceBuildingLevel].pieces;
		a = GameDataManager.Instance.allianceData.sendResources[allianceBuildingLevel].artifacts;
		t = GameDataManager.Instance.allianceData.sendResources[allianceBuildingLevel].t;
		u = GameDataManager.Instance.allianceData.sendResources[allianceBuildingLevel].u;

		centralPage.Init (p, a, t, u);
	}

	private void UpdatePiecesPage()
	{
		// Destroys clones from an earlier build and skips the template page, which is
		// reinitialised and reused. Null entries are skipped.
		if (piecesPages != null)
		{
			foreach (AlliancePiecesPage aPage in piecesPages)
			{
				if (aPage == piecesPage)
				{
					continue;
				}
				if (aPage == null)
				{
					continue;
				}
				Destroy (aPage.gameObject);
			}
		}

		var titans = PlayerManager.Instance.player.GetTitanParts ();
		piecesPage.Init (titans, this, allianceBuildingLevel, 0);
		piecesPage.gameObject.SetActive (true);
		piecesPages = new List<AlliancePiecesPage>();
		piecesPages.Add (piecesPage);

		// Only parts with no titan decide how many pages exist, though each page receives the full
		// dictionary and its start offset.
		List<KeyValuePair<string,PlayerTitanPart>> titansNotUsed = new List<KeyValuePair<string, PlayerTitanPart>>();
		foreach (KeyValuePair<string,PlayerTitanPart> kvp in titans)
		{
			if (kvp.Value.titan == null)
			{
				titansNotUsed.Add (kvp);
			}
		}
		// i is each clone's start offset. Example: 9 unused parts gives clones at offsets 4 and 8,
		// three pages in all; exactly 4 gives no clone.
		for (int i = 4; titansNotUsed.Count > i; i = i + 4)
		{
			// The clone copies the template's parent, position, scale and rotation so it sits in
			// the same place.
			GameObject o = (GameObject)ObjectsInstantiator.LoadObject(piecesPage.gameObject);
			o.transform.SetParent (piecesPage.transform.parent);
			o.transform.position = piecesPage.transform.position;
			o.transform.localScale = piecesPage.transform.localScale;
			o.transform.localRotation = piecesPage.transform.localRotation;

			AlliancePiecesPage integrateSlot = o.GetComponent<AlliancePiecesPage> ();
			piecesPages.Add (integrateSlot);
			integrateSlot.Init (titans, this, allianceBuildingLevel, i);
			o.SetActive (false);
		}
	}

	private void UpdateArtifactsPage()
	{
		if (artifactsPages != null)
		{
			foreach (AllianceArtifactsPage aPage in artifactsPages)
			{
				if (aPage == artifactsPage)
				{
					continue;
				}
				if (aPage == null)
				{
					continue;
				}
				Destroy (aPage.gameObject);
			}
		}
		List<Artifact> artifects = new List<Artifact> ();

		// Each artifact key becomes one list entry per owned count, so a key with value 3 fills
		// three slots.
		foreach (KeyValuePair<string,int> kvp in PlayerManager.Instance.player.artifacts)
		{
			Artifact a = Artifact.GetArtifactBasedOnString(kvp.Key);
			for (int i = 0; i < kvp.Value; i++)
			{
				artifects.Add (a);
			}
		}

		artifactsPage.Init (artifects, this, allianceBuildingLevel, 0);
		artifactsPage.gameObject.SetActive (true);
		artifactsPages = new List<AllianceArtifactsPage>();
		artifactsPages.Add (artifactsPage);
		
		// Example: 8 artifacts gives one clone at offset 4, two pages in all.
		for (int i = 4; artifects.Count > i; i = i + 4)
		{
			GameObject o = (GameObject)ObjectsInstantiator.LoadObject(artifactsPage.gameObject);
			o.transform.SetParent (artifactsPage.transform.parent);
			o.transform.position = artifactsPage.transform.position;
			o.transform.localScale = artifactsPage.transform.localScale;
			o.transform.localRotation = artifactsPage.transform.localRotation;
			
			AllianceArtifactsPage integrateSlot = o.GetComponent<AllianceArtifactsPage> ();
			artifactsPages.Add (integrateSlot);
			integrateSlot.Init (artifects, this, allianceBuildingLevel, i);
			o.SetActive (false);
		}
	}

	public void CancelPressed()
	{

		hookedController.CancelResourcesPressed ();
		
		// The last argument is true only while the send-message popup is inactive.
		PopupManager.Instance.ClosePopup (GetComponent<RectTransform> (), true, false, !PopupManager.Instance.popupSendMessage.gameObject.activeSelf);
	}

	public void SendPressed()
	{
		// The first two entries of the central page's resource selection are passed along with the
		// chosen artifacts and pieces.
		hookedController.SendSelectedResources (centralPage.GetResourcesSelected () [0], centralPage.GetResourcesSelected () [1], centralPage.GetArtifactsSelected (), centralPage.GetPiecesSelected ());

		PopupManager.Instance.ClosePopup (GetComponent<RectTransform> (), true, false, !PopupManager.Instance.popupSendMessage.gameObject.activeSelf);
	}

	public bool RightPagePiecePressed(KeyValuePair<string, PlayerTitanPart> ptp, AlliancePiecesSlot slot)
	{
		// The result is whatever AddPiece reports, so the slot can react to a refused addition.
		bool b = centralPage.AddPiece(ptp, slot);
		
		return b;
	}

	public bool LeftPageArtifactPressed(Artifact a, AllianceArtifactSlot slot)
	{
		bool b = centralPage.AddArtifact(a, slot);

		return b;
	}

	public void NextArtifactsPressed()
	{
		// With a single page, the error click plays and nothing changes.
		if (artifactsPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// Paging wraps: from the last page, Next returns to page 0.
		if (artifactsPageIndex == artifactsPages.Count - 1)
		{
			artifactsPages [artifactsPageIndex].gameObject.SetActive (false);
			artifactsPages [0].gameObject.SetActive (true);
			artifactsPageIndex = 0;
		}
		else
		{
			artifactsPages [artifactsPageIndex].gameObject.SetActive (false);
			artifactsPages [artifactsPageIndex + 1].gameObject.SetActive (true);
			artifactsPageIndex++;
		}
	}

	public void PreviousArtifactsPressed()
	{
		if (artifactsPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		// From page 0, Previous jumps to the last page.
		if (artifactsPageIndex == 0)
		{
			artifactsPages [artifactsPageIndex].gameObject.SetActive (false);
			artifactsPages [artifactsPages.Count - 1].gameObject.SetActive (true);
			artifactsPageIndex = artifactsPages.Count - 1;
		}
		else
		{
			artifactsPages [artifactsPageIndex].gameObject.SetActive (false);
			artifactsPages [artifactsPageIndex - 1].gameObject.SetActive (true);
			artifactsPageIndex--;
		}
	}

	public void NextPiecesPressed()
	{
		if (piecesPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		if (piecesPageIndex == piecesPages.Count - 1)
		{
			piecesPages [piecesPageIndex].gameObject.SetActive (false);
			piecesPages [0].gameObject.SetActive (true);
			piecesPageIndex = 0;
		}
		else
		{
			piecesPages [piecesPageIndex].gameObject.SetActive (false);
			piecesPages [piecesPageIndex + 1].gameObject.SetActive (true);
			piecesPageIndex++;
		}
	}
	public void PreviousPiecesPressed()
	{
		if (piecesPages.Count == 1)
		{
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return;
		}
		// Plays the BACK click, while the other paging buttons play NORMAL.
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		if (piecesPageIndex == 0)
		{
			piecesPages [piecesPageIndex].gameObject.SetActive (false);
			piecesPages [piecesPages.Count - 1].gameObject.SetActive (true);
			piecesPageIndex = piecesPages.Count - 1;
		}
		else
		{
			piecesPages [piecesPageIndex].gameObject.SetActive (false);
			piecesPages [piecesPageIndex - 1].gameObject.SetActive (true);
			piecesPageIndex--;
		}
	}
}
