/*
 * Fills one team slot. A slot with a titan shows the titan's photo and an armor bar. An empty slot
 * below limitTeam shows its text, and an empty slot at or past limitTeam shows the locked icon.
 */
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class HangarTitanButton : MonoBehaviour {

	public RectTransform selectedBorder;

	public int idx;

	[HideInInspector]
	public Titan titan;

	[HideInInspector]
	public HangarController controller;

	public Image img;

	public Image locked;

	public Text text;

	public Slider progressBarLife;

	public void Init(Titan t, int aIdx, int limitSlots, int limitTeam, HangarController aController) {
		controller = aController;
		idx = aIdx;
		titan = t;

		if (t != null) {
			img.sprite = GenericSingleton<CachingLoader>.Instance.LoadPhotoSprite(titan, false);
			text.gameObject.SetActive (false);
			img.gameObject.SetActive (true);
			progressBarLife.gameObject.SetActive (true);
			SetLife ();
			locked.gameObject.SetActive(false);
		} else {
            if (idx < limitTeam)
			{
				text.gameObject.SetActive (true);
				img.gameObject.SetActive (false);
				progressBarLife.gameObject.SetActive (false);
				locked.gameObject.SetActive (false);
			}
			else
			{
				text.gameObject.SetActive (false);
				img.gameObject.SetActive (false);
				progressBarLife.gameObject.SetActive (false);
				locked.gameObject.SetActive (true);
			}
		}
	}

	public void SetLife() {
		// The bar shows current armor over stat armor; for example, 300 of 1200 gives 0.25.
		progressBarLife.value = (float)titan.armor / (float)titan.stats.armor;
	}
}
