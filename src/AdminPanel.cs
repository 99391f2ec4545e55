/*
 * A debug and cheat panel. Start hides the debug-only objects and fills an identity label. Each
 * public method is a handler that changes player data, prefs, globals, the camera or server state
 * for testing. Most player changes go through PlayerManager.Instance.player and are followed by
 * SaveData, and resource changes also call MegaManager.Instance.UpdateTopBar so the top bar shows
 * the new values. StopTutorial resets local and server state, then a coroutine ends the tutorial
 * and returns to the menu after one second.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine.SceneManagement;
using Valteren.Util;

public class AdminPanel : MonoBehaviour {

	public RectTransform adminPanel;
	public GameObject adminPanelPrefab;
	public GameObject fpsPanel;

	public Text lblIdentifier;
    public Text VisualTapTxt;

	public GameObject[] toShowOnDebug;
	
	private VisualTapComponent _visualTap;

	/// <summary>
	/// Perspective field of view, saved when the main camera switches to orthographic and restored
	/// when it switches back.
	/// </summary>
	private float fov;

    void Start()
	{
		// Every debug-only object starts hidden, and unassigned slots in the array are skipped.
		foreach(GameObject g in toShowOnDebug)
		{
			if(g != null)g.SetActive(false);
		}

		// Fills the identity label for the scene the panel starts in; the level argument is not
		// read.
		OnLevelWasLoaded(0);
	}

	/// <summary>
	/// Labels made by the latest CreateTerrainInfo call; each call starts a new list.
	/// </summary>
	List<GameObject> terrainInfos;

	public void ShowRatePopup()
	{
		PopupManager.Instance.ShowRatePopup();
	}

	public void CreateTerrainInfo()
	{
		terrainInfos = new List<GameObject>();

		GameObject parent = GameObject.Find("TopCanvas");

		// Makes one label per grid cell over 30 columns of x and WORLD_HEIGHT rows of z, each
		// parented to TopCanvas. For i 3 and j 5 the label reads x3 and z5 on two lines and gets
		// world point (3, 0, 5).
		for(int i = 0; i < 30; i++)
		{
			for(int j = 0; j < GridControl.WORLD_HEIGHT; j++)
			{
				GameObject obj = Instantiate(Resources.Load<GameObject>("TerrarinXZ")) as GameObject;

				obj.transform.SetParent(parent.transform);
				obj.transform.localScale = Vector3.one * 0.9f;
				obj.transform.localRotation = Quaternion.Euler (Vector3.zero);

				obj.GetComponent<UIHang>().Init(new Vector3(i, 0f, j), "x"+i+"\n"+"z"+j);

				terrainInfos.Add(obj);
			}
		}
	}

	public InputField allianceName;
	public InputField alliancePLayerIcon;

	public void CreateAlliancePlayer()
	{
		// int.Parse throws on icon text that is not an integer. By then the alliance name is
		// already assigned, but saving and the request are skipped.
		PlayerManager.Instance.player.playerAllianceName = allianceName.text;
		PlayerManager.Instance.player.playerAllianceIcon = int.Parse(alliancePLayerIcon.text);
		PlayerManager.Instance.player.SaveData();

		NameUnique(null);
	}

	/// <summary>
	/// Posts the name and icon text from the input fields to player/settings, logging the response
	/// on success or the message on failure. The json argument is not read, which is why
	/// CreateAlliancePlayer can pass null.
	/// </summary>
	public void NameUnique(JSONClass json)
	{
		ObmelorDictionary<string, string> vars = Utils.CreateCommonDictionary("-1");

		vars.Add("name", allianceName.text);
		vars.Add("icon", alliancePLayerIcon.text);

		MegaManagerAlliance.Instance.StartCallService("player/settings", "POST", vars, SuccessCreating, CouldntCreate);
	}

	public void NameNotUniqe(string msg)
	{
		Debug.Log(msg);
	}

	public void SuccessCreating(JSONClass json)
	{
		Debug.Log(json.ToString());
	}

	public void CouldntCreate(string msg)
	{
		Debug.Log(msg);
	}

	public void GoToAllianceMyAlliance()
	{
		SceneManager.LoadScene ("AllianceScene");
	}

	void OnLevelWasLoaded (int level) 
	{
		// Here the local allianceName hides the InputField field of the same name. NULL is shown
		// when no manager or player exists yet.
		string allianceName = (PlayerManager.Instance == null || PlayerManager.Instance.player == null ? "NULL" : PlayerManager.Instance.player.playerAllianceName);
		string playerID = ConnectionManager.userID;
		// Three lines: alliance and user id, then release and OS, then device model and device
		// identifier.
		lblIdentifier.text = allianceName + " / " + playerID + "\n";
		lblIdentifier.text += Constants.Release + " / " + SystemInfo.operatingSystem + "\n";
		lblIdentifier.text += SystemInfo.deviceModel + " / " + ConnectionManager.DeviceIdentifier;
	}

	public void AdminPanelPressed () 
	{
		adminPanel.gameObject.SetActive (!adminPanel.gameObject.activeInHierarchy);
	}

	/// <summary>
	/// Builds a button from adminPanelPrefab under the panel and sets its Text child to text.
	/// Pressing it makes AdminPanelButton invoke callback.
	/// </summary>
	public void AddButton (string text, System.Action callback) 
	{
		GameObject a = ObjectsInstantiator.LoadObject(adminPanelPrefab);
		a.transform.SetParent (adminPanel.transform);
		a.transform.localScale = Vector3.one;
		a.transform.localPosition = Vector3.zero;
		a.transform.FindChild ("Text").GetComponent<Text> ().text = text;
		a.GetComponent<AdminPanelButton>().callback = callback;
	}

	//---------------------------------- FUNCTIONS TO TEST CODE --------------------------------

	public void Autofight ()
	{
		if(AutofightAIManager.instance != null)
		{
			AutofightAIManager.instance.Enable();
		}
	}

	public void ResetUser () 
	{
		// Clears the profile flag, the five mini tutorial flags and the defense editor saves, and
		// stops the next menu load from reading a checkpoint. It then resets the local player and
		// asks the server to reset the same user id.
		PlayerPrefs.DeleteKey("ProfileCreated");

		PlayerPrefs.DeleteKey("minitut_01");
		PlayerPrefs.DeleteKey("minitut_02");
		PlayerPrefs.DeleteKey("minitut_03");
		PlayerPrefs.DeleteKey("minitut_04");
		PlayerPrefs.DeleteKey("minitut_05");

		PlayerPrefs.DeleteKey ("allianceWarsPopupTipsKey");


		PlayerPrefs.DeleteKey("lastLevelShowedDefenses");
		PlayerPrefs.DeleteKey("defenseEditorSave");
		MainMenuStaticVariables.DONT_LOAD_CHECKPOINT = true;

		PlayerPrefs.DeleteKey("sessionNumber");
		PlayerPrefs.DeleteKey (ContextTutorials.DEFENSE.ToString());

		Player.ResetUser();

		CommandManager.Instance.SendAdminResetPlayer(ConnectionManager.userID);

		PlayerPrefs.DeleteKey("turretsDiscovered");

		PopupManager.Instance.ShowAlertPopup("WAIT", "WAAAAAIT", null, false, false);
	}

	public void AddResources () 
	{
		// Fills titanium and uranium to their storage maxima and passes the current credits back
		// unchanged.
		PlayerManager.Instance.player.SetResources(
			PlayerManager.Instance.player.GetMaximumTitaniumStorage ()
			,PlayerManager.Instance.player.GetMaximumUraniumStorage ()
			,PlayerManager.Instance.player.GetCredits(), true);
		MegaManager.Instance.UpdateTopBar();
	}

	public void AddResourcesSpecific (int amount) 
	{
		// Adds amount to titanium and uranium only; AddResources(int) makes the same call.
		PlayerManager.Instance.player.AddResources(
			amount
			,amount
			,0, true, "admin", "admin", false);
		MegaManager.Instance.UpdateTopBar();
	}

	public void Set0Resources () 
	{
		PlayerManager.Instance.player.SetResources(0, 0, PlayerManager.Instance.player.GetCredits(), true);
		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.UpdateTopBar();
	}

	public void UnlockBuildings()
	{	
		// Logs the time since startup in magenta rich text, then calls ShowVideo; no building data
		// is touched.
		Debug.LogFormat("<color=magenta>{0}</color>", Time.realtimeSinceStartup);
		SSonic.Instance.ShowVideo();
	}

	public void SetMinBuildingsLevel () 
	{
		// Sets six building types to level 1; ACADEMY is left as it is.
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.DEFENSE).currentLevel = 1;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE).currentLevel = 1;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_T).currentLevel = 1;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_U).currentLevel = 1;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.HANGAR).currentLevel = 1;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.MAIN_BASE).currentLevel = 1;
		PlayerManager.Instance.player.SaveData();
	}

	public void BuildingsLevel (int n) {
		// Adds n to seven building types with no clamp to maxLevel, so a level 8 academy with n =
		// 2 becomes level 10.
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ACADEMY).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.DEFENSE).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ALLIANCE).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_T).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_U).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.HANGAR).currentLevel += n;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.MAIN_BASE).currentLevel += n;
		PlayerManager.Instance.player.SaveData();
	}

	public void UnlockAllPilots () 
	{
		foreach(string p in GameDataManager.Instance.pilots.Keys)
		{
			// Saves after each pilot, so data is written once per entry in the pilots table.
			PlayerManager.Instance.player.AddPilot(GameDataManager.Instance.pilots[p]);
			PlayerManager.Instance.player.SaveData();
		}
	}

	public void FPSPressed () 
	{
		fpsPanel.SetActive (!fpsPanel.activeSelf);
	}

	public void UnlockAllSkills () 
	{
		foreach(KeyValuePair<string, PlayerPilot> p in PlayerManager.Instance.player.pilots)
		{
			p.Value.UnlockAllSkills();
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void speedUpExtractors () {
		// Each call adds another 200 to the global extractor speed-up, and nothing here lowers it.
		GlobalVariables.SPEED_UP_EXTRACTORS += 200f;
	}

	public void SwitchConsole () 
	{
		MegaManager.Instance.SwitchConsole();
	}

	public void SetEnvInt () 
	{
		ConnectionManager.Instance.SetEnvironment("INT");
	}

	public void SetEnvPre () 
	{
		ConnectionManager.Instance.SetEnvironment("PRE");
	}

	public void SetEnvProd () 
	{
	}

	public void MakeCrash_DontDoItInHome_Kids () 
	{
		GameObject itself = Resources.Load<GameObject>("turrets/models/Md_Defense_Mortar");
		// The condition tests a value that the loop body never changes. Once the prefab loads, the
		// loop keeps instantiating copies without end.
		while(itself != null)
		{
			ObjectsInstantiator.LoadObject(itself);
		}
	}

	public void AllBuildingsLevel9 () 
	{
		// Sets six building types to level 9; ALLIANCE is not among them.
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.ACADEMY).currentLevel = 9;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.DEFENSE).currentLevel = 9;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_T).currentLevel = 9;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.EXTRACTOR_U).currentLevel = 9;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.HANGAR).currentLevel = 9;
		PlayerManager.Instance.player.GetBuildingByBuildingType (BuildingType.MAIN_BASE).currentLevel = 9;
		PlayerManager.Instance.player.SaveData();
	}

	public void UnlockRanged () 
	{
		PlayerManager.Instance.player.allowedClasses.Add(TitanClass.RANGED);
		PlayerManager.Instance.player.SaveData();
	}

	public void UnlockSupport () 
	{
		PlayerManager.Instance.player.allowedClasses.Add(TitanClass.SUPPORT);
		PlayerManager.Instance.player.SaveData();
	}

	public void ForgeSelected () 
	{
	}

	public void CreditsTo0 () 
	{
		// Keeps titanium and uranium and zeroes the third resource, the one AddResources() fills
		// from GetCredits. Set0BlackCoins makes the same change.
		PlayerManager.Instance.player.SetResources(PlayerManager.Instance.player.GetTitanium(), PlayerManager.Instance.player.GetUranium(), 0, true);
		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.UpdateTopBar();
	}

	public void AllSkilltoLevel99 () 
	{
		foreach(KeyValuePair<string, PlayerPilot> p in PlayerManager.Instance.player.pilots)
		{
			p.Value.AllSkillsToLevel(99);
		}
		PlayerManager.Instance.player.SaveData();
	}

	public void Give30Pieces () 
	{
		for(int i = 0; i < 30; i++)
		{
			// foundPos is passed by reference for AddTitanPart to set, but its value is not
			// checked afterwards.
			PlayerTitanPart part = RandomPartCreator.GetRandomTitanPartAdmin();
			bool foundPos = false;
			PlayerManager.Instance.player.AddTitanPart(part, ref foundPos);
		}
		PlayerManager.Instance.player.SaveData();
    }

	public void Give50Artifacts()
	{
		for(int i = 0; i < 50; i++)
		{
			// The int overload of Random.Range excludes its upper bound, so indices 0 through 19
			// are cast to ArtifactRarity.
			Artifact art = Artifact.GetArtifactBasedOnIndex(Random.Range(0, 20));
            PlayerManager.Instance.player.AddArtifact(art, 1);
		}
		PlayerManager.Instance.player.SaveData();
    }

	public void UnlockAllRuins () {
		GlobalVariables.Map.UNLOCK_ALL_RUINS = true;
	}

	public void InvincibliPressed () {
		GlobalVariables.Cheat.INVINCIBIL = !GlobalVariables.Cheat.INVINCIBIL;
	}

	public void ClonePlayers () {
		SceneManager.LoadScene("ClonePlayer");
	}

	public void Close () 
	{
		adminPanel.gameObject.SetActive (false);
	}

	public void AddCredits(int c){
		PlayerManager.Instance.player.AddResources(0, 0, c, true, "admin", "admin", false);
		MegaManager.Instance.UpdateTopBar();
	}
	
	public void AddResources(int n){
		PlayerManager.Instance.player.AddResources(n, n, 0, true, "admin", "admin", false);
		MegaManager.Instance.UpdateTopBar();
	}
	
	public void AllTitansDestroyed () 
	{
		List<string> titanToDestroy = new List<string>();
		// Sets every owned titan's armor to 0 without saving player data.
		foreach(Titan t in PlayerManager.Instance.player.titans.Values){
			t.armor = 0;
		}
	}
	
	public void TwoPointFiveDBattleViewMode()
	{
		// Acts only while a battle manager exists. It switches the main camera between perspective
		// and an orthographic size of 6.5, saving the field of view before leaving perspective and
		// restoring it on return.
		if(MegaManagerBattle.instance != null)
		{			
			if(Camera.main.orthographic == true)
			{
				Camera.main.orthographic = false;
				Camera.main.fieldOfView = fov;
			}
			else
			{
				fov = Camera.main.fieldOfView;
				Camera.main.orthographic = true;
				Camera.main.orthographicSize = 6.5f;
			}
		}
	}
	
	public void TitansSemiDestroyed(){
		string titanId = string.Empty;
		// Takes the first key the dictionary enumerates, zeroes every titan's armor, then gives
		// that one titan armor 1. With no titans the id stays empty and nothing is set to 1.
		foreach(string k in PlayerManager.Instance.player.titans.Keys){
			titanId = k;
			break;
		}
		foreach(Titan t in PlayerManager.Instance.player.titans.Values){
			t.armor = 0;
		}
		if(titanId != string.Empty){
			PlayerManager.Instance.player.titans[titanId].armor = 1;
		}
	}	
	
	public void Set0BlackCoins()
	{
		PlayerManager.Instance.player.SetResources(
			PlayerManager.Instance.player.GetTitanium()
			,PlayerManager.Instance.player.GetUranium()
			,0, true);
		PlayerManager.Instance.player.SaveData();
		MegaManager.Instance.UpdateTopBar();
	}

	public void DisableCommandError () 
	{
		// Suppresses command errors on the connection; no handler here turns them back on.
		ConnectionManager.Instance.dontShowCommandErrors = true;
	}

	public void StopTutorial () 
	{
		// Normal time scale must come first, because the WaitForSeconds in PleaseWait uses scaled
		// time and would not finish while time is stopped.
		Time.timeScale = 1f;
		PlayerPrefs.DeleteKey("minitut_01");
		PlayerPrefs.DeleteKey("minitut_02");
		PlayerPrefs.DeleteKey("minitut_03");
		PlayerPrefs.DeleteKey("minitut_04");
		PlayerPrefs.DeleteKey("minitut_05");
		PlayerPrefs.DeleteKey("lastLevelShowedDefenses");
		PlayerPrefs.DeleteKey("defenseEditorSave");

		// Resets the player on the server and marks the tutorial passed locally. It then rebuilds
		// the initial player and saves it with SaveDataWait before the coroutine starts.
		CommandManager.Instance.SendAdminResetPlayer(ConnectionManager.userID);

		PlayerPrefs.SetString("tutorialPassed", "1");

		PlayerManager.Instance.SetInitPlayer();
		PlayerManager.Instance.player.SaveDataWait();

		StartCoroutine(PleaseWait());
	}

	private System.Collections.IEnumerator PleaseWait()
	{
		// Shows the alert and ends the tutorial, waits one scaled second, and returns to the menu.
		// Only after that does it write PlayerPrefs to disk.
		PopupManager.Instance.ShowAlertPopup("Please wait 1 second...", "In polish: Prosze poczekac 1 sekunde...", null, false, false);
		TutorialManager.instance.ForceEndTutorial();
		yield return new WaitForSeconds(1f);
		ConnectionManager.Instance.BackToMenu();

		PlayerPrefs.Save();
	}

    public void ToggleVisualTouch()
    {
        // The VisualTapComponent is added and set up with the panel only on the first call. Later
        // calls just toggle its enabled flag, and the label names the next action.
        if (null == _visualTap)
        {
            _visualTap = gameObject.AddComponent<VisualTapComponent>();
            _visualTap.Setup(adminPanel);
        }
        else
        {
            _visualTap.enabled = !_visualTap.enabled;
        }

        VisualTapTxt.text = _visualTap.enabled ? "Hide VisualTap\n[because it sounds cool]" : "Show VisualTap\n[because it sounds cool]";
    }
}
