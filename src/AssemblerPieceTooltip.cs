/*
 * Fills a stats tooltip comparing a titan part at level 1 and level 30. The level 1 values come
 * from a throwaway part built from a JSON stub whose ref and class are derived from the real part.
 * The level 30 values come from GetMaxArmor, which scales the real part's armor and damage by fuse
 * multipliers. Attack rows appear only for arms, with the ranged or melee icons chosen by attack
 * type.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
public class AssemblerPieceTooltip : MonoBehaviour {

	public Text txtLvlMinArmor;
	public Text txtLvlMaxArmor;
	
	public Text txtLvlMinArmorValue;
	public Text txtLvlMaxArmorValue;
	
	public Text txtLvlMinAttack;
	public Text txtLvlMaxAttack;
	
	public Text txtLvlMinAttackValue;
	public Text txtLvlMaxAttackValue;

	public GameObject objMinAttackRange;
	public GameObject objMinAttackMelee;
	public GameObject objMaxAttackRange;
	public GameObject objMaxAttackMelee;

	public GameObject objAttackMin;
	public GameObject objAttackMax;

	public void Init(PlayerTitanPart ptp) {
		this.txtLvlMinArmor.text = LocalizationManager.Instance.GetText("tid_lvl") + " 1";
		this.txtLvlMaxArmor.text = LocalizationManager.Instance.GetText("tid_lvl") + " 30";
		
		this.txtLvlMinAttack.text = LocalizationManager.Instance.GetText("tid_lvl") + " 1";
		this.txtLvlMaxAttack.text = LocalizationManager.Instance.GetText("tid_lvl") + " 30";
		
		// Fake piece from the core data
		JSONClass piece = new JSONClass();
		// Only ARM, BODY and LEGS set ref and class; a ranged arm yields arm_ranged_ followed by
		// the lowercased category and modification names joined by underscores.
		switch(ptp.titanPart.partType) {
		case TitanPartType.ARM : 
			piece["ref"] = string.Format("{2}_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(), ptp.titanPart.partModification.ToString().ToLower(), ptp.titanPart.attackType == AttackType.RANGED ? "arm_ranged" : "arm_melee");
			piece["class"] = ptp.titanPart.titanClass.ToString().ToLower();
			break;
		case TitanPartType.BODY:
			piece["ref"] = string.Format("body_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(), ptp.titanPart.partModification.ToString().ToLower());
			piece["class"] = ptp.titanPart.titanClass.ToString().ToLower();
			break;
		case TitanPartType.LEGS:
			piece["ref"] = string.Format("legs_{0}_{1}", ptp.titanPart.titanCategory.ToString().ToLower(), ptp.titanPart.partModification.ToString().ToLower());
			piece["class"] = ptp.titanPart.titanClass.ToString().ToLower();
			break;
		}
		PlayerTitanPart tpFake = PlayerTitanPart.CreateUselessTitanPart(piece);
		
		this.txtLvlMinArmorValue.text = tpFake.armor.ToString();
		// Index 0 holds the level 30 armor and index 1 the level 30 damage.
		uint[] maxes = GetMaxArmor(ptp);
		this.txtLvlMaxArmorValue.text = maxes[0].ToString();

		if(ptp.titanPart.partType == TitanPartType.ARM) {
			objAttackMin.SetActive(true);
			objAttackMax.SetActive(true);
			this.txtLvlMinAttackValue.text = tpFake.damage.ToString();
			this.txtLvlMaxAttackValue.text = maxes[1].ToString();
			
			if(ptp.titanPart.attackType == AttackType.RANGED) {
				objMinAttackRange.SetActive(true);
				objMaxAttackRange.SetActive(true);
				objMinAttackMelee.SetActive(false);
				objMaxAttackMelee.SetActive(false);
			} else {
				objMinAttackRange.SetActive(false);
				objMaxAttackRange.SetActive(false);
				objMinAttackMelee.SetActive(true);
				objMaxAttackMelee.SetActive(true);
			}
		} else {
			objAttackMin.SetActive(false);
			objAttackMax.SetActive(false);
			
			
		}

	}

	private uint[] GetMaxArmor(PlayerTitanPart ptp) {
		uint maxArmor = 0;
		uint maxDamage = 0;

		uint fuseArmor = 0;
		uint fuseDmg = 0;

		string id = ptp.getIdForMinMax();
		
		ObmelorDictionary<TitanPartModification, uint> dicppt = GameDataManager.Instance.pieceStats[ptp.titanPart.titanClass][id];
		maxArmor = ptp.titanPart.partType == TitanPartType.ARM ? 0 : dicppt[ptp.titanPart.partModification];
		maxDamage = ptp.titanPart.partType == TitanPartType.ARM ? dicppt[ptp.titanPart.partModification] : 0;
		
		fuseArmor = ptp.maxLevel;
		fuseDmg = ptp.maxLevel;
		// rank = ceil(i / 10) gives 1 for levels 1 to 10, 2 for 11 to 20 and 3 for 21 to 30. Each
		// pass overwrites both values, so the result is the rank_3 multiplier times the part's
		// armor and damage, rounded to the nearest integer.
		for(int i = 1; i <= 30; i++) {
			int rank = Mathf.CeilToInt(i / 10f);
			// The fuse table key is the lowercased part type and category joined by an underscore.
			string fuseId = string.Format("{0}_{1}", ptp.titanPart.partType.ToString().ToLower(), ptp.titanPart.titanCategory.ToString().ToLower());
			fuseArmor =(uint)Mathf.RoundToInt( GameDataManager.Instance.objFuse["armor"].AsObject[fuseId].AsObject[     "rank_"+rank].AsFloat * ptp.armor );
			fuseDmg = (uint)Mathf.RoundToInt(GameDataManager.Instance.objFuse["dmg"].AsObject[fuseId].AsObject[     "rank_"+rank].AsFloat * ptp.damage );
		}

		return new uint[] { fuseArmor, fuseDmg };
	}
}
