/*
 * Fills one opponent entry in a PvP list from the opponent's player JSON and map JSON, working out
 * the loot, the trophy stakes and the map to load. Init caches these values in fields.
 * ScoutPressed and AttackPressed do nothing while a context tutorial is active; otherwise they
 * copy the cached values into GlobalVariables.PvP through GoToBattleOhYeahh and show the loading
 * panel, whose callback goToMap loads the BattleEditor scene. Init must run before either button
 * is used.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class PVPOponentColony : MonoBehaviour
{
    public Text lblName;
	public Text lblTrofiesz;

	public JSONClass playerData;
	public JSONClass mapData;

	public Text lblTitanium;
	public Text lblUranium;
	public Text lblWin;
	public Text lblLose;
    public Image imgPlayerIcon;
	
	private string _mapName;
	private int _level;
	private EnemyPlayer enemyPlayer;
	private string  ranking;
	private string rankingMode;
	private int _artifactsNum;
	private int _piecesNum;
	private int _t;
	private int _u;
	private int _trofiez;
	private TrophiesData _trofiez_bet;

	private int _enemyId;

	private void OnDestroy()
	{
		_trofiez_bet = null;
		enemyPlayer = null;
        lblName = null;
        playerData = null;
        mapData = null;
        lblTitanium = null;
        lblUranium = null;
        lblWin = null;
        lblLose = null;
	}
	
	public void Init(JSONClass objP, JSONClass objMap, string aRanking, int myTrophies)
	{	
		playerData = objP;
        // The map's name arrives URL-escaped and is unescaped for display. The raw value goes to
        // enemyPlayer.pvpName, while the unescaped label text becomes ENEMY_PLAYER_NAME.
        lblName.text = WWW.UnEscapeURL(objMap["name"].Value);
		
		mapData = objMap;
		ranking = aRanking;
        imgPlayerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(objMap["icon"].AsInt);
		
		if(mapData.ContainsKey("map") && !string.IsNullOrEmpty(mapData["map"].Value))
		{
			// A saved map is addressed as playerId/mapName, so player 42 with map "base" gives
			// "42/base".
			_mapName = mapData["player"].AsInt+"/" + mapData["map"].Value;
		}
		else //if not done something go to first default map
		{
			// Opponents without a map get one of three default maps, chosen by player id modulo 3.
			// For example, id 7 gives 1, which selects PVP_DEFAULT_MAP_1.
			int a = mapData["player"].AsInt % 3;
			switch (a)
			{
				case 0:
					_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_0).Value; break;
				case 1:
					_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_1).Value; break;
				case 2:
					_mapName = GameDataManager.Instance.GetGlobal(GLOBAL.PVP_DEFAULT_MAP_2).Value; break;
			}
		}
		
		_enemyId = mapData["player"].AsInt;
		// Unlike the AsInt reads around it, int.Parse throws a FormatException if the defense
		// level is not a plain integer.
		_level = int.Parse(objP["buildings"].AsObject["defense"].AsObject["level"].Value);
		
		float t = objP["resources"].AsObject["t"].AsFloat;
		float u = objP["resources"].AsObject["u"].AsFloat;
		
		int hq_level_actual = objP["buildings"].AsObject["main_base"].AsObject["level"].AsInt;
		int lvl_player = PlayerManager.Instance.player.GetBuildingLevelByBuildingType(BuildingType.MAIN_BASE);
		// The reward row is chosen by how many main base levels the local player is above the
		// opponent, so 8 against 6 selects pvpEndData[2]. Its t and u factors scale the opponent's
		// stored resources, and it also supplies the artifact and piece counts.
		PVPEndData endData = GameDataManager.Instance.pvpEndData[lvl_player - hq_level_actual];
		
		t *= endData.t;
		u *= endData.u;
		
		// The fields keep the rounded integers for the battle, and the labels show Mathf.Round of
		// the same floats, so the shown and stored amounts match.
		_t = Mathf.RoundToInt(t);
		_u = Mathf.RoundToInt(u);
		
		_artifactsNum = endData.artifacts;
		_piecesNum = endData.pieces;
		
		lblUranium.text = Tools.GetFormatedNumberString(Mathf.Round(u));
		lblTitanium.text = Tools.GetFormatedNumberString(Mathf.Round(t));
		
		int trofiez = Mathf.RoundToInt(objMap["trophies"].AsFloat);
		
		_trofiez = trofiez;
		lblTrofiesz.text = trofiez.ToString();
		
		// GetTrophies gives the win and loss stakes for the two trophy counts. When it returns
		// null, a default is built: against an opponent with fewer trophies it uses the minimum
		// win and maximum loss, otherwise the maximum win and minimum loss. Equal counts take the
		// second branch.
		var trofiesData = GameDataManager.Instance.GetTrophies(myTrophies, trofiez);
		_trofiez_bet = trofiesData;
		
		if(trofiesData == null)//default
		{
			if(myTrophies > trofiez)
				_trofiez_bet = trofiesData = new TrophiesData(GameDataManager.Instance.rankingWinMin,GameDataManager.Instance.rankingLoseMax);
			else
				_trofiez_bet = trofiesData = new TrophiesData(GameDataManager.Instance.rankingWinMax,GameDataManager.Instance.rankingLoseMin);
		}
		
		lblWin.text = Tools.GetFormatedNumberString(trofiesData.win);
		// The loss stake is passed negated, so a lose value of 12 is formatted from -12.
		lblLose.text = Tools.GetFormatedNumberString(-1 * trofiesData.lose);
		
		enemyPlayer = new EnemyPlayer (objP);
		// The UID is the player id as a string, the same value later stored as ENEMY_USER_ID.
		enemyPlayer.UID = mapData["player"].Value;
		enemyPlayer.pvpName = objMap["name"].Value;
	}
	
	public void ScoutPressed()
	{
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
		{
			return;
		}
		int actualTimestamp = Utils.GetTimestamp();
		DefenseBuilding defenseBuilding = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		// Scout points build up at one per time2point since the defense building's startTs and are
		// capped at maxPoints. For example, 250 elapsed with a time2point of 100 gives 2.
		int points = Mathf.FloorToInt((float)(actualTimestamp - defenseBuilding.startTs) / (float)GameDataManager.Instance.scoutsPointData.time2point);
		points = Mathf.Min(points, GameDataManager.Instance.scoutsPointData.maxPoints);
		
		if(points == 0)
		{
			//No hay suficiente, mostramos el pop up
			PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_pvp_no_points_title"), LocalizationManager.Instance.GetText("tid_pvp_no_points_desc"));
			return;
		}
		
		// Spending the scout point is recorded on the building, sent as a command and saved before
		// the battle setup starts.
		defenseBuilding.ScoutUsed();
		CommandManager.Instance.SendScoutCommand();
		PlayerManager.Instance.player.SaveData();
		
		GoToBattleOhYeahh(true);
	}
	
	public void AttackPressed()
	{
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
		{
			return;
		}
		// The battle state is set up first, and then the attack counts toward the PVP attack goal.
		// The scene itself loads later through the loading panel callback.
		GoToBattleOhYeahh(false);
		PlayerManager.Instance.player.goals.PVP_Attack();
		GoalsManager.instance.RefreshGoals();
	}
	
	private void GoToBattleOhYeahh(bool scout)
	{
        GlobalVariables.PvP.MAP_NAME = _mapName;
        GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
        GlobalVariables.PvP.LEVEL = _level;
        GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
        GlobalVariables.PvP.ENEMY_PLAYER_NAME = lblName.text; // since it has an strange coding, the name is processed
        GlobalVariables.PvP.ENEMY_USER_ID = _enemyId.ToString();
        GlobalVariables.PvP.RANKING = ranking;
        // Attacks from this list use PvPMode.REVENGE; only scouting uses SCOUT.
        GlobalVariables.PvP.PVP_MODE = scout ? PvPMode.SCOUT : PvPMode.REVENGE;
        GlobalVariables.PvP.T = _t;
        GlobalVariables.PvP.U = _u;
        GlobalVariables.PvP.TROFIEZ = _trofiez;
        GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;
        GlobalVariables.PvP.ARTIFACTS = _artifactsNum;
        GlobalVariables.PvP.PIECES = _piecesNum;
        // Both flags keep the loading panel up across the scene load, and goToMap is registered as
        // the panel's callback.
        UILoadingPanelControl.SHOW_ON_LOAD = true;
        UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
        UILoadingPanelControl.instance.callback = new UILoadingPanelControl.CallBack(goToMap);
        UILoadingPanelControl.instance.showHide(true);
	}
	
	public void goToMap()
	{
		SoundManager.instance.CallBeforeLoadLevel();
		ConnectionManager.Instance.LoadLevelWithIndicator("BattleEditor");
	}
}
