/*
 * Shows one sendable piece card and its send button, greying out pieces above the quality or
 * rarity that the alliance building level allows.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AlliancePiecesSlot : MonoBehaviour
{
	public FullCardPiece card;
	public Button btn;
	public Text lblCannotSend;

	private KeyValuePair<string, PlayerTitanPart> ptp;
	private AlliancePiecesPage page;
	private int buildingLevel = 1;

	void OnDestroy()
	{
		card = null;
		lblCannotSend = null;
		page = null;
		CleanUpUtils.CleanUp(ref btn);
	}

	public void Init(KeyValuePair<string, PlayerTitanPart> aPtp, AlliancePiecesPage aPage, int aBuildingLevel = 1, bool set = false)
	{
		ptp = aPtp;
		// A null page or set=false keeps the earlier values, so a re-Init can change just the
		// piece.
		if (aPage != null)
			page = aPage;
		if (set)
			buildingLevel = aBuildingLevel;

		if (ptp.Value == null)
		{
			btn.interactable = false;
			card.gameObject.SetActive(false);
			lblCannotSend.gameObject.SetActive(false);
		}
		else
		{
			card.gameObject.SetActive(true);
			card.Init(ptp.Value, null);
			card.button.enabled = false;
			// Limits come from sendResources, keyed by building level.
			AllianceSendResources dic = GameDataManager.Instance.allianceData.sendResources[buildingLevel];
			int titanQuality = (int)dic.maxQuality;
			int pieceQuality = (int)aPtp.Value.titanPart.titanCategory;

			int titanRarity = (int)dic.maxRarity;
			int pieceRarity = (int)aPtp.Value.rarity;
			Image[] images = card.gameObject.GetComponentsInChildren<Image>();
			// Either value above its limit blocks sending; e.g. maxRarity 2 with piece rarity 3
			// greys the card, shows the cannot-send label and disables the button.
			if (pieceQuality > titanQuality || pieceRarity > titanRarity)
			{
				foreach (Image img in images)
				{
					img.material = SharedImagesManagerEx.Instance.disabledUI;
					Color color = img.color;
					img.color = color;
				}
				lblCannotSend.gameObject.SetActive(true);
				btn.interactable = false;
			}
			else
			{
				foreach (Image img in images)
				{
					img.material = null;
					Color color = img.color;
					img.color = color;
				}
				lblCannotSend.gameObject.SetActive(false);
				btn.interactable = true;
			}
		}
	}

	public void Pressed()
	{
		// The slot empties itself only when the controller accepts the piece; on false it stays as
		// it is.
		if (!page.PiecePressed(ptp, this))
			return;

		btn.interactable = false;
		card.gameObject.SetActive(false);
	}
}
