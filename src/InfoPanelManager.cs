using UnityEngine;

/// <summary>
/// Manager for all the information panels, it does not know if there is
/// actual info on any of the panels, it just shows and hides the panels.
/// </summary>
public class InfoPanelManager : MonoBehaviour
{
	public GameObject mainMenu;
	public GameObject forgeNomal;
	public GameObject forgeClaimOnePiece;
	public GameObject forgeClaimThreePieces;
	public GameObject assemblerNormal;
	public GameObject assemblerSelectingPiece;
	public GameObject assemblerAssembling;
	public GameObject assemblerClaim;
	public GameObject extractorUranium;
	public GameObject extractorTitanium;
	public GameObject fuseBaseNotSelected;
	public GameObject fuseBaseSelected;
	public GameObject fuseArtifacts;
	public GameObject hangarNormal;
	public GameObject hangarDetailStats;
	public GameObject hangarDetailSkills;
	public GameObject hangarDetailPieces;

	/// <summary>
	/// Current active window.
	/// </summary>
	public GameObject current;

	/// <summary>
	/// Backgroudn of the whole panel.
	/// </summary>
	public GameObject all;

	/// <summary>
	/// Instance of the class
	/// </summary>
	public static InfoPanelManager instance;

	private void OnDestroy()
	{
		mainMenu = null;
		forgeNomal = null;
		forgeClaimOnePiece = null;
		forgeClaimThreePieces = null;
		assemblerNormal = null;
		assemblerSelectingPiece = null;
		assemblerAssembling = null;
		assemblerClaim = null;
		extractorUranium = null;
		extractorTitanium = null;
		fuseBaseNotSelected = null;
		fuseBaseSelected = null;
		fuseArtifacts = null;
		hangarNormal = null;
		hangarDetailStats = null;
		hangarDetailSkills = null;
		hangarDetailPieces = null;
		current = null;
		all = null;

		if (instance == this)
			instance = null;
	}

	/// <summary>
	/// Called on instanciation of the game object.
	/// </summary>
	void Start ()
	{
		instance = this;
	}

	/// <summary>
	/// Calls the open menu function.
	/// </summary>
	public void ShowMenu(MenuPanelController controller)
	{
		if(controller != null)
			ShowMenu(controller.GetInfoPanelType());
	}

	/// <summary>
	/// Opens the specified menu.
	/// </summary>
	/// <param name="type">type of panel to load.</param>
	public void ShowMenu(InfoPanelType type)
	{
		all.gameObject.SetActive(true);
		if (current != null)
			current.SetActive(false);
		switch(type)
		{
		case InfoPanelType.MAIN_MENU:
			current = mainMenu;
			break;
		case InfoPanelType.FORGE_NORMAL:
			current = forgeNomal;
			break;
		case InfoPanelType.FORGE_CLAIM_ONE_PIECE:
			current = forgeClaimOnePiece;
			break;
		case InfoPanelType.FORGE_CLAIM_THREE_PIECES:
			current = forgeClaimThreePieces;
			break;
		case InfoPanelType.ASSEMBLER_NORMAL:
			current = assemblerNormal;
			break;
		case InfoPanelType.ASSEMBLER_SELECTING_PIECE:
			current = assemblerSelectingPiece;
			break;
		case InfoPanelType.ASSEMBLER_ASSEMBLING:
			current = assemblerAssembling;
			break;
		case InfoPanelType.ASSEMBLER_CLAIM:
			current = assemblerClaim;
			break;
		case InfoPanelType.EXTRACTOR_URANIUM:
			current = extractorUranium;
			break;
		case InfoPanelType.EXTRACTOR_TITANIUM:
			current = extractorTitanium;
			break;
		case InfoPanelType.FUSE_BASE_SELECTED:
			current = fuseBaseSelected;
			break;
		case InfoPanelType.FUSE_BASE_NOT_SELECTED:
			current = fuseBaseNotSelected;
			break;
		case InfoPanelType.FUSE_ARTIFACTS:
			current = fuseArtifacts;
			break;
		case InfoPanelType.HANGAR_NORMAL:
			current = hangarNormal;
			break;
		case InfoPanelType.HANGAR_DETAIL_STATS:
			current = hangarDetailStats;
			break;
		case InfoPanelType.HANGAR_DETAIL_SKILLS:
			current = hangarDetailSkills;
			break;
		case InfoPanelType.HANGAR_DETAIL_PIECES:
			current = hangarDetailPieces;
			break;
		}
		if (current != null)
			current.SetActive(true);
	}

	/// <summary>
	/// Hides the menu.
	/// </summary>
	public void HideMenu()
	{
		current.SetActive(false);
		all.gameObject.SetActive(false);
		current = null;
	}
}
