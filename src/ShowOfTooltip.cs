/*
 * Popup that shows another player's profile and leads to their hangar or defense map. Init resets
 * the panels, shows a spinner and requests "player/info"; on success GotShowOf fills the labels
 * and the alliance section, and on failure the popup hides. The fields set in Init and GotShowOf
 * (id, name, map hash, data) are read later by the button handlers, so the buttons rely on the
 * info request having succeeded. The hangar path fetches player info and adds a hangar prefab next
 * to this popup. The defense path picks a map, waits for the loading panel, fetches info, fills
 * GlobalVariables.PvP and loads the BattleEditor scene.
 */
using UnityEngine;
using SimpleJSON;
using System;
using UnityEngine.UI;

public class ShowOfTooltip : MonoBehaviour
{
	public GameObjectHolder hangarPrefab;
	
	public GameObject allPanel;
	public BlockerMessager blocker;
	
	public Text lblPlayerName;
	public Text lblPower;
	public Text lblDefenseLevel;
	public Text lblTrophies;
	public Text lblCollections;
	public Text lblAllianceName;
	public Text lblAllianceLevel;
	public Text lblRank;
	
	public GameObject alliancePanel;
	public GameObject bigLoading;
	public GameObject noAlliancePanel;
	
	public Button btnDefense;
	public Button btnInvite;
	public Button btnMessage;
	
	public FlagConstructor flag;
	
	public Image playerIcon;
	
	private JSONClass data;
	private int playerId;
	private int iconId;
	private string playerMapHash;
	private string ranking = "0";
	private string playerDataHash;
	private string playerName;
	private string mapName;
	private int level;
	/// <summary>
	/// -777 means no sibling index is cached yet. The first hangar load stores the slot just after
	/// this popup, and later loads reuse it.
	/// </summary>
	private int sisbilinginging = -777;
	
	public static ShowOfTooltip instance;
	
	private void Awake()
	{
		instance = this;
	}
	
	public void Init (int aPlayerId, int iconId)
	{
		this.iconId = iconId;
		// The message button is off when the viewed id, as a string, equals the logged-in user's
		// id.
		btnMessage.interactable = aPlayerId.ToString () != ConnectionManager.userID;
		
		blocker.gameObject.SetActive (false);
		bigLoading.SetActive (true);
		allPanel.SetActive (false);
		
		playerId = aPlayerId;
		// Used both as the hash for StartGetPlayerInfo and as the UID of the hangar's enemy
		// player.
		playerDataHash = playerId.ToString ();
		
		ObmelorDictionary<string, string> parameters = Utils.CreateCommonDictionary ("-1");
		parameters.Add ("info", playerId.ToString ());
		PVPCommunicationManager.Instance.StartCallService ("player/info", "GET", parameters, GotShowOf, DidntGetShowOf);
		
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(iconId);
	}
	
	private void GotShowOf (JSONClass json)
	{
		Debug.Log(json);
		
		data = json ["data"].AsObject;
		bigLoading.SetActive (false);
		allPanel.SetActive (true);
		lblDefenseLevel.text = data["defense"].Value;
		lblTrophies.text = data["trophies"].Value;
		lblPower.text = data["power"].Value;
		lblCollections.text = data["collects"].Value;
		// The name arrives URL-escaped, so "%20" becomes a space.
		playerName = WWW.UnEscapeURL( data["name"].Value);
		lblPlayerName.text = playerName;
		// The defense button works only if the local player's own DEFENSE building is above level
		// 0.
		btnDefense.interactable = PlayerManager.Instance.GetBuildingByBuldingType(BuildingType.DEFENSE).currentLevel != 0;
		playerMapHash = data["map"].Value;
		// An alliance id of 0 means the viewed player has no alliance.
		if (data["alliance"].AsObject["id"].AsInt != 0)
		{
			// Inviting is allowed only when the local player has an alliance and it is not the
			// viewed player's alliance.
			if (PlayerManager.Instance.player.allianceName != null && PlayerManager.Instance.player.allianceName != data["alliance"].AsObject["name"].Value)
			{
				btnInvite.interactable = true;
			}
			else
			{
				btnInvite.interactable = false;
			}
			
			alliancePanel.SetActive(true);
			noAlliancePanel.SetActive(false);
			lblAllianceName.text = data["alliance"].AsObject["name"].Value;
			lblAllianceLevel.text = data["alliance"].AsObject["level"].Value;
			flag.Init(new FlagAlliance(data["alliance"].AsObject["flag"].Value));
			UpdateRank(data["alliance"].AsObject["rank"].AsInt);
		} 
		else
		{
			// When the viewed player has no alliance, inviting depends only on the local player
			// having an alliance name.
			if (PlayerManager.Instance.player.allianceName != null)
			{
				btnInvite.interactable = true;
			}
			else
			{
				btnInvite.interactable = false;
			}
			
			alliancePanel.SetActive(false);
			noAlliancePanel.SetActive(true);
		}
	}

	void UpdateRank(int rank) {
		// The rank number is cast to PlayerTidRanks and lower-cased to form the localization key.
		// Only ranks 1 to 4 recolor the gradient (index 0 top, 1 bottom); other ranks keep the
		// label's current colors.
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)rank).ToString().ToLower());
		switch (rank) {
			case 1:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank1[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank1[1];
				break;
			case 2:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank2[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank2[1];
				break;
			case 3:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank3[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank3[1];
				break;
			case 4:
				lblRank.GetComponent<Gradient>().topColor = SharedImagesManagerEx.Instance.colorsRank4[0];
				lblRank.GetComponent<Gradient>().bottomColor = SharedImagesManagerEx.Instance.colorsRank4[1];
				break;
		}
	}
	
	private void DidntGetShowOf (string msg)
	{
		Debug.Log(msg);
		Hide ();
	}
	
	/// <summary>
	/// Also hides the whole PopupManager canvas, not just this popup.
	/// </summary>
	private void Hide ()
	{
		blocker.gameObject.SetActive (false);
		gameObject.SetActive (false);
		PopupManager.Instance.canvas.gameObject.SetActive (false);
	}
	
	public void ContactPressed ()
	{
		JSONClass json = new JSONClass ();
		json.Add ("id", new JSONData (playerId));
		json.Add ("name", new JSONData (playerName));
		json.Add ("icon", new JSONData (iconId));
		// Reads the stored info, so it depends on GotShowOf having run; the value is 0 when there
		// is no alliance.
		json.Add ("alliance", new JSONData (data ["alliance"].AsObject ["id"].AsInt));
		PopupManager.Instance.ShowSendMessage (json);
	}
	
	public void InvitePressed ()
	{
		PopupManager.Instance.ShowPopupInvitePlayer (playerName);
	}
	
	public void TodoPressed ()
	{
		Hide ();
	}
	
	public void HangarPressed()
	{
		// The blocker stays up until CallWhenSuccessHangar or CallWhenFail turns it off.
		blocker.gameObject.SetActive (true);
		blocker.Init("tid_loading");
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		ContinueGettingHanagr();
	}
	
	public void DefensePressed ()
	{
		SoundManager.instance.PlayClick (ButtonClicks.NORMAL);
		// Also serves as the fallback: for player 7 with hash "abc" this gives "7/abc". With no
		// hash, 7 % 3 = 1 picks PVP_DEFAULT_MAP_1. A negative id gives a negative remainder that
		// matches no case, so this value stays.
		mapName = playerId + "/" + playerMapHash;
		
		if (!string.IsNullOrEmpty(playerMapHash))
		{
			mapName = playerId + "/" + playerMapHash;
			
		}
		else
		{
			switch (playerId % 3)
			{
				case 0:
					this.mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_0).Value;
					break;
				case 1:
					this.mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_1).Value;
					break;
				case 2:
					this.mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_2).Value;
					break;
			}
		}
		

		ranking = "0";

		//show loading
        UILoadingPanelControl.instance.showHide(true);
		// The info request starts only when the loading panel invokes this callback.
		UILoadingPanelControl.instance.callback = this.ContinueGettingMap;
	}
	
	void ContinueGettingMap ()
	{
		PVPCommunicationManager.Instance.StartGetPlayerInfo (playerId.ToString (), playerDataHash, CallWhenSuccess ,CallWhenFail);
	}
	
	void ContinueGettingHanagr ()
	{
		PVPCommunicationManager.Instance.StartGetPlayerInfo (playerId.ToString (), playerDataHash, CallWhenSuccessHangar ,CallWhenFail);
	}
	
	public void CallWhenSuccessHangar (string datas)
	{
		JSONClass json = JSON.Parse (datas).AsObject;
		EnemyPlayer ep = new EnemyPlayer (json);
		ep.UID = playerDataHash;
		
		GameObject gmobj = GenericSingleton<CachingLoader>.Instance.Load (hangarPrefab);
		gmobj.transform.SetParent(transform.parent);
		gmobj.transform.localScale = transform.localScale;
		gmobj.transform.localRotation = transform.localRotation;
		gmobj.transform.localPosition = transform.localPosition;
		
		if (sisbilinginging == -777)
		{
			sisbilinginging = transform.GetSiblingIndex() + 1;
		}
		gmobj.transform.SetSiblingIndex(sisbilinginging);
		
		gmobj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
		// A zero sizeDelta makes the rect exactly span its anchors.
		gmobj.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
		
		HangarController hangarController = gmobj.GetComponent<HangarController>();
		hangarController.gameObject.SetActive (true);
		// Static, so it must be set before Init reads it.
		HangarController.enemyPlayer = ep;
		hangarController.Init ();
		
		blocker.gameObject.SetActive (false);
	}
	
	public void CallWhenSuccess (string datas)
	{
		JSONClass json = JSON.Parse (datas).AsObject;
		EnemyPlayer ep = new EnemyPlayer (json);
		// int.Parse throws if the defense level is missing or not numeric.
		level = int.Parse (json ["buildings"].AsObject ["defense"].AsObject ["level"].Value);
		GoToBattleOhYeahh (level, ep);
	}
	
	/// <summary>
	/// Shared by the hangar and defense paths, so it clears both the loading panel and the blocker.
	/// </summary>
	public void CallWhenFail (string data)
	{
		Debug.Log ("Fail: " + data);
		UILoadingPanelControl.instance.showHide (false);
		blocker.gameObject.SetActive (false);
	}
	
	private void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
	{
		GlobalVariables.PvP.MAP_NAME = this.mapName;
		GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
		GlobalVariables.PvP.LEVEL = level;
		GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
		GlobalVariables.PvP.PVP_MODE = PvPMode.CHECK_DEFENSES;
		GlobalVariables.PvP.RANKING = ranking;
		GlobalVariables.PvP.FORCE_GO_TO_MAIN_MENU = true;
		
		// Keeps the loading panel visible through the scene load.
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		goToMap ();
	}
	
	/// <summary>
	/// Prepares sound before the scene changes, then switches chat to its main view and closes this
	/// popup.
	/// </summary>
	private void goToMap ()
	{
		SoundManager.instance.CallBeforeLoadLevel ();
		ConnectionManager.Instance.LoadLevelWithIndicator ("BattleEditor");
		ChatManager.Instance.chatController.MainPressed();
		Hide ();
	}
}
