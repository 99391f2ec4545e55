/*
 * Renders one titan bonus slot. SetBonus activates the slot, fills the tooltip text, appends one
 * line per stat multiplier above 1 and calls SetIcon, which shows stars, a modification icon or
 * the secret marker by bonus type. SetEmpty dims and hides the slot and is the only place the stat
 * text is cleared, so lines from an earlier SetBonus remain unless SetEmpty ran first. Pressing
 * and releasing on the slot shows and hides the tooltip when one is assigned.
 */
using UnityEngine;
using UnityEngine.UI;
public class AssemblerBonus : MonoBehaviour {

	public GameObject stars;
	public GameObject secret;
	public GameObject icon;
	public GameObject pilot;
	public Text text;

	public GameObject tooltip;
	public Text tooltipText;

	private Titan titan;

	private void OnDestroy() {
		this.stars = null;
		this.secret = null;
		this.icon = null;
		this.pilot = null;
		this.text = null;
		this.titan = null;
	}
	
	public void SetBonus(TitanBonus bonus, Titan t) {
		if(tooltip != null){
			tooltip.gameObject.SetActive(false);
			tooltipText.text = LocalizationManager.Instance.GetText("tid_bonus_desc_"+ bonus.type.ToString().ToLower());
		}


		this.gameObject.SetActive(true);
		this.GetComponent<Image>().CrossFadeAlpha(1, 0.1f, true);
		// SetIcon reads titan for the stars and the modification icon, so titan must be set before
		// SetIcon runs.
		titan =t;
		if( bonus.stats.armor                 > 1 )	AddLine( bonus.stats.armor,                 TitanStatsType.ARMOR );
		if( bonus.stats.balisticResistance    > 1 )	AddLine( bonus.stats.balisticResistance,    TitanStatsType.BALISTIC_RESISTANCE );
		if( bonus.stats.energyResistance      > 1 )	AddLine( bonus.stats.energyResistance,      TitanStatsType.ENERGY_RESISTANCE );
		if( bonus.stats.meleeDamage           > 1 )	AddLine( bonus.stats.meleeDamage,           TitanStatsType.MELEE_DAMAGE );
		if( bonus.stats.movementSpeed         > 1 )	AddLine( bonus.stats.movementSpeed,         TitanStatsType.MOVEMENT_SPEED );
		if( bonus.stats.rangeDamage           > 1 )	AddLine( bonus.stats.rangeDamage,           TitanStatsType.RANGE_DAMAGE );
		SetIcon(bonus);
	}
	
	public void SetEmpty() {
		// Fades the image to 30% alpha before the object is deactivated.
		this.GetComponent<Image>().CrossFadeAlpha(0.3f, 0.1f, true);
		icon.SetActive(false);
		stars.SetActive(false);
		secret.SetActive(false);
		pilot.SetActive(false);
		this.text.text = string.Empty;
		this.gameObject.SetActive(false);
	}

	public void SetIcon(TitanBonus bonus) {
		if(bonus.type == TitanBonusType.CAT) {
			// Enables the first starCount star children and disables the rest; with 3 stars and 5
			// children, children 0 to 2 show and 3 to 4 hide.
			int starCount = Utils.GetNumStarsByCategory(titan.body.titanPart.titanCategory);
			int i = 0;
			for(; i < starCount; i++) {
				stars.transform.GetChild(i).gameObject.SetActive(true);
			}
			for(; i < stars.transform.childCount; i++) {
				stars.transform.GetChild(i).gameObject.SetActive(false);
			}
		} else if (bonus.type == TitanBonusType.MOD){
			icon.GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetModificationIcon( titan.body.titanPart.partModification );
		}

		icon.SetActive(bonus.type == TitanBonusType.MOD);
		stars.SetActive(bonus.type == TitanBonusType.CAT);
		secret.SetActive(bonus.type == TitanBonusType.SECRET);
		pilot.SetActive(false);
	}
	
	public void SetIconPilot() {
		icon.SetActive(false);
		stars.SetActive(false);
		secret.SetActive(false);
		pilot.SetActive(true);
	}

	public void AddLine(float value, TitanStatsType type) {
		if(!string.IsNullOrEmpty(text.text)) {
			text.text += "\n";
		}
		// Resistances are shown as stored, so 5 reads +5%; other stats are multipliers, so 1.25
		// becomes (1.25 - 1) * 100 = +25%.
		if(type == TitanStatsType.BALISTIC_RESISTANCE || type == TitanStatsType.ENERGY_RESISTANCE) {
			this.text.text += string.Format("+{0}% {1}", value.ToString(), LocalizationManager.Instance.GetText(type));
		} else {
			this.text.text += string.Format("+{0}% {1}", ((value - 1) * 100).ToString(), LocalizationManager.Instance.GetText(type));
		}
	}
	
	public void SetPilotBonus(Titan aTitan) {
	}

	void OnMouseDown()
	{
		Debug.Log ("su puta madre ABAJO");
		if(tooltip != null){
			tooltip.gameObject.SetActive(true);
		}
	}
	
	void OnMouseUp()
	{		
		Debug.Log ("su puta madre ARRIBA");
		if(tooltip != null){
			tooltip.gameObject.SetActive(false);
		}
	}
}
