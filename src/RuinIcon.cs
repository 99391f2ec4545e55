/*
 * Map icon for a ruin. It bobs up and down and tracks a world-space target. Awake starts an
 * endless ping-pong tween on the "Back" child, Init picks a sprite pair by id, and LateUpdate
 * re-projects the target onto the screen each frame. target must be assigned before the first
 * updatePosition call, as RuinInfo does right after instantiating the icon.
 */
using UnityEngine;

public class RuinIcon : MonoBehaviour {
	/// <summary>
	/// icons and lights are indexed in parallel. Init needs at least ten entries in each to cover
	/// ids up to 20.
	/// </summary>
	public Sprite[] icons;
	public Sprite[] lights;
	public Transform target;

	private RectTransform _rectTransform;

	void Awake(){
		_rectTransform = GetComponent<RectTransform>();

		// The bob height is one 39th of the screen height, e.g. 20 units on a 780-pixel-high
		// screen. Each icon gets a random 2.5 to 4 second leg, so neighbouring icons drift out of
		// step.
		LeanTween.move(transform.Find("Back").GetComponent<RectTransform> (), transform.Find("Back").GetComponent<RectTransform> ().anchoredPosition + Vector2.up * (Screen.height / 39f ), Random.Range(2.5f, 4f)).setEase(LeanTweenType.easeInOutCubic).setLoopPingPong();
	}

	public void Init(int id){
		// Ids pair onto one sprite index as (id - 1) / 2; for example, id 7 gives index 3. Ids
		// outside 1 to 20 match no case and leave the prefab's sprites unchanged.
		switch (id) {
		case 1:
		case 2:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[0];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[0];
			break;
		case 3:
		case 4:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[1];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[1];
			break;
		case 5:
		case 6:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[2];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[2];
			break;
		case 7:
		case 8:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[3];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[3];
			break;
		case 9:
		case 10:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[4];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[4];
			break;
		case 11:
		case 12:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[5];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[5];
			break;
		case 13:
		case 14:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[6];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[6];
			break;
		case 15:
		case 16:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[7];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[7];
			break;
		case 17:
		case 18:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[8];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[8];
			break;
		case 19:
		case 20:
			transform.Find("Back").GetComponent<UnityEngine.UI.Image>().sprite = icons[9];
			transform.Find("Back").Find("Lights").GetComponent<UnityEngine.UI.Image>().sprite = lights[9];
			break;
		}
	}

	void LateUpdate(){
		updatePosition();
	}

	public void updatePosition(){
		// The icon sits exactly on the projected point, with no vertical offset.
		_rectTransform.anchoredPosition3D = Tools.GetScreenPositionFromWorldPosition(target.position);
		_rectTransform.localRotation = Quaternion.Euler(0, 0, 0); //Deshacemos la rotacion del padre para que siempre este mirando a la cam!
	}
}
