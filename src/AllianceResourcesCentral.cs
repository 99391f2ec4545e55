/*
 * Picks which titan pieces, artifacts and slider amounts go with an alliance item message. Init
 * sets the caps, clamps the slider maxima to what the player owns and shows one empty slot per
 * allowed item. AddPiece and AddArtifact fill the first free slot and the Get methods return the
 * selection.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class AllianceResourcesCentral : MonoBehaviour {

	public AllianceCentralPiecesSlot[] pieces;
	public AllianceCentralArtifactSlot[] artifacts;
	
	public Slider sliderT;
	public Slider sliderU;
	public Text lblT;
	public Text lblU;

	private List<KeyValuePair<string,PlayerTitanPart>> piecesSelected;
	private List<Artifact> artifactsSelected;

	private int maxPieces;
	private int maxArtifacts;
	private int maxT;
	private int maxU;

	public void Init(int aMaxPieces,int aMaxArtifacts,int aMaxT,int aMaxU){
		maxPieces = aMaxPieces;
		maxArtifacts = aMaxArtifacts;
		maxT = aMaxT;
		maxU = aMaxU;
		
		// The cap is lowered to the player's current titanium, and below to current uranium, so
		// the sliders never offer more than is owned.
		if(maxT > PlayerManager.Instance.player.GetTitanium()){
			maxT = PlayerManager.Instance.player.GetTitanium();
		}
		if(maxU > PlayerManager.Instance.player.GetUranium()){
			maxU = PlayerManager.Instance.player.GetUranium();
		}

		piecesSelected = new List<KeyValuePair<string, PlayerTitanPart>>();
		artifactsSelected = new List<Artifact>();
		
		int count = 0;
		// Example: maxPieces 3 with 5 slots shows slots 0 to 2 empty and hides 3 and 4; maxPieces
		// 7 breaks at 5 and the hide loop then does nothing.
		for(count = 0; count < maxPieces; count++){
			if(count >= pieces.Length){
				break;
			}
			pieces[count].gameObject.SetActive(true);
			// A key of "0" with a null part marks an empty piece slot.
			pieces[count].Init(new KeyValuePair<string, PlayerTitanPart>("0",null),null,null);
		}
		for(; count < pieces.Length; count++){
			pieces[count].gameObject.SetActive(false);
		}

		count = 0;
		for(count = 0; count < maxArtifacts; count++){
			if(count >= artifacts.Length){
				break;
			}
			artifacts[count].gameObject.SetActive(true);
			artifacts[count].Init(null,null,null);
		}
		for(; count < artifacts.Length; count++){
			artifacts[count].gameObject.SetActive(false);
		}
		UpdateSliders();
	}

	private void UpdateSliders(){
		sliderT.minValue = 0;
		sliderT.maxValue = maxT;
		sliderU.minValue = 0;
		sliderU.maxValue = maxU;
		sliderT.value = 0;
		sliderU.value = 0;
		lblT.text = 0.ToString();
		lblU.text = 0.ToString();
	}

	public void OnValueSliderT(){
		lblT.text = ((int)sliderT.value).ToString();
	}

	public void OnValueSliderU(){
		lblU.text = ((int)sliderU.value).ToString();
	}

	public int[] GetResourcesSelected(){
		// The float slider values are truncated to ints; the order is T then U.
		return new int[] {(int)sliderT.value,(int)sliderU.value};
	}

	public List<KeyValuePair<string,PlayerTitanPart>> GetPiecesSelected(){
		return piecesSelected;
	}

	public List<Artifact> GetArtifactsSelected(){
		return artifactsSelected;
	}

	public void RemoveArtifact(Artifact a){
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		// List.Remove drops only the first matching entry.
		artifactsSelected.Remove(a);
	}

	public bool AddArtifact(Artifact a,AllianceArtifactSlot linkedSlot){
		// The limit is the smaller of the cap and the slot count.
		if(artifactsSelected.Count >= maxArtifacts || artifactsSelected.Count >= artifacts.Length){
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return false;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		artifactsSelected.Add(a);
		foreach(AllianceCentralArtifactSlot slot in artifacts){
			// A slot counts as free while its content object is inactive.
			if(!slot.content.activeSelf){
				slot.Init(a,this,linkedSlot);
				break;
			}
		}
		return true;
	}

	public void RemovePiece(KeyValuePair<string,PlayerTitanPart> piece){
		SoundManager.instance.PlayClick(ButtonClicks.BACK);
		// KeyValuePair equality compares both key and value, so only an exact pair is removed.
		piecesSelected.Remove(piece);
	}

	public bool AddPiece(KeyValuePair<string,PlayerTitanPart> piece,AlliancePiecesSlot linkedSlot){
		if(piecesSelected.Count >= maxPieces || piecesSelected.Count >= pieces.Length){
			SoundManager.instance.PlayClick(ButtonClicks.ERROR);
			return false;
		}
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		piecesSelected.Add(piece);
		foreach(AllianceCentralPiecesSlot slot in pieces){
			// For pieces, a slot counts as free while its card is inactive.
			if(!slot.card.gameObject.activeSelf){
				slot.Init(piece,this,linkedSlot);
				break;
			}
		}
		return true;
	}

}
