/*
 * Shows the detail view for the defense tile that is selected. It sets the localized title and
 * description, a "level required" message while the defense is locked, a stat block, and a live 3D
 * model of the turret under root. Init takes a UIDefense that has already been set up, and reads
 * that tile's defenseName and defenseData. Before each new model is built, the previous one is
 * destroyed. The model's own scripts and Animator are turned off, and a BasicRotateTurret is added
 * so the model only turns for display.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefensePanel : MonoBehaviour
{
    public Text title;
    public Text desc;
    public Text locked;


    public GameObject root;

    public UIDefense defense;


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

    void OnDestroy()
    {
        title = null;
        desc = null;
        locked = null;
        root = null;
        defense = null;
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
    }
    public void Init(UIDefense aDefense)
    {
        defense = aDefense;
        title.text = LocalizationManager.Instance.GetText("tid_defense_name_" + defense.defenseName);
        desc.text = LocalizationManager.Instance.GetText("tid_defense_" + defense.defenseName + "_desc");

        int level = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE).currentLevel;
        // A turret count of zero at the current DEFENSE building level means locked. The message
        // then gets the building level at which this turret unlocks.
        if (GameDataManager.Instance.defenseBuildingData[level].turrets[aDefense.defenseName] == 0)
        {
            locked.gameObject.SetActive(true);
            locked.text = LocalizationManager.Instance.GetText("tid_level_NUM_required", GameDataManager.Instance.GetTurretUnlockLevel(defense.defenseName));
        }
        else
        {
            locked.gameObject.SetActive(false);
        }

        // Only the first child is destroyed, so root is expected to hold at most the one model
        // placed by the previous Init. Unity's Destroy takes effect at the end of the frame.
        if (root.transform.childCount > 0)
        {
            Destroy(root.transform.GetChild(0).gameObject);
        }

        string prefab = defense.defenseData.prefab + PlayerManager.Instance.player.GetModelSuffix(defense.defenseName);
        GameObject defenseObj = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("turrets/models/" + prefab, null, null, ECachingLoaderOptions.PrefabsPreCache);
        // Scripts are turned off on the loaded prefab itself, before LoadObject makes the copy.
        // The copy then starts with its gameplay behaviours inactive.
        MonoBehaviour[] scripts = defenseObj.GetComponents<MonoBehaviour>();
        foreach (MonoBehaviour script in scripts)
        {
            script.enabled = false;
        }

        GameObject go = ObjectsInstantiator.LoadObject(defenseObj);
        // The model is reset to root's local origin with unit scale and no rotation. Root's own
        // scale, set below from the defense data, then sizes the model.
        go.transform.SetParent(root.transform);
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        go.AddComponent<BasicRotateTurret>();
        if(go.GetComponent<Animator>()!=null){
            go.GetComponent<Animator>().enabled = false;
        }

        root.transform.localScale = Vector3.one * defense.defenseData.scale;

        SetStats();

	}
    /// <summary>
    /// Unlike UIDefense.SetStats, this also shows range, and it formats every value unrounded. A
    /// row is hidden when its value is zero or less.
    /// </summary>
    void SetStats()
    {
        float armor = PlayerManager.Instance.player.GetDefenseArmor(defense.defenseName);
        lblArmor.text = Tools.GetFormatedNumberString(armor);
        rootArmor.gameObject.SetActive(armor > 0);

        float damage = PlayerManager.Instance.player.GetDefenseDamage(defense.defenseName);
        lblDamage.text = Tools.GetFormatedNumberString(damage);
        rootDamage.gameObject.SetActive(damage > 0);

        float range = PlayerManager.Instance.player.GetDefenseRange(defense.defenseName);
        lblRange.text = Tools.GetFormatedNumberString(range);
        rootRange.gameObject.SetActive(range > 0);

        float bonus = PlayerManager.Instance.player.GetDefenseBonus(defense.defenseName);
        lblBonusShield.text = Tools.GetFormatedNumberString(bonus);
        lblBonusDps.text = Tools.GetFormatedNumberString(bonus);
        // Only one of the two bonus rows can show: the DPS row when the id returned for this
        // defense name is 13, and the shield row when it is 14.
        rootBonusDps.gameObject.SetActive(bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(defense.defenseName) == 13);
        rootBonusShield.gameObject.SetActive(bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(defense.defenseName) == 14);
    }
}
