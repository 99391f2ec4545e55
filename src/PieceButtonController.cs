/*
 * Binds one titan piece button to a PlayerTitanPart and an inventory entry. Init records both and
 * copies the entry's initIndex. When a part is given, it fills the attached PieceTable and border
 * color; when no part is given, it hides the whole button. The upgrade button is shown according
 * to the player's canFuse flag and can be clicked only for a part whose titan is collected.
 */
using UnityEngine;
using UnityEngine.UI;
using ServerResponses;

public class PieceButtonController : MonoBehaviour
{
    public Image borderColored;
	public TitanPartType titanPartType;
	public TitanArm titanArm;
	public PlayerTitanPart ptp;
	public InventoryPiece element;
    public Image back;
    public Image border;
    public Color borderColor;
    public PieceTable pieceTable;
    public Image backBack;
    public Button upgradeButton;

	private bool fromAssembler;

	public int initIdx;
	
	private void OnDestroy()
	{
		pieceTable = null;
		ptp = null;
		element = null;
		CleanUpUtils.CleanUp(ref back);
		CleanUpUtils.CleanUp(ref border);
		CleanUpUtils.CleanUp(ref borderColored);
		CleanUpUtils.CleanUp(ref upgradeButton);
	}
	
	public void Init(PlayerTitanPart aPtp = null, InventoryPiece aElement = null, bool aFromAssembler = false)
	{
		ptp = aPtp;
		element = aElement;
		// initIdx keeps its previous value when no inventory entry is passed.
		if(element != null)
			initIdx = element.initIndex;
		if(ptp != null)
		{
			pieceTable.SetStats(ptp);
            border.color = TitanPart.GetColorForThisPiece(ptp);
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
		
		fromAssembler = aFromAssembler;

		if (upgradeButton != null)
		{
			upgradeButton.gameObject.SetActive(PlayerManager.Instance.player.canFuse);
			upgradeButton.interactable = ptp != null && ptp.titan != null && ptp.titan.collected;
		}
	}
}
