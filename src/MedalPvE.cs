/*
 * Places a PvE medal at a world target's screen position. It is positioned once in Awake and moves
 * again only when updatePosition is called.
 */
using UnityEngine;

public class MedalPvE : MonoBehaviour {

    public Transform target;
    private RectTransform _rectTransform;
    
	public MedalPvE(){
	}

	// Use this for initialization
	void Awake () {
        _rectTransform = GetComponent<RectTransform>();
        // target must already be assigned when the object wakes, because updatePosition reads it
        // here.
        this.updatePosition(false);
	}
	
	public void updatePosition (bool alternate = false) {
        
        alternate = true;
        Vector2 offset = Vector2.zero;
        Vector2 v = (Vector2)Tools.GetScreenPositionFromWorldPosition(this.target.position, 0);
        this._rectTransform.anchoredPosition3D = v + offset;
	}
}
