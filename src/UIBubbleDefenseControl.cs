/*
 * A screen bubble that follows one placed defense or titan and, when clicked, removes it from the
 * grid and returns it to the bottom panel. The newest bubble registers itself in
 * LAST_DEFENSE_BUBBLE. LateUpdate keeps the bubble above its object and closes it on a short tap.
 * The first tap end only unblocks closing, so the tap that opened the bubble cannot close it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBubbleDefenseControl : MonoBehaviour {

    public GameObject myDefenseToDelete;
    public string defenseName;

    private RectTransform _myTransform;
    public static UIBubbleDefenseControl LAST_DEFENSE_BUBBLE = null;

    private bool _blockNextClick;

    void Awake()
    {
        LAST_DEFENSE_BUBBLE = this;
        _myTransform = GetComponent<RectTransform>();

        _blockNextClick = true;
    }

    public void OnClick()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);

        // Stops the grid from handling this tap as well. The object is then dropped from the
        // global list, from its grid cell (found from its rounded x and z) and from the unique id
        // list.
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        
        ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove (myDefenseToDelete);

        int i = Mathf.RoundToInt(myDefenseToDelete.transform.position.x);
        int j = Mathf.RoundToInt (myDefenseToDelete.transform.position.z);
        GridControl.instance.unregisterMeFromGrid(myDefenseToDelete.GetComponent<ObjectID>().myID, i, j, myDefenseToDelete.GetComponent<StatsControl>());
        GridControl.instance.uniqueIdsList.Remove(myDefenseToDelete.GetComponent<ObjectID>().uniqueId);

        // A titan goes back to the bottom panel and leaves the alliance editor if one exists. Any
        // other defense goes back by name and frees one slot in row j of whichever editor is
        // present.
        if(myDefenseToDelete.GetComponent<ObjectID>().titanClass != null)
        {
            if (AllianceDefenseEditorManager.instance != null)
            {
                AllianceDefenseEditorManager.instance.RemovedTitan(myDefenseToDelete.GetComponent<ObjectID>().uniqueId);
            }
            DefensesBottomPanel.instance.AddTitan(myDefenseToDelete.GetComponent<ObjectID>().titanClass);
        }
        else
        {
            DefensesBottomPanel.instance.AddDefense(defenseName);

            if (DefenseEditorManager.instance != null)
            {
                DefenseEditorManager.instance.UpdateSlots(j, 1);
            }
            else
            {
                AllianceDefenseEditorManager.instance.UpdateSlots(j, 1);
            }
        }
            

        // Unity defers Destroy to the end of the frame, so destroy() below can still find the
        // dragArrows child.
        Destroy (myDefenseToDelete);

        destroy();

    }

    public void destroy()
    {        
        if (myDefenseToDelete != null && myDefenseToDelete.transform.Find ("mesh") != null && myDefenseToDelete.transform.Find ("mesh").Find ("dragArrows") != null) {
            Destroy (myDefenseToDelete.transform.Find ("mesh").Find ("dragArrows").gameObject);
        }
        Destroy (gameObject);
    }

    

    void LateUpdate () 
    {
        if (myDefenseToDelete == null) 
        	return;
        
    	// Each frame the bubble is placed Screen.height / 10 pixels from the object's screen
    	// point.
    	_myTransform.anchoredPosition = Tools.GetScreenPositionFromWorldPosition(myDefenseToDelete.transform.position, Screen.height / 10f);

        // A single touch that ends with a camera drag of at most 22 closes the bubble, but only
        // after an earlier such tap has cleared the block. This check runs before the unblock
        // below, so one tap cannot do both.
        if(_blockNextClick == false && Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);

            if(t.phase == TouchPhase.Ended)
            {
                if(Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
                {
                    destroy();
                    return;
                }
            }
        }

        if(Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);
            if(t.phase == TouchPhase.Ended && Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
            {
                _blockNextClick = false;
            }
        }
    }
}
