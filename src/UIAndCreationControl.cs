/*
 * An in-game level editor drawn with Unity's immediate-mode GUI: a row of five toolbar buttons
 * each opens one draggable window, and every open window is redrawn on each GUI event. The slot
 * and obstacle windows place new objects at the ground point under the screen centre and point the
 * camera at them. The save/load window saves, loads or uploads scenario JSON through
 * SaveLoadManager, while the timer window writes GlobalVariables.TIME_TO_LOOSE. A static instance
 * is set in Awake, and an info window can be shown and hidden by other code through
 * createInfoWindow and closeInfoWindow.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using NativeToolboxLib;
using System.Linq;

public class UIAndCreationControl : MonoBehaviour { 
	/// <summary>
	/// Read by the _fileName initializer when the component is created, so a later change does not
	/// reach an already created editor.
	/// </summary>
	public static string CURRENT_LOADED_LEVEL="test";

	Rect _windowRect= new Rect(100, 100, 400, 400);
	
	bool _showWindow = false;
	
	Rect _windowRectSaveLoadSceario= new Rect (100, 100, 400, 500);
	
	bool _showWindowSaveLoadSceario = false;
	
	/// <summary>
	/// Text in the save/load name box; Load, Save and Send all use it as typed, and clicking a
	/// listed save copies that name in here.
	/// </summary>
	string _fileName = CURRENT_LOADED_LEVEL;
	
	/// <summary>
	/// Filled only when the Save/Load toolbar button is clicked and after each save, so the window
	/// never draws before the list exists.
	/// </summary>
	List<string> _namesOfFilesSavedScenarios;
	
	Rect _windowRectInfo= new Rect(200, 200, 200, 100);
	
	bool _showWindowInfo = false;
	
	string _infoForInfoWindow = string.Empty;
	
	Rect _windowRectTime= new Rect(200, 100, 200, 200);
	
	bool _showWindowTime = false;
	
	string _timerSetingString = "30";
	// OBSTACLES CONTROL WINDOW
	Rect _windowRectObstacles= new Rect(200, 100, 500, 500);
	
	bool _showWindowObstacles = false;
	
	float _rotationOfObstacles= 0;
	
	/// <summary>
	/// Stays 0 until the obstacles window first parses "100" from the scale text.
	/// </summary>
	float _scaleOfObstacles;
	
	string _rotationOfObstaclesString = "0";
	
	string _scaleOfObstaclesString = "100";
	//UNWAKABLE
	bool _inPaintUnwakablesMode = true;
	// SLOT
	Rect _windowRectSlotsPrefabs= new Rect(200, 100, 500, 500);
	
	bool _showWindowSlotsPrefabs = false;
	
	int _slotWidth;
	
	int _slotHeight;
	
	string _widthOfSlot = "16";
	
	string _heightOfSlot = "6";

	public static UIAndCreationControl instance;

	public GameObject slotPrefab;


	public GameObject selectionPlanePrefab;

	public GameObject rangePlanePrefab;



	public GameObject tileDragAndDropPlanePrefab;

	public GameObject unwalkablePrefab;
	

	public GameObject towersAreaPrefab;

	public bool lockGroundSlots = false;


	public bool manuallyMoveCamera= false;

	bool _tilePerfect = true;
	
	/// <summary>
	/// Prefab references are cleared, and the static instance is reset only when it still points to
	/// this component, so a newer editor that took over in Awake is left in place.
	/// </summary>
	void OnDestroy() {
		this.slotPrefab = null;
		
		this.selectionPlanePrefab = null;
		
		this.rangePlanePrefab = null;
		

		this.tileDragAndDropPlanePrefab = null;
		
		this.unwalkablePrefab = null;
		

		this.towersAreaPrefab = null;

		CleanUpUtils.CleanUp(ref this._namesOfFilesSavedScenarios);

		if( object.ReferenceEquals(instance, this) ) {
			instance = null;
		}
	}
	void Awake() {
		instance = this;
	}
	// The editor's buttons that open its windows, and each open window.
	void OnGUI() {
		// Each toolbar button only raises a flag; the windows themselves are drawn further down in
		// the same OnGUI pass.
		if (GUI.Button(new Rect(10, 10, 100, 30), "Slot"))
			_showWindow = true;
		if (GUI.Button(new Rect(110, 10, 100, 30), "Save/Load")) {
			// The list of saved names is read here, before the window is shown, which is why the
			// window can loop over it without a null check.
			_namesOfFilesSavedScenarios = SaveLoadManager.getAllScenariosSavesFileNames();
			_showWindowSaveLoadSceario = true;
		}
		if (GUI.Button(new Rect(210, 10, 100, 30), "Timer"))
			_showWindowTime = true;
		if (GUI.Button(new Rect(310, 10, 100, 30), "Obstacles"))
			_showWindowObstacles = true;
		if (GUI.Button(new Rect(410, 10, 100, 30), "Slots"))
			_showWindowSlotsPrefabs = true;
		// Window ids 0 to 5 are distinct, so Unity keeps each window's position and focus
		// separately.
		if (_showWindow)
			_windowRect = GUI.Window(0, _windowRect, doMyWindow, "Slot");
		if (_showWindowSaveLoadSceario)
			_windowRectSaveLoadSceario = GUI.Window(1, _windowRectSaveLoadSceario, doMyWindowSaveLoadSceario, "Save/Load");
		if (_showWindowTime)
			_windowRectTime = GUI.Window(2, _windowRectTime, doMyWindowTime, "Timer");
		if (_showWindowObstacles)
			_windowRectObstacles = GUI.Window(3, _windowRectObstacles, doMyWindowObstacles, "Obstacles");
		if (_showWindowSlotsPrefabs)
			_windowRectSlotsPrefabs = GUI.Window(4, _windowRectSlotsPrefabs, doMyWindowSlotsPrefabs, "Slots");
		if (_showWindowInfo)
			_windowRectInfo = GUI.Window(5, _windowRectInfo, doMyWindowInfo, "Info");
	}
	/// <summary>
	/// Sends the JSON as the "data" form field, with "_method" set to PUT, to the upload address
	/// followed by the map name without ".json", and logs the response text once the request
	/// finishes.
	/// </summary>
	IEnumerator PostTheDefenseScenario (string json, string mapname) {
		WWWForm form = new WWWForm();
		form.AddField("data", json );
		form.AddField("_method", "PUT");
		string url = "https://toolbox.example/map-upload/tw/" + mapname.Replace(".json","");
		Debug.Log("Sending Editor Map to " + url + " ...");
		WWW www = new WWW(url, form);
		yield return www;   
		Debug.Log(www.text);
		www.Dispose();
	}
	
	/// <summary>
	/// to upload current scenario to Server
	/// </summary>
	void SendLevel(string fileName) {
		// Nothing is sent from the defense editor or while play mode is on.
		if ( !GridControl.instance.isDefenseEditor ) {
			if ( !GlobalVariables.IN_PLAY_MODE ) {
				string rawFileName = fileName.Replace (".json", string.Empty);
				
				// A plain name on this list returns early, so these numbered saves are reached
				// only through a "boss" file name.
				switch (rawFileName) {
				case "4":
				case "9":
				case "18":
				case "27":
				case "36":
				case "45":
				case "54":
				case "63":
				case "72":
				case "81":
				case "90":
				case "99":
				case "108":
				case "117":
				case "126":
					return;
				}
				// Example: "boss3.json" parses to 3, becomes "18", and loads
				// "ScenariosSaves/18.json", which is sent under the name "18". If the number does
				// not parse, num is 0, no case matches and the name is used unchanged.
				if ( fileName.Contains("boss")) {
					int num;
					int.TryParse(fileName.Replace("boss", string.Empty).Replace(".json", string.Empty), out num);
					switch(num) {
					case 1:
						fileName = "4";
						break;
					case 2:
						fileName = "9";
						break;
					case 3:
						fileName = "18";
						break;
					case 4:
						fileName = "27";
						break;
					case 5:
						fileName = "36";
						break;
					case 6:
						fileName = "45";
						break;
					case 7:
						fileName = "54";
						break;
					case 8:
						fileName = "63";
						break;
					case 9:
						fileName = "72";						
						break;
					case 10:
						fileName = "81";						
						break;
					case 11:
						fileName = "90";						
						break;
					case 12:
						fileName = "99";						
						break;
					case 13:
						fileName = "108";										
						break;
					case 14:
						fileName = "117";										
						break;
					case 15:
						fileName = "126";										
						break;
					}
				}
				fileName = "ScenariosSaves/" + fileName;
				
				string json = SaveLoadManager.load (fileName.Contains(".json") ? fileName : fileName + ".json");
				StartCoroutine (PostTheDefenseScenario (json, fileName.Replace("ScenariosSaves/", string.Empty)));
			}
		}
	}
	
	/// <summary>
	/// Shows the info window and waits 0.1 s, so OnGUI can draw the message before the save runs.
	/// It then saves, reloads the scene when in play mode, refreshes the list of names and hides
	/// the message.
	/// </summary>
	IEnumerator waitBeforeLoadXml(string fileName) {
		
		createInfoWindow("Saving scenario. Please wait...");
		yield return new WaitForSeconds(0.1f);
		
		// Adds ".json" only when the name lacks it; the false argument is passed through as it
		// stands.
		string json = SaveLoadManager.saveScenarioXml (fileName.Contains(".json") ? fileName : fileName + ".json", false);
		
		if (GlobalVariables.IN_PLAY_MODE)
			Application.LoadLevel (Application.loadedLevel);
		_namesOfFilesSavedScenarios = SaveLoadManager.getAllScenariosSavesFileNames();
		closeInfoWindow();
	}
	void doMyWindowSlotsPrefabs(int windowID) {
		
		if (GUI.Button(new Rect(470, 10, 20, 20), "X")) {
			_showWindowSlotsPrefabs = false;
		}

		// The prefab names are fetched again on every GUI event while this window is open.
		List<string> list = SaveLoadManager.getAllSlotsPrefabsNames ();
		int closeCount = 0;
		int colomn = 0;
		foreach (string _slotPrefabName in list) {
			if (GUI.Button (new Rect(10 + 100 * colomn, 35 + 35 * closeCount, 100, 35), _slotPrefabName)) {
				SaveLoadManager.loadSlotXml (_slotPrefabName, -1, -1, false);

			}
			// Buttons fill columns of ten. After the tenth name the row counter wraps to 0 and the
			// column advances, so the eleventh name is drawn at x = 110, y = 35.
			closeCount++;
			if ((closeCount % 10) == 0)
				closeCount = 0;
			
			if ((closeCount % 10) == 0)
				colomn++;
		}
	}
	
	void doMyWindowObstacles(int windowID) {
		int groundX = 0;
		int groundZ = 0;
		// Ground point under the screen centre: the first hit in the returned array whose object
		// is on layer 9, rounded to whole units. If nothing is hit, (0, 0) is used.
		Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay( new Vector2((Screen.width/2f), (Screen.height/2f)));
		RaycastHit[] hits=Physics.RaycastAll(ray, 100f);
		foreach (RaycastHit hit in hits) {
			if( hit.collider.gameObject.layer == 9) {
				groundX = Mathf.RoundToInt(hit.point.x);
				groundZ = Mathf.RoundToInt(hit.point.z);
				break;
			}
		}

		if (GUI.Button(new Rect(470, 10, 20, 20), "X")) {
			_showWindowObstacles = false;
		}
		if (GUI.Button(new Rect(220, 40, 100, 35), "Create Unwalkable")) {
			GameObject unwalkable = ObjectsInstantiator.LoadObject(this.unwalkablePrefab, new Vector3(groundX,0,groundZ), this.unwalkablePrefab.transform.rotation );
			unwalkable.transform.Find("mesh").GetComponent<DragControl>().initDrag(false);
			GridControl.instance.customUnwalkablesObjects.Add(unwalkable);
		}
		// The label names the action the click performs, not the current state.
		if (GUI.Button(new Rect(320, 40, 100, 35), this._inPaintUnwakablesMode ? "OFF Paint" : "ON Paint")) {
			_inPaintUnwakablesMode = !_inPaintUnwakablesMode;
		}
		_tilePerfect = GUI.Toggle(new Rect (220, 75, 150, 35), _tilePerfect, "Tile Perfect");
		GUI.Label(new Rect(10, 40, 100, 35), "Rotation:");
		_rotationOfObstaclesString = GUI.TextField(new Rect(110, 40, 100, 35), _rotationOfObstaclesString);
		float parsedRotation;
		// Text that fails to parse keeps the last valid rotation, and the same holds for scale
		// below.
		if (float.TryParse(_rotationOfObstaclesString, out parsedRotation))
			_rotationOfObstacles = parsedRotation;
		
		GUI.Label(new Rect(10, 75, 100, 35), "Scale:");
		_scaleOfObstaclesString = GUI.TextField(new Rect(110, 75, 100, 35), _scaleOfObstaclesString);
		float parsedScale;
		if (float.TryParse(_scaleOfObstaclesString, out parsedScale))
			_scaleOfObstacles = parsedScale;
		
		
		int closeCount = 0;
		foreach(GameObject gameObject in ObjectCreationManager.instance.obstaclesPrefabs) {
			// Null entries still advance the counter, so every button keeps the row and id that
			// match its index in the list.
			if ( gameObject == null ) {
				closeCount++;
				continue;
			}
			if (GUI.Button(new Rect(10, 110+25*closeCount, 150,25), gameObject.name)) {
				// The id passed is the list index plus 5, and scale is a percentage. Example: the
				// third entry with scale text "150" gets id 7 and a uniform scale of 1.5.
				GameObject obstacle = ObjectCreationManager.instance.CreateObstacle(closeCount + 5, groundX, groundZ, 0, _rotationOfObstacles,0,_scaleOfObstacles/100,_scaleOfObstacles/100,_scaleOfObstacles/100);
				DragControl dragControl = obstacle.transform.Find("mesh").GetComponent<DragControl>();
				dragControl.tilePerfect = _tilePerfect;
				
				float yRot = 0f;
				// Ids 0 to 3 add 90 degrees around Y, id 4 adds 180, and any other id adds none.
				// The turn is applied in local space on top of the rotation given at creation.
				switch(dragControl.myID) {
				case 0:
					yRot = 90f;
					break;
				case 1:
					yRot = 90f;
					break;
				case 2:
					yRot = 90f;
					break;
				case 3:
					yRot = 90f;
					break;
				case 4:
					yRot = 180f;
					break;
				}
				
				obstacle.transform.Rotate(0, yRot,0);
				CameraControl.instance.target = obstacle.transform;
			}
			closeCount++;
		}

		GUI.DragWindow();
	}
	
	
	void doMyWindowTime(int windowID) {
		if (GUI.Button(new Rect(170, 10, 20, 20), "X")) {
			_showWindowTime = false;
		}
		// The button reads the text typed in earlier frames, because the field is drawn after it.
		if (GUI.Button(new Rect(10, 35, 150,35), "Set timer")) {
			float parsedTimer;
			if (float.TryParse(_timerSetingString, out parsedTimer))
				GlobalVariables.TIME_TO_LOOSE = parsedTimer;
		}
		_timerSetingString = GUI.TextField(new Rect(10, 70, 150, 35), _timerSetingString);
		
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Reapplies the last typed timer text to the global timer; text that fails to parse leaves the
	/// global value unchanged.
	/// </summary>
	public void resetTimer() {
		float parsedTimer;
		if (float.TryParse(_timerSetingString, out parsedTimer))
			GlobalVariables.TIME_TO_LOOSE = parsedTimer;
	}
	
	/// <summary>
	/// Copies the current global timer into the text field, so the window shows it and a later
	/// resetTimer restores it.
	/// </summary>
	public void setTheTimerStringToCurrentTimeToLooseValue() {
		_timerSetingString = GlobalVariables.TIME_TO_LOOSE.ToString();
	}
	
	
	void doMyWindow(int windowID) {
		int groundX = 0;
		int groundZ = 0;
		Ray ray = CameraManager.Instance.sceneCamera.ScreenPointToRay( new Vector2((Screen.width/2f), (Screen.height/2f)));
		RaycastHit[] hits=Physics.RaycastAll(ray, 100f);
		foreach (RaycastHit hit in hits) {
			if( hit.collider.gameObject.layer == 9) {
				groundX = Mathf.RoundToInt(hit.point.x);
				groundZ = Mathf.RoundToInt(hit.point.z);
				break;
			}
		}

		if (GUI.Button(new Rect(370, 10, 20, 20), "X")) {
			_showWindow = false;
		}
		// Uses the width and height parsed on earlier draws, then closes the window and points the
		// camera at the new slot.
		if (GUI.Button(new Rect(220, 35, 170, 55), "Create")) {
			_showWindow = false;
			CameraControl.instance.target = ObjectCreationManager.instance.CreateSlot(_slotWidth, _slotHeight, groundX, groundZ, false).transform;
		}
		
		GUI.Label(new Rect(10, 35, 100, 25), "Width");
		_widthOfSlot = GUI.TextField(new Rect(110, 35, 100, 25), _widthOfSlot);
		int parsedWidth;
		// Invalid width or height text keeps the previous parsed value, which starts at 0 until
		// the first draw parses "16" and "6".
		if (int.TryParse(_widthOfSlot, out parsedWidth))
			_slotWidth = parsedWidth;
		
		GUI.Label(new Rect(10, 65, 100, 25), "Height");
		_heightOfSlot = GUI.TextField(new Rect(110, 65, 100, 25), _heightOfSlot);
		int parsedHeight;
		if (int.TryParse(_heightOfSlot, out parsedHeight))
			_slotHeight = parsedHeight;
		
		GUI.DragWindow();
	}
	
	void doMyWindowSaveLoadSceario(int windowID) {
		
		if (GUI.Button(new Rect(370, 10, 20, 20), "X")) {
			_showWindowSaveLoadSceario = false;
		}
		if (GUI.Button(new Rect(10, 35, 100, 35), "Load")) {
			// The door reference is cleared before the load.
			GridControl.instance.doorObject = null;
			SaveLoadManager.loadScenarioXml(_fileName);
		}
		if (GUI.Button(new Rect(110, 35, 100, 35), "Save")) {
			// Started by name, so the coroutine can also be stopped by that name.
			StartCoroutine("waitBeforeLoadXml", _fileName);
		}

		if (GUI.Button (new Rect (210, 35, 100, 35), "Send")) {
			SendLevel(_fileName);
		}
		
		Rect textFieldRect = new Rect(10, 70, 200, 35);
		_fileName = GUI.TextField(textFieldRect, _fileName);
		
		int closeCount = 0;
		foreach(string name in _namesOfFilesSavedScenarios) {
			if (GUI.Button(new Rect(10, 110+20*closeCount, 100,20), name)) {
				_fileName = name;
			}
			closeCount++;
		}
		
		GUI.DragWindow();
	}
	
	void doMyWindowInfo(int windowID) {
		
		if (GUI.Button(new Rect(170, 10, 20, 20), "X")) {
			_showWindowInfo = false;
		}
		
		GUI.Label(new Rect(20, 40, 160, 35), _infoForInfoWindow);
		
		GUI.DragWindow();
	}
	
	/// <summary>
	/// Sets the message and shows the window; it stays open until closeInfoWindow or its X button
	/// hides it.
	/// </summary>
	public void createInfoWindow(string info) {
		_infoForInfoWindow = info;
		_showWindowInfo = true;
	}
	
	public void closeInfoWindow() {
		_showWindowInfo = false;
	}
}
