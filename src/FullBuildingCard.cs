/*
 * Builds a full-size building card. When animating, it flips the inner card and slides the info
 * frame in from x -1071 to 0 after delay plus one animSpeed; otherwise the frame is placed at
 * once. It then sets the localized name and level text.
 */
using UnityEngine;
using UnityEngine.UI;


public class FullBuildingCard : MonoBehaviour
{
	public BuildingCard card;
	public GameObject infoFrameObj;
	public Text lblName;
	public Text lblLevel;
	public void Init(string building,int level, bool animation = false, float animSpeed = 0.3f, float delay = 0f)
	{
		this.card.Init(building, animation, animSpeed, delay);
		if (animation)
		{
			this.card.Pressed();
			this.infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-1071, 0);
			LeanTween.move(this.infoFrameObj.GetComponent<RectTransform>(), new Vector3(0, 0, 0), animSpeed).setEase(LeanTweenType.linear).setDelay(delay + animSpeed).useEstimatedTime = true;
		}
		else
		{
			this.infoFrameObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		}
		this.lblName.text = LocalizationManager.Instance.GetText("tid_building_" + building);
		this.lblLevel.text = LocalizationManager.Instance.GetText("tid_level") + " " + level;
	}
}
