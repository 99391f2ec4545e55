/*
 * Fills one titan class's forge panel. The title comes from the class, the melee arm button is
 * hidden for RANGED, and Init shows how many titans of that class the player owns.
 */
using UnityEngine;
using UnityEngine.UI;

public class ForgeClassPanel : MonoBehaviour
{
	public TitanClass titanClass;
	public Text lblTitle;
	public GameObject bodyButton;
	public GameObject legsButton;
	public GameObject armRangedButton;
	public GameObject armMeleeButton;
	public Text lblTitanCounter;
	public Text lblAbleToBuild;
	private void Start()
	{
		this.armMeleeButton.SetActive(this.titanClass != TitanClass.RANGED);
		this.lblTitle.text = LocalizationManager.Instance.GetText(this.titanClass);
	}
	public void Init()
	{
		this.lblTitanCounter.text = PlayerManager.Instance.player.GetTitans(this.titanClass).Count.ToString();
	}
	private void Update()
	{
	}
}
