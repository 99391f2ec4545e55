/*
 * Builds a tooltip popup for one titan part, filling in its collection title, rarity, class and
 * type, star count, current and maximum-level stats, resistances, set membership and up to two
 * set-bonus lines. Init is the entry point; Close and GoToFuserPressed depend on the position key
 * and assembler controller it stores. The part picture loads asynchronously, and
 * FinishedDowloadingAssetBundle fills it in when the bundle arrives. SetBonus and AddLine share
 * _bonusIndex, which Init resets on every call. While insidePopupManager is set, Update holds the
 * panel's vertical anchored position at zero.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

public class PopupPieceTooltip : MonoBehaviour
{
    /// <summary>
    /// When true, Update resets the anchored y to 0 on every frame.
    /// </summary>
    public bool insidePopupManager = true;


    public Text lblTitle;
    public Text lblDesc;

    public Image[] changingColor;
    public GameObject[] stars;

    public Image pieceImage;
    public Text pieceLevel;
    public Text pieceValue;
    public Text pieceValueType;
    public Text pieceLevelMax;
    public Text pieceValueMax;
    public Text pieceValueTypeMax;
	public Text assaultText;
	public Image modImage;
	public Text[] eachBodySetPart;
    public Color32 gradientTopColor;
    public Color32 gradienetBottomColor;
	public Image[] eachPieceImage;
	public Text[] bonuses;

    public Text energyResist;
    public Text balisticResist;
    public Text energyResistMax;
    public Text balisticResistMax;
    public PlayerTitanPart ptp;
    public Text noFuseButton;
    public Button fuseButton;
    public NewAssemblerController assemblerController;

    /// <summary>
    /// Position key stored by Init and handed back to PopupManager on Close.
    /// </summary>
    private string _pos;
	/// <summary>
	/// Index of the next free entry in bonuses; AddLine advances it and SetBonus hides every entry
	/// from it onward.
	/// </summary>
	private uint _bonusIndex;

    void OnDestroy()
    {
        ptp = null;
        noFuseButton = null;
        assemblerController = null;
        energyResist = null;
        balisticResist = null;
        energyResistMax = null;
        balisticResistMax = null;
        pieceLevel = null;
        pieceValue = null;
        pieceValueType = null;
        pieceLevelMax = null;
        pieceValueMax = null;
        pieceValueTypeMax = null;
        assaultText = null;
        lblTitle = null;
        lblDesc = null;
        CleanUpUtils.CleanUp(ref fuseButton);
        CleanUpUtils.CleanUp(ref modImage);
        CleanUpUtils.CleanUp(ref eachBodySetPart);
        CleanUpUtils.CleanUp(ref eachPieceImage);
        CleanUpUtils.CleanUp(ref bonuses);
        CleanUpUtils.CleanUp(ref changingColor);
        CleanUpUtils.CleanUp(ref stars);
        CleanUpUtils.CleanUp(ref pieceImage);
    }
    /// <summary>
    /// pos is kept for Close, and aAssembleController decides the fuse buttons and is what
    /// GoToFuserPressed calls. allSet selects the all-coloured set-text mode, and showClose is not
    /// read here.
    /// </summary>
    public void Init(PlayerTitanPart aPtp, string pos, bool showClose, NewAssemblerController aAssembleController, bool allSet= false)
    {
        ptp = aPtp;
        assemblerController = aAssembleController;
        _pos = pos;
		_bonusIndex = 0;
		// Placeholder text for every bonus line, which stays if the part's class has no bonus for
		// its modification.
		foreach (Text text in bonuses)
        {
			text.text = "-";
		}

		// The collection is looked up by class, category, attack type and modification, and its id
		// forms the localization key for the title.
		TitanCollectionData titanCollection = GameDataManager.Instance.GetTitanCollectionData(ptp.titanPart.titanClass, ptp.titanPart.titanCategory, ptp.titanPart.attackType, ptp.titanPart.partModification);

		lblTitle.text = LocalizationManager.Instance.GetText("tid_collections_name_" + titanCollection.id);
		lblDesc.text = ptp.rarity.ToString().ToUpper() + " " + ptp.titanPart.titanClass.ToString().ToUpper() + " " + ptp.titanPart.partType.ToString().ToUpper();

        Color c = TitanPart.GetColorForThisPiece(ptp);
        foreach (Image img in changingColor)
        {
            img.color = c;
        }

        // The first numStars star objects are switched on and the rest off; with 3 stars and 5
        // objects, slots 0 to 2 show and 3 to 4 hide. numStars must not exceed stars.Length.
        int numStars = Utils.GetNumStarsByCategory(ptp.titanPart.titanCategory);
        int g = 0;
        for (; g < numStars; g++)
        {
            stars[g].gameObject.SetActive(true);
        }
        for (; g < stars.Length; g++)
        {
            stars[g].gameObject.SetActive(false);
        }
		pieceLevel.text = LocalizationManager.Instance.GetText("tid_level") + " " + ptp.level;

		// Arms show damage and every other part type shows armor. The label key for arms depends
		// on whether the attack type is RANGED or melee.
		uint amount = ptp.titanPart.partType == TitanPartType.ARM ? ptp.damage : ptp.armor;
		string type = ptp.titanPart.partType == TitanPartType.ARM ? (ptp.titanPart.attackType == AttackType.RANGED ? "tid_tooltip_ranged_damage" : "tid_tooltip_melee_damage") : "tid_tooltip_armor";
		
		pieceValue.text = amount.GetFormatedNumberString();
        string value = LocalizationManager.Instance.GetText(type);
		pieceValueType.text = value;
		pieceValueTypeMax.text = value;

		// The maximum level is read from the fuse config under "const" and "level_max".
		pieceLevelMax.text = LocalizationManager.Instance.GetText("tid_max_level") + " ( " + GameDataManager.Instance.objFuse["const"].AsObject["level_max"].AsInt + " )";

        // A clone carries the current damage, armor and level so that GetMaxArmor(true) can
        // produce the max-level figure shown beside the current one.
        PlayerTitanPart fakePtp = ptp.Clone(false);
		fakePtp.damage = ptp.damage;
		fakePtp.armor = ptp.armor;
		fakePtp.level = ptp.level;
        uint newamount = ptp.titanPart.partType == TitanPartType.ARM ? fakePtp.GetMaxArmor(true).damage : fakePtp.GetMaxArmor(true).armor;
		
		pieceValueMax.text = newamount.GetFormatedNumberString();

        energyResist.text = ptp.rese.ToString("F1") + "%";
        balisticResist.text = ptp.resb.ToString("F1") + "%";
        // A second clone, without the copied stats, supplies the max-level resistances.
        PlayerTitanPart newFakePtp = ptp.Clone(false);
        newFakePtp = newFakePtp.GetMaxArmor(true);
        energyResistMax.text = newFakePtp.rese.ToString("F1") + "%";
        balisticResistMax.text = newFakePtp.resb.ToString("F1") + "%";
        modImage.sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titanPart.partModification);
		assaultText.text = LocalizationManager.Instance.GetText("tid_" + ptp.titanPart.partModification.ToString().ToLower() + "_set_name");
        // With a titan, each of the four slots shows the modification icon of the matching
        // equipped part, in the order body, left arm, right arm, legs.
        if (ptp.titan != null)
        {
            eachPieceImage[0].sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titan.body.titanPart.partModification);
            eachPieceImage[1].sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titan.arm_left.titanPart.partModification);
            eachPieceImage[2].sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titan.arm_right.titanPart.partModification);
            eachPieceImage[3].sprite = SharedImagesManagerEx.Instance.GetModificationIcon(ptp.titan.legs.titanPart.partModification);
        }
        // With a titan, all four slots show. Without one, only the slot matching this part's type
        // shows, and slot 2 never does. A lone ARM part, for example, shows only slot 1.
        eachPieceImage[0].gameObject.SetActive(ptp.titan != null || ptp.titanPart.partType == TitanPartType.BODY);
        eachPieceImage[1].gameObject.SetActive(ptp.titan != null || ptp.titanPart.partType == TitanPartType.ARM);
        eachPieceImage[2].gameObject.SetActive(ptp.titan != null);
        eachPieceImage[3].gameObject.SetActive(ptp.titan != null || ptp.titanPart.partType == TitanPartType.LEGS);

		// The bonus table for the class is keyed by the CRC32 of the lowercase modification name
		// as UTF-8. If the key is missing, SetBonus is skipped and the lines keep their "-" text.
		uint bonusCrc = DamienG.Security.Cryptography.Crc32.Compute(Encoding.UTF8.GetBytes(ptp.titanPart.partModification.ToString().ToLower()));
        if (GameDataManager.Instance.bonuses[ptp.titanPart.titanClass].ContainsKey(bonusCrc))
        {
            TitanBonus titanBonus = GameDataManager.Instance.bonuses[ptp.titanPart.titanClass][bonusCrc];
            SetBonus(titanBonus);
        }

        // loads the image of the current equipped part
        ThumbsLoaderHelper.GetPieceAssets(ptp.titanPart.partType == TitanPartType.ARM ? TitanArm.RIGHT : TitanArm.LEFT, ptp, FinishedDowloadingAssetBundle, pieceImage.transform);
        // The image is black until FinishedDowloadingAssetBundle assigns a sprite and turns it
        // white.
        if (pieceImage.sprite == null)
            pieceImage.color = Color.black;

        // With a titan the list holds body, right arm, left arm and legs in that order; otherwise
        // it holds just this part.
        List<PlayerTitanPart> allParts = new List<PlayerTitanPart>();
            if (ptp.titan != null)
            {
                allParts.Add(ptp.titan.body);
                allParts.Add(ptp.titan.arm_right);
                allParts.Add(ptp.titan.arm_left);
                allParts.Add(ptp.titan.legs);
            }
            else
            {
                allParts.Add(ptp);
            }
            SetColorsToSetTexts(allSet, allParts);

        // The no-fuse label shows when there is no controller or no titan. The fuse button needs
        // both plus a collected titan, so both are hidden when the titan is not collected.
        noFuseButton.gameObject.SetActive(assemblerController == null || ptp.titan == null);
        fuseButton.gameObject.SetActive(assemblerController != null && ptp.titan != null && ptp.titan.collected); 
    }

    /// <summary>
    /// There are three modes. allSet gives every set text and every active bonus line the gradient
    /// colours. With a titan, each set text gets the gradient only if its part shares this part's
    /// modification and is grey otherwise, and bonus lines turn grey. A lone part colours only the
    /// slot matching its type, and slot 2 stays grey.
    /// </summary>
    private void SetColorsToSetTexts(bool allSet, List<PlayerTitanPart> allParts)
    {

        if (allSet)
        {
            for (int i = 0; i < eachBodySetPart.Length; i++)
            {
                eachBodySetPart[i].GetComponent<Gradient>().topColor = gradientTopColor;
                eachBodySetPart[i].GetComponent<Gradient>().bottomColor = gradienetBottomColor;
            }
            foreach (Text bonus in bonuses)
            {
                if (bonus.gameObject.activeSelf)
                {
                    bonus.GetComponent<Gradient>().topColor = gradientTopColor;
                    bonus.GetComponent<Gradient>().bottomColor = gradienetBottomColor;
                }
            }
        }
        else if (ptp.titan != null)    // the top bodyset
        {
            for (int i = 0; i < allParts.Count; i++)
            {
                eachBodySetPart[i].GetComponent<Gradient>().topColor = allParts[i].titanPart.partModification != ptp.titanPart.partModification ? (Color32)Color.grey: gradientTopColor;
                eachBodySetPart[i].GetComponent<Gradient>().bottomColor = allParts[i].titanPart.partModification != ptp.titanPart.partModification ? (Color32)Color.grey : gradienetBottomColor;
            }
            foreach (Text bonus in bonuses)
            {
                if (bonus.gameObject.activeSelf)
                {
                    bonus.GetComponent<Gradient>().topColor = Color.grey;
                    bonus.GetComponent<Gradient>().bottomColor = Color.grey;
                }
            }
        }
        else
        {
            eachBodySetPart[0].GetComponent<Gradient>().topColor = ptp.titanPart.partType != TitanPartType.BODY ? (Color32)Color.grey : gradientTopColor; ;
            eachBodySetPart[0].GetComponent<Gradient>().bottomColor = ptp.titanPart.partType != TitanPartType.BODY ? (Color32)Color.grey : gradienetBottomColor;

            eachBodySetPart[1].GetComponent<Gradient>().topColor = ptp.titanPart.partType != TitanPartType.ARM ? (Color32)Color.grey : gradientTopColor; ;
            eachBodySetPart[1].GetComponent<Gradient>().bottomColor = ptp.titanPart.partType != TitanPartType.ARM ? (Color32)Color.grey : gradienetBottomColor;
             
            eachBodySetPart[2].GetComponent<Gradient>().topColor = Color.grey;
            eachBodySetPart[2].GetComponent<Gradient>().bottomColor = Color.grey;

            eachBodySetPart[3].GetComponent<Gradient>().topColor = ptp.titanPart.partType != TitanPartType.LEGS ? (Color32)Color.grey : gradientTopColor; ;
            eachBodySetPart[3].GetComponent<Gradient>().bottomColor = ptp.titanPart.partType != TitanPartType.LEGS ? (Color32)Color.grey : gradienetBottomColor;
            foreach (Text bonus in bonuses)
            {
                if (bonus.gameObject.activeSelf)
                {
                    bonus.GetComponent<Gradient>().topColor = Color.grey;
                    bonus.GetComponent<Gradient>().bottomColor = Color.grey;
                }
            }
        }
    }

	/// <summary>
	/// Only stats above 1.0 produce a line, checked in the fixed order armor, ballistic, energy,
	/// melee, movement speed, range. Since AddLine stops at two, later qualifying stats are
	/// dropped.
	/// </summary>
	private void SetBonus(TitanBonus bonus)
    {
		if(bonus.stats.armor > 1.0f)
        {
            AddLine(bonus.stats.armor, TitanStatsType.ARMOR);
		}
        if (bonus.stats.balisticResistance > 1.0f)
        {
            AddLine(bonus.stats.balisticResistance, TitanStatsType.BALISTIC_RESISTANCE);
		}
        if (bonus.stats.energyResistance > 1.0f)
        {
            AddLine(bonus.stats.energyResistance, TitanStatsType.ENERGY_RESISTANCE);
		}
        if (bonus.stats.meleeDamage > 1.0f)
        {
            AddLine(bonus.stats.meleeDamage, TitanStatsType.MELEE_DAMAGE);
		}
        if (bonus.stats.movementSpeed > 1.0f)
        {
            AddLine(bonus.stats.movementSpeed, TitanStatsType.MOVEMENT_SPEED);
		}
        if (bonus.stats.rangeDamage > 1.0f)
        {
            AddLine(bonus.stats.rangeDamage, TitanStatsType.RANGE_DAMAGE);
		}

		// Disable unused lines
		for (uint i = _bonusIndex; i < bonuses.Length; i++)
        {
			bonuses[i].gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// It writes at most two lines and ignores any call once _bonusIndex reaches 2. Resistances
    /// print the raw value, and other stats print as a multiplier percentage: 1.25 becomes "+25%".
    /// </summary>
    private void AddLine(float value, TitanStatsType type)
    {
		if (_bonusIndex >= 2)
			return;
		
		bonuses[_bonusIndex].gameObject.SetActive(true);
	    if (type == TitanStatsType.BALISTIC_RESISTANCE || type == TitanStatsType.ENERGY_RESISTANCE)
		    bonuses[_bonusIndex].text = string.Format("+{0}% {1}", value.ToString(), LocalizationManager.Instance.GetText(type));
		else
			bonuses[_bonusIndex].text = string.Format("+{0}% {1}", ((value - 1) * 100).ToString(), LocalizationManager.Instance.GetText(type));
		_bonusIndex++;
	}
    
    /// <summary>
    /// This is the asset loader callback. It returns early if pieceImage is gone by then, takes the
    /// third object of the bundle as the sprite, removes the "abSign" child, and hides the image
    /// when the sprite is null.
    /// </summary>
    public void FinishedDowloadingAssetBundle(UnityEngine.Object[] arr)
    {
        if (pieceImage == null)
        {
            return;
        }
        Sprite spr = (Sprite)(arr[2]);

        Transform abImage = pieceImage.transform.Find("abSign");
        if (abImage != null)
            Destroy(abImage.gameObject);

        pieceImage.sprite = spr;
        pieceImage.color = Color.white;
        pieceImage.gameObject.SetActive(spr != null);
    }

    /// <summary>
    /// It passes _pos from Init so PopupManager can close the matching tooltip, and it sets
    /// IGNORE_NEXT_TAP_ON_GRID before playing the back click.
    /// </summary>
    public void Close()
    {
        PopupManager.Instance.ClosePopupPieceTooltip(gameObject.GetComponent<RectTransform>(), _pos);
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
    }

    /// <summary>
    /// If the player cannot fuse, an alert shows and the tooltip stays open. Otherwise the tooltip
    /// closes first, then the controller moves to the fuser. The button that calls this is only
    /// visible when assemblerController is set.
    /// </summary>
    public void GoToFuserPressed()
    {
        if (!PlayerManager.Instance.player.canFuse)
        {
            PopupManager.Instance.ShowAlertPopup(LocalizationManager.Instance.GetText("tid_alert_fuser_locked_title"), LocalizationManager.Instance.GetText("tid_alert_fuser_locked_desc"), null, true, false);
            return;
        }
        Close();
        assemblerController.GoToFuser();
    }

    void Update()
    {
        if (!insidePopupManager)
            return;
        RectTransform pos = GetComponent<RectTransform>();
        pos.anchoredPosition = new Vector2(pos.anchoredPosition.x, 0);
    }
}
