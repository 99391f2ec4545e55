/*
 * Draws the wonder tile on the war map in one of two stages. Stage 1 shows only the first border.
 * Stage 2 shows the second border and ground, colored by status from the map controller's colors.
 * "attack" shows the under-attack label, "edit" shows the repairing label, and any other value
 * shows a button whose text depends on whether the player owns the wonder. The button always calls
 * back to the controller's AttackWonder, and InitStage02 reads colors and ownership from the
 * controller, so Init must receive it before the stage is built.
 */
using UnityEngine;
using UnityEngine.UI;

public class WonderCountry : MonoBehaviour {
	[Header("Images")]
	public Image border01;
	public Image border02;
	public Image ground;

	[Header("Info")]
	public Image infoBackImage;
	public Text lblUnderAttack;
	public Text lblReparing;
	
	[Header("General")]
	public Button btnAttack;
	public Text lblAttackOrEdit;
	
	private AllianceWarMapManager controller;

    void OnDestroy() {
        lblUnderAttack = null;
        lblReparing = null;
        lblAttackOrEdit = null;
        controller = null;
        CleanUpUtils.CleanUp(ref border01);
        CleanUpUtils.CleanUp(ref border02);
        CleanUpUtils.CleanUp(ref ground);
        CleanUpUtils.CleanUp(ref infoBackImage);
        CleanUpUtils.CleanUp(ref btnAttack);
    }
	
	/// <summary>
	/// status only matters when stage01 is false; the default "" falls into the owner branch.
	/// </summary>
	public void Init(bool stage01, AllianceWarMapManager aController, string status = "")
	{
		controller = aController;
		
		if(stage01)
		{
			InitStage01();
		}
		else
		{
			InitStage02(status);
		}
	}
	
	/// <summary>
	/// Stage 1 hides the info box and button and leaves the status labels unchanged.
	/// </summary>
	private void InitStage01(){
		border01.gameObject.SetActive(true);
		border02.gameObject.SetActive(false);
		ground.gameObject.SetActive(false);
		infoBackImage.gameObject.SetActive(false);
		btnAttack.gameObject.SetActive(false);
	}
	
	private void InitStage02(string status){
		
		border01.gameObject.SetActive(false);
		border02.gameObject.SetActive(true);
		ground.gameObject.SetActive(true);
		
		if(status == "attack")
		{
			border02.color = controller.attackingColor;
			ground.color = controller.attackingColor;
			infoBackImage.color = controller.attackingColor;
			lblUnderAttack.gameObject.SetActive(true);
			lblReparing.gameObject.SetActive(false);
			infoBackImage.gameObject.SetActive(true);
			btnAttack.gameObject.SetActive(false);
		}
		else if(status == "edit"){
			border02.color = controller.reparingColor;
			ground.color = controller.reparingColor;
			infoBackImage.color = controller.reparingColor;
			lblUnderAttack.gameObject.SetActive(false);
			lblReparing.gameObject.SetActive(true);
			infoBackImage.gameObject.SetActive(true);
			btnAttack.gameObject.SetActive(false);
		}
		else{
			border02.color = controller.ownerColor;
			ground.color = controller.ownerColor;
			infoBackImage.gameObject.SetActive(false);
			lblUnderAttack.gameObject.SetActive(false);
			lblReparing.gameObject.SetActive(false);
			btnAttack.gameObject.SetActive(true);
			// Owners see "tid_edit" and others see "tid_attack", but both use the same button and
			// handler.
			string tid = controller.PlayerIsWonderOwner ? "tid_edit" : "tid_attack";
			lblAttackOrEdit.text = LocalizationManager.Instance.GetText(tid);
		}
	}
	
	/// <summary>
	/// Whether a press means editing or attacking is decided by the controller, not by this tile.
	/// </summary>
	public void AttackPressed()
	{
		controller.AttackWonder();
	}
}
