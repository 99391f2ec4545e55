/*
 * Screen-space popup anchored over a target. It lets the player choose a range or melee attack on
 * grid cell (targetX, targetZ). Either choice plays a click and blocks the next map and grid taps.
 * It then invokes the matching callback and shrinks the popup to zero, after which onComplete
 * deactivates it. LateUpdate keeps the popup over the target each frame and closes it when the
 * target is gone. It also shrinks it when a single touch ends, except on the frame right after
 * ommitNextClick is set.
 */
using UnityEngine;
using System.Collections;

public class UIChooseAttackTypeControl : MonoBehaviour {
	
	public Transform target;
	public int targetX;
	public int targetZ;
	
	/// <summary>
	/// Must be set before the matching button is clicked, since they are invoked directly.
	/// </summary>
	public CallBack rangeAttackSlecetdCallback;
	public CallBack meleeAttackSlecetdCallback;
	/// <summary>
	/// Set true to skip touch checking for one LateUpdate, so the touch that opened the popup does
	/// not close it.
	/// </summary>
	public bool ommitNextClick;
	
	private RectTransform _myTransform;

	public static UIChooseAttackTypeControl instance;

	public delegate void CallBack(int x, int z);
	
	private void OnDestroy() {
		rangeAttackSlecetdCallback = null;
		meleeAttackSlecetdCallback = null;
		target = null;
		_myTransform = null;	
		if (instance == this) {
			instance = null;
		}	
	}
	
	private void Awake() {
		instance = this;
		_myTransform = GetComponent<RectTransform>();
	}
	
	public void OnClickRange() {
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		DragControl.OMMIT_NEXT_TAP = true; //ignore next click on map
		// Unblocks map taps after 0.1 real seconds, so this also works while the game is paused.
		StartCoroutine(waitToUnblockDragControl());

		rangeAttackSlecetdCallback(targetX, targetZ);
		
		// Only the range choice also messages the target: OnMouseUpWillBeRangeAttack first, then
		// OnMouseUp.
		if(target != null) {
			target.SendMessage("OnMouseUpWillBeRangeAttack");
			target.SendMessage("OnMouseUp");
		}
		
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f, "easetype", iTween.EaseType.easeOutExpo, 
		                    "ignoretimescale", true, "oncomplete", "onComplete"));
	}
	
	public void OnClickMelee() {
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		DragControl.OMMIT_NEXT_TAP = true; //ignore next click on map
		StartCoroutine(waitToUnblockDragControl());
		
		meleeAttackSlecetdCallback(targetX, targetZ);
		
		iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f, "easetype", iTween.EaseType.easeOutExpo, 
		                                       "ignoretimescale", true, "oncomplete", "onComplete"));
	}
	
	/// <summary>
	/// Waits in real time rather than scaled time, so the delay elapses even at time scale 0.
	/// </summary>
	private IEnumerator waitToUnblockDragControl() {
		yield return StartCoroutine(Tools.WaitForRealSeconds(0.1f));
		DragControl.OMMIT_NEXT_TAP = false;
	}
	
	private void onComplete() {
		gameObject.SetActive(false);
	}

	public void updatePosition () {
		_myTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position, 0f);
	}
	
	void LateUpdate () {
		if(target == null) {
			onComplete();
			return;
		}
		
		updatePosition();
		
		if(ommitNextClick) {
			ommitNextClick = false;
			return;
		}
		
		// Any single-finger release while the popup is open starts the shrink.
		if (Input.touchCount == 1) {
			if(Input.GetTouch(0).phase == TouchPhase.Ended) {
				iTween.ScaleTo(gameObject, iTween.Hash("scale", Vector3.zero, "time", .5f, "easetype", iTween.EaseType.easeOutExpo, 
				                                       "ignoretimescale", true, "oncomplete", "onComplete"));
			}
		}	
	}
}
