/*
 * Shows an artifact card face down or face up, and turns it 180 degrees with LeanTween when it is
 * pressed, after an optional delay. Init sets the face, the speed and the rarity icon. Update
 * swaps the back and front while a hidden card turns. Reset puts it face down again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

// The turning card of an artifact, as PilotCardUI is for a pilot.
public class ArtifactCard : MonoBehaviour {

	public Image icon;
	public GameObject back;
	public GameObject front;

	float delay = 0f;
	public bool clicked;
	bool hidden = true;
	float tRotate = 0.3f;

	public void Init(Artifact artifact, bool hidden = false, float animSpeed = 0.3f, float delay = 0f) {
		this.delay = delay;
		tRotate = animSpeed;
		this.hidden = hidden;
		// A card that starts face up counts as already clicked, so Pressed does nothing on it.
		clicked = !hidden;
		back.SetActive(hidden);
		front.SetActive(!hidden);
		transform.localRotation = hidden ? Quaternion.identity : Quaternion.Euler(Vector3.up * 180f);
		icon.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(artifact.rarity);
	}

	void Update () {
		if (clicked && hidden) {
			back.SetActive(transform.localRotation.y > -0.5f);
			front.SetActive(transform.localRotation.y < -0.5f);
		}
	}

	IEnumerator WaitForEffectRotate() {
		yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
		// The estimated-time setting lets the turn run on real time, apart from Time.timeScale.
		LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
	}

	public void Pressed() {
		if (clicked) {
			return;
		}
		clicked = true;
		// A zero delay turns the card at once, without starting a coroutine.
		if (delay == 0f) {
			LeanTween.rotateLocal(gameObject, Vector3.up * 180f, tRotate).setUseEstimatedTime(true);
		} else {
			StartCoroutine(WaitForEffectRotate());
		}
	}

	/// <summary>
	/// Makes the card face down and unclicked, so it can be pressed again.
	/// </summary>
	public void Reset() {
		transform.localRotation = Quaternion.identity;
		clicked = false;
		hidden = true;
		back.SetActive(true);
		front.SetActive(false);
	}
}
