/*
 * A flippable reward card that shows one resource type, each type being a pair of objects:
 * titanium if t is positive, else uranium if u is positive, else credits. Apart from that choice
 * it flips like the pilot card. Init sets it face up or face down, Pressed starts a half turn
 * once, and Update swaps faces partway through the turn.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ResourcesCard : MonoBehaviour {
	
	public GameObject back;
	public GameObject front;
	public GameObject[] titaniumObjs;
	public GameObject[] uraniumObjs;
	public GameObject[] creditsObjs;
	
	float delay = 0f;
	public bool clicked;
	bool hidden = true;
	float tRotate = 0.3f;

	public void Init(int t, int u, int c, bool hidden = false, float animSpeed = 0.3f, float delay = 0f) {
		this.delay = delay;
		tRotate = animSpeed;
		this.hidden = hidden;

		// set the right resources
		if (t > 0) {
			titaniumObjs[0].SetActive(true);
			titaniumObjs[1].SetActive(true);
			uraniumObjs[0].SetActive(false);
			uraniumObjs[1].SetActive(false);
			creditsObjs[0].SetActive(false);
			creditsObjs[1].SetActive(false);
		} else if (u > 0) {
			titaniumObjs[0].SetActive(false);
			titaniumObjs[1].SetActive(false);
			uraniumObjs[0].SetActive(true);
			uraniumObjs[1].SetActive(true);
			creditsObjs[0].SetActive(false);
			creditsObjs[1].SetActive(false);
		} else {
			titaniumObjs[0].SetActive(false);
			titaniumObjs[1].SetActive(false);
			uraniumObjs[0].SetActive(false);
			uraniumObjs[1].SetActive(false);
			creditsObjs[0].SetActive(true);
			creditsObjs[1].SetActive(true);
		}

		// Hidden cards start unpressed on the back; visible cards are marked pressed, so Pressed
		// then does nothing.
		if (hidden) {
			if (back != null) {
				clicked = false;
				back.gameObject.SetActive(true);
				front.gameObject.SetActive(false);
			}
		} else {
			if (back != null) {
				clicked = true;
				front.gameObject.SetActive(true);
				transform.localRotation = Quaternion.Euler(Vector3.up * 180f);
				back.gameObject.SetActive(false);
			}
		}
		
	}

	void Update() {
		if (clicked && hidden) {
			back.gameObject.SetActive(transform.localRotation.y > -0.5f);
			front.gameObject.SetActive(transform.localRotation.y < -0.5f);
		}
	}
	
	IEnumerator WaitForEffectRotate() {
		yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
		LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
	}
	
	public void Pressed() {
		// Stops a second press from replaying the sound and restarting the turn.
		if (clicked) {
			return;
		}
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
		clicked = true;
		// With a nonzero delay, the named coroutine waits in real time before the tween starts.
		if (delay == 0f) {
			LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
		} else {
			StartCoroutine("WaitForEffectRotate");
		}
	}
}
