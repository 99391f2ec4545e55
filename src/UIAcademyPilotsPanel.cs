/*
 * Builds a snapping list of pilot entries, one per pilot in the game data, or only pilots of the
 * titan's class when a titan is given. Init creates entries from the prefab, optionally after
 * destroying the old ones. It moves owned pilots to the front, puts an optional empty entry on top
 * and then selects a pilot. A press on a new entry only snaps the list to it, and a press on the
 * entry already held in clicked forwards it to the controller through PilotSelected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIAcademyPilotsPanel : MonoBehaviour {
  public List<UINewAcademyPilot> pilotElements;
  public IPilotsPanelReceiver controller;
  private bool initializing = false;
  public GameObject rootPilots;
  public GameObject pilotPrefab;
  public GameObject clicked;
  public PilotsRectSnap snap;

  public bool initialized;
  public Transform center;

	private Titan titan;

  /// <summary>
  /// Inits the pilots list. if "titan" is null then we consider that this class is being used from outside a match
  /// because of that we include all the pilots on it. 
  /// On the other hand if "titan" is different from null then we use only the pilots with the same class than the titan 
  /// </summary>
  public void Init(IPilotsPanelReceiver aController, Titan aTitan, 
	                 bool cleanUp, bool addEmpty, float alignment){
    initializing = true;
		titan = aTitan;
    controller = aController;
    // cleanUp destroys every child of rootPilots and forces a rebuild. Unity defers Destroy to the
    // end of the frame, so the old children still exist while the new ones are added.
    if (cleanUp) {
      IEnumerator e =  rootPilots.transform.GetEnumerator();
      while(e.MoveNext()){
        Transform t = (Transform) e.Current;
        Destroy(t.gameObject);
      }
      pilotElements.Clear();
      initialized = false;
    }
    // Once the list is built, a call without cleanUp only refreshes the existing entries, and the
    // titan class filter is not applied again.
    if(!initialized) {
      pilotElements = new List<UINewAcademyPilot>();
      Transform emptyOption = null;
      if (addEmpty) {
        GameObject go = ObjectsInstantiator.LoadObject(this.pilotPrefab);
        go.GetComponent<RectTransform>().pivot = new Vector2(alignment, 0);
        go.transform.SetParent(rootPilots.transform);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        UINewAcademyPilot uiPilot = go.GetComponent<UINewAcademyPilot>();
        pilotElements.Add(uiPilot);
        // null means empty option
        uiPilot.Init(null, this, true, null);
        emptyOption = go.transform;
      }
      IEnumerator keys = GameDataManager.Instance.pilots.Keys.GetEnumerator();
      while (keys.MoveNext()) {
        if (titan != null && titan.titanClass != GameDataManager.Instance.pilots[(string)keys.Current].titanClass){
          continue;
        }
        GameObject go = ObjectsInstantiator.LoadObject(this.pilotPrefab);
        go.GetComponent<RectTransform>().pivot = new Vector2(alignment, 0);
        go.transform.SetParent(rootPilots.transform);
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        UINewAcademyPilot uiPilot = go.GetComponent<UINewAcademyPilot>();
        pilotElements.Add(uiPilot);
        uiPilot.Init((string)keys.Current, this, true, titan);
      }
      // Walking backwards while moving owned entries to the front keeps their relative order. The
      // empty entry has a null pilot and is skipped here, then moved to the very top afterwards.
      for (int i = pilotElements.Count - 1; i >= 0; --i) {
        if (!string.IsNullOrEmpty(pilotElements[i].pilot) && PlayerManager.Instance.player.pilots.ContainsKey(pilotElements[i].pilot)) {
          pilotElements[i].transform.SetAsFirstSibling();
        }
      }
      if (emptyOption != null) {
        emptyOption.SetAsFirstSibling();
      }
      initialized = true;
    }
    else {
      foreach(UINewAcademyPilot uiPilot in pilotElements){
        uiPilot.Refresh();
      }
    }
    
    initializing = false;
		
		// The titan's current pilot is selected first, then a pilot requested through
		// GO_TO_ACADEMY_SHOW_PILOT, else pilotElements[0]. That entry is the empty entry when
		// addEmpty is set, otherwise the first pilot in dictionary order, and an empty list throws
		// here.
		if (titan != null && titan.pilot != null) {
			foreach (UINewAcademyPilot uiPilot in pilotElements){
				if (uiPilot.pilot == titan.pilot.name){
					uiPilot.Pressed();
				}
			}
		}
		else if (GlobalVariables.Map.GO_TO_ACADEMY_SHOW_PILOT != string.Empty) {
			foreach (UINewAcademyPilot uiPilot in pilotElements) {
				if (uiPilot.pilot == GlobalVariables.Map.GO_TO_ACADEMY_SHOW_PILOT) {
					uiPilot.Pressed();
					break;
				}
			}
		}
		else {
			// select the first pilot
			PilotPressed(pilotElements[0].gameObject);
		}
  }
  
  public void SetPilot(string pilot) {
    foreach (UINewAcademyPilot uiPilot in pilotElements){
      if (uiPilot.pilot == pilot){
        uiPilot.Pressed();
      }
    }
  }
  
  public void PilotPressed(GameObject go){
    Debug.Log("PilotPressed");
    
    // GetCentered and ClearSelected also set clicked, so a press on the entry that was just
    // centred is forwarded to the controller at once.
    if(go != clicked){
      snap.MoveTo(go);
      clicked = go;
    }
    else {
      clicked = go;
      UINewAcademyPilot ui = (UINewAcademyPilot) go.GetComponent<UINewAcademyPilot>();
      PilotPressed(ui);
      
    }
  }
  
  public void PilotPressed(UINewAcademyPilot but) {
    controller.PilotSelected(but);
  }
  
  /// <summary>
  /// Picks the entry whose first child is vertically nearest to center in Camera.main screen space,
  /// stores it as clicked and returns it. It returns null when there are no entries.
  /// </summary>
  public GameObject GetCentered(){
    float closest = float.MaxValue;
    GameObject currentClosest = null;
    for(int k=0, times = pilotElements.Count;k<times;k++){
      UINewAcademyPilot trash = pilotElements[k];
      Vector2 elementScreenCoordinates = RectTransformUtility.WorldToScreenPoint(Camera.main, trash.transform.GetChild(0).position);
		  Vector2 ceterPointCoordinates = RectTransformUtility.WorldToScreenPoint(Camera.main, center.position);
		float distance = Mathf.Abs(elementScreenCoordinates.y - ceterPointCoordinates.y);
      
      if(distance < closest){
        closest = distance;
        currentClosest = trash.gameObject;
      }
    }
    clicked = (GameObject) currentClosest;
    return (GameObject) clicked;
  }
  
  public void ClearSelected(){
    clicked = null;
  }
  
  private void OnDestroy() {
    pilotElements.Clear();
    pilotElements = null;
    controller = null;
    rootPilots = null;
    pilotPrefab = null;
    clicked = null;
    snap = null;
  }
}
