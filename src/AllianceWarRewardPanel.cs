/*
 * Fills the alliance-war reward panel, showing the credits, titanium and uranium rows only for
 * non-zero amounts and always hiding black coins. Only the first titan piece and the first pilot
 * card in the given lists are shown; an empty list hides its row.
 */
using System.Collections.Generic;
using GalnorioLib.UI;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllianceWarRewardPanel : MonoBehaviour
{
	public GameObject pieceRoot;

	public CardPiece piece;

	public GameObject creditsRoot;

	public Text lblCredits;

	public GameObject blackCoinsRoot;

	public Text lblBlackCoins;

	public GameObject titaniumRoot;

	public Text lblTitanium;

	public GameObject uraniumRoot;

	public Text lblUranium;

	public GameObject pilotsRoot;

	public Image pilotImage;

	public Text lblPilotAmount;

	public void Init(List<JSONClass> pieces, List<KeyValuePair<string, int>> pilotCards, int c, int t, int u)
	{
		creditsRoot.gameObject.SetActive(c != 0);
		lblCredits.text = c.ToString();
		blackCoinsRoot.gameObject.SetActive(false);
		titaniumRoot.gameObject.SetActive(t != 0);
		lblTitanium.text = t.ToString();
		uraniumRoot.gameObject.SetActive(u != 0);
		lblUranium.text = u.ToString();
		if (pieces.Count > 0)
		{
			pieceRoot.gameObject.SetActive(true);
			piece.Init(PlayerTitanPart.CreateUselessTitanPart(pieces[0]), null, false, 0.3f, 0f);
		}
		else
		{
			pieceRoot.gameObject.SetActive(false);
		}
		if (pilotCards.Count > 0)
		{
			pilotsRoot.gameObject.SetActive(true);
			pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(pilotCards[0].Key, true);
			lblPilotAmount.text = pilotCards[0].Value.ToString();
		}
		else
		{
			pilotsRoot.gameObject.SetActive(false);
		}
	}
}
