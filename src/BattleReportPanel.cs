/*
 * Fills the battle report view from a stored PVPResultData: artifacts, titan pieces, titans, and
 * the titanium, uranium and power totals. Each of the three groups shows either its "none" label
 * or its root. Each group reuses the fixed child slots already under its root rather than creating
 * new ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class BattleReportPanel : MonoBehaviour {
	public Text lblNoArtifacts;
	public Text lblNoPieces;
	public Text lblNoTitans;

	public GameObject rootArtifacts;
	public GameObject rootPieces;
	public GameObject rootTitans;

	public Text lblTitanium;
	public Text lblUranium;
	public Text lblPower;

	public MessagesBattleLogPanel controller;
	
	private void OnDestroy() {
		lblNoArtifacts = null;
		lblNoPieces = null;
		lblNoTitans = null;
		
		rootArtifacts = null;
		rootPieces = null;
		rootTitans = null;

		lblTitanium = null;
		lblUranium = null;

		controller = null;
	}

	public void Init(PVPResultData data)
	{
		// Each label and its root use opposite tests on the same count, so exactly one of the pair
		// is visible.
		lblNoArtifacts.gameObject.SetActive(data.artifacts.Count == 0);
		lblNoPieces.gameObject.SetActive(data.titanParts.Count == 0);
		lblNoTitans.gameObject.SetActive(data.titanData.Count == 0);

		rootArtifacts.gameObject.SetActive(data.artifacts.Count != 0);
		rootPieces.gameObject.SetActive(data.titanParts.Count != 0);
		rootTitans.gameObject.SetActive(data.titanData.Count != 0);


		//Iterates for rootArtifacts
		for (int i = 0; i < rootArtifacts.transform.childCount; i++) {
			// Child slots are fixed in the layout: the first Count are filled and the rest hidden,
			// so items beyond the child count are not shown. For example, 5 children and 2
			// artifacts fill slots 0 and 1 and hide slots 2 to 4.
			GameObject go = rootArtifacts.transform.GetChild(i).gameObject;
			if (i < data.artifacts.Count) {
				go.gameObject.SetActive(true);
				// Each slot needs an Image at Frame/Mask/Icon; the sprite is chosen by the
				// artifact's rarity.
				go.transform.Find("Frame").Find("Mask").Find("Icon").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(data.artifacts[i].rarity); 
			}
			else{
				go.gameObject.SetActive(false);
			}
		
		}

		//iterate for rootPieces
		for (int i = 0; i < rootPieces.transform.childCount; i++) {
			GameObject go = rootPieces.transform.GetChild(i).gameObject;
			if (i < data.titanParts.Count) {
				go.gameObject.SetActive(true);
				// Pieces use the same slot rule, drawn through CardPiece with fixed display
				// arguments.
				go.GetComponent<CardPiece>().Init(data.titanParts[i], null, false, 0.3f, 0);
			}
			else{
				go.gameObject.SetActive(false);
			}
			
		}

		//iterate for rootTitans
		for (int i = 0; i < rootTitans.transform.childCount; i++) {
			GameObject go = rootTitans.transform.GetChild(i).gameObject;
			if (i < data.titanData.Count) {
				go.gameObject.SetActive(true);
				go.GetComponent<BattleResultTitan>().Init(data.titanData[i]);
			}
			else{
				go.gameObject.SetActive(false);
			}
			
		}

		lblTitanium.text = Tools.GetFormatedNumberString(data.t);
		lblUranium.text = Tools.GetFormatedNumberString(data.u);
		lblPower.text = Tools.GetFormatedNumberString(data.total_power);
	}

	public void ClosePressed()
	{
		// Only hides this panel; BattleLogPanel.ReportClosePressed does the same from the log
		// side.
		gameObject.SetActive(false);
	}
}
