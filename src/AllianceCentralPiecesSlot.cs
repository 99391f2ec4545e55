/*
 * Holds a titan piece that was moved to the central area. When pressed, it refills the linked
 * pieces slot, tells the central page to remove the piece, then hides its card.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AllianceCentralPiecesSlot : MonoBehaviour {

	public CardPiece card;
	public Button btn;

	private KeyValuePair<string, PlayerTitanPart> ptp;
	private AllianceResourcesCentral page;
	
	private AlliancePiecesSlot linkedSlot;
	
	public void Init(KeyValuePair<string, PlayerTitanPart> aPtp, AllianceResourcesCentral aPage, AlliancePiecesSlot aLinkedSlot)
	{
		this.ptp = aPtp;
		this.page = aPage;
		this.linkedSlot = aLinkedSlot;

		// A default pair with no Value marks an empty slot and disables the button.
		if(this.ptp.Value == null)
		{
			this.btn.interactable = false;
			this.card.gameObject.SetActive(false);
		}
		else
		{
			this.btn.interactable = true;
			this.card.gameObject.SetActive(true);
			this.card.Init(ptp.Value, null, false, 0.3f);
		}
	}
	
	public void Pressed()
	{
		// A null page leaves the linked slot's stored page in place.
		this.linkedSlot.Init(this.ptp, null);
		this.page.RemovePiece(this.ptp);
		
		this.btn.interactable = false;
		this.card.gameObject.SetActive(false);
	}
}
