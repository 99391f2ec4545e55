/*
 * Builds a compact forge box tile: looks up the box by id, shows its 1-based image (greyed out
 * with the disabled material when inactive), its title and an "x" count.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeTypeSmall : MonoBehaviour
{
	public Text lblTitle;
	public Text lblFree;
	public ForgeBoxData forgeBox;
	public Sprite[] imgs;
	public Image image;
	public void Init(int forgeBox,int count,bool active = true)
	{
		this.image.sprite = imgs[GameDataManager.Instance.forgeBoxes[forgeBox].image - 1];
		this.image.material = ((!active)?SharedImagesManagerEx.Instance.disabledUI:null);
		this.lblTitle.text = LocalizationManager.Instance.GetText("tid_forge_" + forgeBox + "_title");
		this.lblFree.text = "x" + count;
	}
}
