/*
 * Fills a panel with added titan parts, artifact icons and titanium and uranium amounts. The first
 * pis.Count piece slots and arts.Count artifact slots are shown and filled, the rest are hidden,
 * and the root is widened for each item shown.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ShowAddedItems : MonoBehaviour {

	public RectTransform rootT;
	public Text lblTitanium, lblUranium;
	public GameObject[] artifactsObjs;
	public GameObject[] piecesObjs;
	public Image[] artifacts;
	public CardPiece[] pieces;

	public void Init(System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<String, PlayerTitanPart>> pis, System.Collections.Generic.List<Artifact> arts, int t, int u)
	{
		int total = pis.Count + arts.Count;
		int i;
		for (i = 0; i < pis.Count; i ++) {
			piecesObjs[i].SetActive(true);
			pieces[i].Init(pis[i].Value, null, false, 0.3f);
		}
		// i continues from pis.Count, so only the unused slots are hidden.
		for (; i < piecesObjs.Length; i ++) {
			piecesObjs[i].SetActive(false);
		}
		
		for (i = 0; i < arts.Count; i ++) {
			artifactsObjs[i].SetActive(true);
			artifacts[i].sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(arts[i].name);
		}
		for (; i < artifactsObjs.Length; i ++) {
			artifactsObjs[i].SetActive(false);
		}
		
		lblTitanium.text = t.ToString();
		lblUranium.text = u.ToString();	
		// Width is 560 plus 223 per item; for example, 2 pieces and 1 artifact give 223 * 3 + 560
		// = 1229, and the height is kept.
		rootT.sizeDelta = new Vector2(223 * total + 560, rootT.sizeDelta.y);
	}
}
