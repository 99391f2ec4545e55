/*
 * Shows one battle log entry and drives the revenge attack that starts from it. Init reads the
 * entry's JSON to fill the row, pick the opponent's map and work out the trophies at stake.
 * Revenge shows the loading panel and queues GetOponent, which asks the PvP service for the
 * opponent. Its success handler refreshes trophies, ranking and map, then ContinueGettingMap
 * fetches the attacker's base. CallWhenSuccess parses that base and calls GoToBattleOhYeahh, which
 * writes the battle setup into GlobalVariables.PvP and loads the battle scene. Either failure
 * handler only logs and hides the loading panel.
 */
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class BattleLogSlot : MonoBehaviour {
	public Image playerIcon;
	public Text lblTrophies;
	public Text lblName;
	public Text lblResultTrophies;
	public Text lblResult;
	public Text lblTs;

	public Button btnRevenge;
	
	public MessagesBattleLogPanel controller;
	public JSONClass data;
	/// <summary>
	/// True when the current user attacked in this entry; the panel's attack and defense toggles
	/// filter on it.
	/// </summary>
	public bool attacker;
	
	string _mapName;
	int _level;
	EnemyPlayer enemyPlayer;
	string ranking;
	
	int _artifactsNum;
	int _piecesNum;
	int _t;
	int _u;
	int _trofiez;
	TrophiesData _trofiez_bet;

	int _enemyId;
	
	int _myTrofiez;

	private void OnDestroy() {
		lblTrophies = null;
		lblName = null;
		lblResultTrophies = null;
		lblResult = null;
		lblTs = null;
		controller = null;
		data = null;
		enemyPlayer = null;
		_trofiez_bet = null;
		CleanUpUtils.CleanUp(ref btnRevenge);
		CleanUpUtils.CleanUp(ref playerIcon);
	}

	public void Init(int aPosition, JSONClass obj, MessagesBattleLogPanel aController, int myTrophies, string aRanking) {
		data = obj;
		controller = aController;

		ranking = aRanking;
		_myTrofiez = myTrophies;

		// Uses the attacker's own map when the entry names one, stored as "<attacker id>/<map>".
		// Otherwise one of three default maps is chosen by attacker id modulo 3; for example, id
		// 14 gives 2 and PVP_DEFAULT_MAP_2. A negative id gives a negative remainder that matches
		// no case, leaving _mapName as it was.
		if (obj ["attacker"].AsObject.ContainsKey ("map")	&& !string.IsNullOrEmpty(obj ["attacker"].AsObject["map"].Value)) {
			_mapName = obj ["attacker"].AsObject["id"].Value + "/" + obj ["attacker"].AsObject["map"].Value;
		} else {
			int maxMaps = 3;
			int mapIndex = obj ["attacker"].AsObject["id"].AsInt % maxMaps;
			switch (mapIndex) {
			case 0:
				_mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_0).Value;
				break;
			case 1:
				_mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_1).Value;
				break;
			case 2:
				_mapName =  GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_2).Value;
				break;
			}

		}

		attacker = obj["attacker"].AsObject["id"].Value == ConnectionManager.userID;

		_enemyId = obj["attacker"].AsObject["id"].AsInt;
		// Icon and trophies come from whichever side is not the current user.
		playerIcon.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon( attacker ? obj["defender"].AsObject["icon"].AsInt : obj["attacker"].AsObject["icon"].AsInt);
		_trofiez = attacker ? obj["defender"].AsObject["trophies"].AsInt : obj["attacker"].AsObject["trophies"].AsInt;
		lblTrophies.text = _trofiez.ToString();
		lblName.text = WWW.UnEscapeURL(obj["name"].Value);
		// This replaces the unescaped name set just above, so the label shows the opponent's name
		// from the entry.
		lblName.text = attacker ? obj["defender"].AsObject["name"].Value : obj["attacker"].AsObject["name"].Value;
		lblTs.text = CustomTime.GetFormatedTimestamp(obj ["ts"].AsInt);
		
		// Revenge is offered only when the current user was not the attacker.
		btnRevenge.gameObject.SetActive(!attacker);
		
		// playerId and iconId hold the opponent's values, which InfoPressed and GetOponent use.
		playerId = attacker ? obj["defender"].AsObject["id"].AsInt : obj["attacker"].AsObject["id"].AsInt;
		iconId = attacker ? obj["defender"].AsObject["icon"].AsInt : obj["attacker"].AsObject["icon"].AsInt;
		
		if(obj["result"].Value == "win")
		{
			lblResult.text = LocalizationManager.Instance.GetText("tid_battle_log_win");
			lblResult.color = Color.green;
		}
		else
		{
			lblResult.text = LocalizationManager.Instance.GetText("tid_battle_log_lose");
			lblResult.color = Color.red;
		}

		// Shows the entry's global trophy change, or "0" when the entry has no trophies key.
		lblResultTrophies.text = obj.ContainsKey("trophies") && obj["trophies"].AsObject != null ? obj["trophies"].AsObject["global"].AsInt.ToString() : "0";
		
		int enemy = _trofiez;
		
		// When the game data gives no bet for this pair, a fallback is built from the ranking
		// bounds. Having more trophies than the opponent uses rankingWinMin and rankingLoseMax;
		// equal or fewer uses rankingWinMax and rankingLoseMin.
		_trofiez_bet = GameDataManager.Instance.GetTrophies(_myTrofiez, enemy);

		
		if (_trofiez_bet == null) {
			if(myTrophies > enemy)
				_trofiez_bet = new TrophiesData(GameDataManager.Instance.rankingWinMin, GameDataManager.Instance.rankingLoseMax);
			else
				_trofiez_bet = new TrophiesData(GameDataManager.Instance.rankingWinMax, GameDataManager.Instance.rankingLoseMin);
		}
		
		
	}

	public void InfoPressed()
	{
		PopupManager.Instance.ShowOffTooltip(playerId, iconId);
	}

	public void RevengePressed()
	{
		// The opponent request starts only when the loading panel calls back GetOponent.
		UILoadingPanelControl.instance.showHide(true);
		UILoadingPanelControl.instance.callback = GetOponent;
	}

	private int playerId;
	private int iconId;
	private void GetOponent()
	{
		// Adds the opponent's id to the common request parameters for the pvp/opponent GET.
		var commonParam = Utils.CreateCommonDictionary("-1");
		commonParam.Add ("opponent", playerId.ToString ());

		PVPCommunicationManager.Instance.StartCallService ("pvp/opponent", "GET", commonParam, CallWhenSuccessOponent, CallWhenFailOponent);
	}
	
	public void CallWhenSuccessOponent(JSONClass objP)
	{
		Debug.Log (objP.ToString ());

		// The bet is recomputed from the trophies in the response's data, while _trofiez takes the
		// opponent's own trophies.
		int enemy = objP ["data"].AsObject ["trophies"].AsInt;
		_trofiez_bet = GameDataManager.Instance.GetTrophies (_myTrofiez, enemy);

		_trofiez = objP ["data"].AsObject ["opponent"].AsObject ["trophies"].AsInt;
		
		ranking = objP ["data"].AsObject ["ranking"].Value;

		// The map choice mirrors Init but keys on playerId, the opponent, instead of the entry's
		// attacker id.
		if (!string.IsNullOrEmpty(objP["data"].AsObject["opponent"].AsObject["map"].Value)) {
			_mapName = playerId + "/" + objP["data"].AsObject["opponent"].AsObject["map"].Value;
		} else {
			int maxMaps = 3;
			int tmpPlayerId = playerId % maxMaps;
			switch (tmpPlayerId) {
			case 0:
				_mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_0).Value;
				break;
			case 1:
				_mapName = GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_1).Value;
				break;
			case 2:
				_mapName =  GameDataManager.Instance.GetGlobal (GLOBAL.PVP_DEFAULT_MAP_2).Value;
				break;
			}
			
		}

		ContinueGettingMap ();
		
	}
	
	public void CallWhenFailOponent(string data)
	{
		Debug.Log ("Fail: " + data);
		UILoadingPanelControl.instance.showHide(false);
	}

	private void ContinueGettingMap ()
	{
		// Fetches the base of the entry's attacker using its id and data values.
		PVPCommunicationManager.Instance.StartGetPlayerInfo (data ["attacker"].AsObject ["id"].Value, data ["attacker"].AsObject ["data"].Value, CallWhenSuccess, CallWhenFail);
	}

	public void CallWhenSuccess(string datas)
	{
		JSONClass objResponse = JSON.Parse(datas).AsObject;
		EnemyPlayer enemyPlayer = new EnemyPlayer (objResponse);
		enemyPlayer.UID = data ["attacker"].AsObject ["id"].Value;
		// int.Parse throws if the defense level is missing or not a number.
		_level = int.Parse (objResponse ["buildings"].AsObject ["defense"].AsObject ["level"].Value);

		GoToBattleOhYeahh(_level, enemyPlayer);
	}
	
	public void CallWhenFail(string data)
	{
		Debug.Log ("Fail: " + data);
		UILoadingPanelControl.instance.showHide(false);
	}
	
	
	void GoToBattleOhYeahh(int level, EnemyPlayer enemyPlayer)
	{
		float t = enemyPlayer.GetTitanium ();
		float u = enemyPlayer.GetUranium ();
		
		int enemy_Main_Base_Level = enemyPlayer.GetBuildingLevelByBuildingType (BuildingType.MAIN_BASE);
		int player_Main_Base_Level = PlayerManager.Instance.player.GetBuildingLevelByBuildingType (BuildingType.MAIN_BASE);
		
		// The reward row is looked up by the player's main base level minus the enemy's; for
		// example, 5 and 3 give 2. pvpEndData needs an entry for that difference, which is
		// negative when the enemy's base is higher.
		PVPEndData pvpEndData = GameDataManager.Instance.pvpEndData[player_Main_Base_Level - enemy_Main_Base_Level];
		
		
		// Scales the enemy's titanium and uranium by the row's factors and rounds them; for
		// example, 1000 titanium at factor 0.15 gives 150.
		t = t * pvpEndData.t;
		u = u * pvpEndData.u;
		
		_t = Mathf.RoundToInt(t);
		_u = Mathf.RoundToInt(u);
		
		_artifactsNum = pvpEndData.artifacts;
		_piecesNum = pvpEndData.pieces;
		
		
		// The battle scene receives the whole setup through these static fields, and PVP_MODE
		// marks it as a revenge attack.
		GlobalVariables.PvP.T = _t;
		GlobalVariables.PvP.U = _u;
		GlobalVariables.PvP.TROFIEZ = _trofiez;
		GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;
		GlobalVariables.PvP.ARTIFACTS = _artifactsNum;
		GlobalVariables.PvP.PIECES = _piecesNum;
		GlobalVariables.PvP.MAP_NAME = _mapName;
		GlobalVariables.PvP.IS_ALLIANCE_WARS = false;
		GlobalVariables.PvP.LEVEL = level;
		GlobalVariables.PvP.ENEMY_PLAYER = enemyPlayer;
		GlobalVariables.PvP.ENEMY_PLAYER_NAME = lblName.text;
		GlobalVariables.PvP.ENEMY_USER_ID = _enemyId.ToString();
		GlobalVariables.PvP.RANKING =  ranking;

		GlobalVariables.PvP.PVP_MODE = PvPMode.ATTACK_BATTLE_REVANGE;
		
		
		//SHOW PANEL
		UILoadingPanelControl.SHOW_ON_LOAD = true;
		UILoadingPanelControl.DO_NOT_HIDE_ON_LOAD = true;
		GlobalVariables.PvP.TROFIEZ_BET = _trofiez_bet;
		goToMap ();
	}

	void goToMap()
	{
		// Lets the sound manager prepare before the BattleEditor scene is loaded.
		SoundManager.instance.CallBeforeLoadLevel ();
		ConnectionManager.Instance.LoadLevelWithIndicator ("BattleEditor");
	}

	public void BattleReportPressed()
	{
		// Builds the same attacker_defender_s key that ShowBattleReport looks up. A result built
		// from this entry is stored only when none is cached, so an existing result is kept.
		string k = string.Format(
			"{0}_{1}_{2}", 
			data["attacker"].AsObject["id"].Value,
			data["defender"].AsObject["id"].Value,
			data["data"].AsObject["s"].AsInt
		);
		
		if (!PlayerManager.Instance.player.battleResults.ContainsKey (k)) {
			PlayerManager.Instance.player.battleResults[k] = new PVPResultData(data);
		}

		controller.ShowBattleReport(data);
	}
}
