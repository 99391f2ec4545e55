/*
 * Fills one selectable defense tile: it shows the localized name and type, a thumbnail, a locked
 * or unlocked look, the player's current stats, and one child UIDefenseUpgrade per evolution. Init
 * must run before Refresh or Pressed, because it stores the defense name, data and controller that
 * both of them read. The lock state comes from the turret count for this defense in the table row
 * for the player's DEFENSE building level. The tile joins the controller's toggle group, and
 * Pressed reports to the controller only when the toggle has been turned on.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefense : MonoBehaviour
{
    public Text lblTitle;
    public Text lblType;

    public Image img;
    public GameObject locked;

    public UIDefenseUpgrade[] upgrades;

    [HideInInspector]
    public DefenseEvolutionController controller;


    public GameObject rootDamage;
    public GameObject rootArmor;
    public GameObject rootBonusDps;
    public GameObject rootRange;
    public GameObject rootBonusShield;

    public Text lblDamage;
    public Text lblArmor;
    public Text lblBonusDps;
    public Text lblRange;
    public Text lblBonusShield;

    [HideInInspector]
    public string defenseName;
    [HideInInspector]
    public DefenseData defenseData;

    void OnDestroy()
    {
        controller = null;
        rootDamage = null;
        rootArmor = null;
        rootBonusDps = null;
        rootRange = null;
        rootBonusShield = null;
        lblDamage = null;
        lblArmor = null;
        lblBonusDps = null;
        lblRange = null;
        lblBonusShield = null;
        defenseData = null;
        locked = null;
        lblTitle = null;
        lblType = null;
        CleanUpUtils.CleanUp(ref img);
        CleanUpUtils.CleanUp<UIDefenseUpgrade>(ref  upgrades);
    }

    public void Init(string defense, DefenseData dd, DefenseEvolutionController aController)
    {
        defenseName = defense;
        defenseData = dd;
        controller = aController;
        // The name key is built from the defense name. For a defense named "mortar" the key is
        // "tid_defense_name_mortar".
        lblTitle.text = LocalizationManager.Instance.GetText("tid_defense_name_" + defenseName);
        lblType.text = LocalizationManager.Instance.GetText(defenseData.defenseType);

        // The model suffix is added to the thumbnail path. Different models of the same defense
        // therefore load different thumbnails.
        Texture2D tex = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>("turrets/thumbs/" + defenseName + PlayerManager.Instance.player.GetModelSuffix(defenseName));
        if (tex != null)
        {
            // The pivot is Vector2.zero, the bottom-left corner, and SetNativeSize then sizes the
            // image to the texture's pixels.
            Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.zero);
            img.sprite = spr;
            img.SetNativeSize();
        }
        else
        {
            Debug.Log("Missing turrets/thumbs/" + defenseName);

        }

        int currentMissionBaseLevel = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel;
        Color col = img.color;
        // A count above zero in the table row for the current building level means the defense is
        // available. A count of zero gives the disabled material and the locked overlay.
        if (GameDataManager.Instance.defenseBuildingData[currentMissionBaseLevel].turrets[defenseName] > 0)
        {
            img.material = null;
            locked.SetActive(false);
        }
        else
        {
            img.material = SharedImagesManagerEx.Instance.disabledUI;
            col.a = GameDataManager.Instance.defenseBuildingData[currentMissionBaseLevel].turrets[defenseName] > 0? 1 : 1;
            locked.SetActive(true);
        }
        img.color = col;

        GetComponent<Toggle>().group = controller.toggleGroup;
        // Evolution data is keyed from 1, so loop index i reads evolution i+1 but the player's
        // point list at i. The upgrades array needs at least numEvos entries.
        for(int i=0; i<GameDataManager.Instance.numEvos; i++){
			
            DefenseEvoData d = GameDataManager.Instance.defensesEvos[i+1][defenseName];
            // -1 stands for "no points yet". It is used when the player does not own this defense
            // or has not reached this evolution, and the upgrade tile then shows its images
            // disabled.
            int currentPoint = -1;
            if (PlayerManager.Instance.player.defenses.ContainsKey(defenseName))
            {
                PlayerDefenseInfo defense2 = PlayerManager.Instance.player.defenses[defenseName];
                if (i < defense2.evos.Count)
                {
                    currentPoint = defense2.evos[i];
                }
            }

            upgrades[i].Init(d, currentPoint,controller,this);
        }

        SetStats();
    }

    /// <summary>
    /// Updates only the stat labels. The thumbnail, the lock state and the upgrade tiles are left
    /// as they are; UIDefenseUpgradePanel calls this after a point is spent.
    /// </summary>
    public void Refresh()
    {

        SetStats();

    }
    public void Pressed()
    {
        if (GetComponent<Toggle>().isOn)
            controller.DefensePressed(this);
    }


    /// <summary>
    /// Each stat row is hidden when its value is zero or less. Armor and damage are rounded to
    /// whole numbers before formatting, so 12.6 shows as 13.
    /// </summary>
    public void SetStats()
    {
        float armor = PlayerManager.Instance.player.GetDefenseArmor(defenseName);

        lblArmor.text = Tools.GetFormatedNumberString(Mathf.RoundToInt(armor));
        rootArmor.gameObject.SetActive(armor > 0);

        float damage = PlayerManager.Instance.player.GetDefenseDamage(defenseName);
        lblDamage.text = Tools.GetFormatedNumberString(Mathf.RoundToInt(damage));
        rootDamage.gameObject.SetActive(damage > 0);

        float bonus = PlayerManager.Instance.player.GetDefenseBonus(defenseName);
        lblBonusShield.text = Tools.GetFormatedNumberString(Mathf.RoundToInt(bonus));
        // The DPS label shows the bonus unrounded, while the shield label above shows it rounded.
        // Which of the two rows appears depends on the id returned for this defense name: 13 or
        // 14.
        lblBonusDps.text = Tools.GetFormatedNumberString(bonus);
        rootBonusDps.gameObject.SetActive(bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(defenseName) == 13);
        rootBonusShield.gameObject.SetActive(bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(defenseName) == 14);
    }
}
