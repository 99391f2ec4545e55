/*
 * One row of the alliance-war attack list, showing an enemy alliance member with scout and attack
 * buttons. Either button fetches the member's data from the server with the same callbacks, and
 * the scout flag set beforehand decides in GotData whether to scout or attack. Before the battle
 * scene loads, the PvP globals are filled with the chosen map, the defense level, the enemy and a
 * trophy bet equal to the flags shown on the row.
 */
using GalnorioLib.UI;
using Valteren.Popups;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class AllianceWarMemberSlot : MonoBehaviour
{
	public LayoutElement layout;

	public Image imgPower;

	public Text lblFlags;

	public Text lblRank;

	public Text lblName;

	public Image imgIcon;

	public Button btnScout;

	public Button btnAttack;

	private AlliancePlayer player;

	private AllianceWarAttackPopup controller;

	private string _mapName;

	private int _level;

	private EnemyPlayer enemyPlayer;

	private string ranking;

	private string rankingMode;

	private TrophiesData trofiezBet;

	private int _trofiez;

	private JSONClass playerData;

	/// <summary>
	/// Set by the button that started the request and read in GotData once the data arrives.
	/// </summary>
	private bool scout;

	private void OnDestroy()
	{
		layout = null;
		lblFlags = null;
		lblRank = null;
		lblName = null;
		player = null;
		controller = null;
		enemyPlayer = null;
		trofiezBet = null;
		playerData = null;
	}

	public void Init(AlliancePlayer aPlayer, int flags, bool last, AllianceWarAttackPopup aController)
	{
		player = aPlayer;
		controller = aController;
		// Both values of the trophy bet are the flag count this row awards.
		trofiezBet = new TrophiesData(flags, flags);
		lblName.text = player.playerName;
		lblFlags.text = "+" + flags;
		UpdateRank();
		imgIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(player.icon);
		if (last)
		{
			// The last row in the list gets a taller preferred height.
			layout.preferredHeight = 95f;
		}
	}

	private void UpdateRank()
	{
		// The rank label's localization key is the lowercased PlayerTidRanks name. Ranks 1 to 4
		// get gradient colors; any other rank keeps its current colors.
		lblRank.text = LocalizationManager.Instance.GetText(((PlayerTidRanks)player.rank).ToString().ToLower());
		switch (player.rank)
		{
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

	public void ScoutPressed()
	{
		scout = true;
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		MegaManagerAlliance.Instance.StartGetPlayerInfo(player.id, player.dataHash, GotData, DidntGetData);
	}

	public void AttackPressed()
	{
		scout = false;
		controller.blocker.gameObject.SetActive(true);
		controller.blocker.Init("tid_loading");
		MegaManagerAlliance.Instance.StartGetPlayerInfo(player.id, player.dataHash, GotData, DidntGetData);
	}

	public void GotData(string datas)
	{
		JSONClass data = JSON.Parse(datas).AsObject;
		Debug.Log(data);
		controller.blocker.ShowMsg(data.ToString());
		playerData = data;
		// Without a map hash, one of three default maps is chosen from the numeric player id
		// modulo 3; for example, id "7" gives 1, which selects PVP_DEFAULT_MAP_1. A non-numeric id
		// makes int.Parse throw.
		if (!string.IsNullOrEmpty(player.mapHash))
		{
			_mapName = player.id + "_" + player.mapHash;
		}
		else
		{
			int mapIndex = int.Parse(player.id) % 3;
			switch (mapIndex)
			{
			case 0:
				_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value;
				break;
			case 1:
				_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value;
				break;
			case 2:
				_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value;
				break;
			}
		}
		// The battle level is the enemy's "defense" building level from the fetched data.
		_level = int.Parse(data["buildings"].AsObject["defense"].AsObject["level"].Value);
		enemyPlayer = new EnemyPlayer(data);
		enemyPlayer.UID = player.dataHash;
		enemyPlayer.pvpName = player.playerName;
		_trofiez = enemyPlayer.trophies;
		if (scout)
		{
			ExecuteScout();
		}
		else
		{
			ExecuteAttack();
		}
	}

	public void DidntGetData(string msg)
	{
		Debug.Log(msg);
		controller.blocker.ShowMsg(msg);
	}

	public void ExecuteScout()
	{
		// The war action is counted before the points check, so it is spent even when the
		// no-points alert stops the scout.
		controller.controller.AttackOrScoutExecuted();
		int timestamp = Utils.GetTimestamp();
		DefenseBuilding defenseBuilding = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		// Points are whole time2point periods since the defense building's startTs, capped at
		// maxPoints. For example, 250 s with time2point 100 gives 2.
		int points = Mathf.FloorToInt((float)(timestamp - defenseBuilding.startTs) / (float)GameDataManager.Instance.scoutsPointData.time2point);
		points = Mathf.Min(points, GameDataManager.Instance.scoutsPointData.maxPoints);
		if (points == 0)
		{
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_pvp_no_points_title"), LocalizationManager.Instance.GetText("tid_pvp_no_points_desc"));
		}
		else
		{
			defenseBuilding.ScoutUsed();
			CommandManager.Instance.SendScoutCommand();
			PlayerManager.Instance.player.SaveData();
			GoToBattleOhYeahh(true);
		}
	}

	public void ExecuteAttack()
	{
		controller.controller.AttackOrScoutExecuted();
		GoToBattleOhYeahh(false);
		PlayerManager.Instance.player.goals.PVP_Attack();
		GoalsManager.instance.RefreshGoals();
	}

	/// <summary>
	/// Fills the global PvP state that the battle scene reads. The level loads only when the
	/// loading panel invokes GoToMap.
	/// </summary>
	private void GoToBattleOhYeahh(bool scout)
	{
		GlobalVariables.PvP.MAP_NAME = _mapName;
		GlobalVariables.PvP.IS_ALLIANCE_WARS = true;
		GlobalVariables.PvP.LEVEL = _level;
		GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
		GlobalVariables.PvP.RANKING = ranking;
		GlobalVariables.PvP.PVP_MODE = (scout ? PvPMode.SCOUTING : PvPMode.ATTACKING);
		GlobalVariables.PvP.T = 0;
		GlobalVariables.PvP.U = 0;
		GlobalVariables.PvP.TROFIEZ = _trofiez;
		GlobalVariables.PvP.TROFIEZ_BET = trofiezBet;
		GlobalVariables.PvP.ARTIFACTS = 0;
		GlobalVariables.PvP.PIECES = 0;
		GlobalVariables.PvP.EXIT_TARGET = PvPExitTarget.ALLIANCE;
		GlobalVariables.Defense.GO_TO_ALLIANCES = true;
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		UILoadingPanelControl.instance.callback = GoToMap;
		UILoadingPanelControl.instance.showHide(true);
	}

	public void GoToMap()
	{
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}
}
