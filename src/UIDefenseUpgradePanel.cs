/*
 * Details panel for one evolution slot, and the only place here that spends an upgrade point. Init
 * copies the slot's evolution data and picks the same stat icon the slot uses; RefreshData then
 * sets the texts, the upgrade button, the max-reached badge and the stat lines. AddPointPressed
 * writes the upgrade to the player, raises the building's used points, saves, and then refreshes
 * this panel, the slot, the controller and the owning defense tile, the last through RefreshData.
 * The panel depends on the slot given to Init, because RefreshData reaches the defense tile
 * through ui.uiDefense.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDefenseUpgradePanel : MonoBehaviour
{
    private UIDefenseUpgrade ui;
    private DefenseEvoData evolutionData;

    public Text title;
    public Text description;
    public Image img;
    public Button btnUpgrade;
    public Image maxReached;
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


    void OnDestroy()
    {
        lblDamage = null;
        lblArmor = null;
        lblBonusDps = null;
        lblRange = null;
        lblBonusShield = null;
        rootDamage = null;
        rootArmor = null;
        rootBonusDps = null;
        rootRange = null;
        rootBonusShield = null;
        ui = null;
        evolutionData = null;
        title = null;
        description = null;
        CleanUpUtils.CleanUp(ref maxReached);
        CleanUpUtils.CleanUp(ref img);
        controller = null;
        CleanUpUtils.CleanUp(ref btnUpgrade);
    }

    public void Init(UIDefenseUpgrade ded)
    {
        ui = ded;
        evolutionData = ded.evolutionData;


        string typeImage = string.Empty;

        // The suffix priority is the same as in UIDefenseUpgrade.Init: armor, then dps, then bonus
        // (empty suffix), then range.
        if (evolutionData.armor != 0)
        {
            typeImage = "_armor";
        }
        else if (evolutionData.dps != 0)
        {
            typeImage = "_damage";
        }
        else if (evolutionData.bonus != 0)
        {
            typeImage = string.Empty;
        }
        else if (evolutionData.range != 0)
        {
            typeImage = "_range";
        }

        string imageName = string.Format("{0}{1}_bonus", evolutionData.turret, typeImage);
        Texture2D tex = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>("turrets/bonuses/" + imageName);
        if (tex != null)
        {
            Sprite spr = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), Vector2.one * 0.5f);
            img.sprite = spr;

        }
        else
        {
            Debug.Log("Missing turrets/bonuses/" + imageName);
        }
       
        RefreshData();
    }
    void RefreshData()
    {
        title.text = LocalizationManager.Instance.GetText(evolutionData.title);
        description.text = LocalizationManager.Instance.GetText(evolutionData.description);

        int currentPoint = -1;

        if (PlayerManager.Instance.player.defenses.ContainsKey(evolutionData.turret))
        {
            PlayerDefenseInfo defense = PlayerManager.Instance.player.defenses[evolutionData.turret];
            // Evolution numbers start at 1 and the player's point list starts at 0. Without that
            // many entries the point stays -1.
            if (evolutionData.evo <= defense.evos.Count)
            {
                currentPoint = defense.evos[evolutionData.evo-1];
            }
        }

        DefenseBuilding currentBase = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
        // Upgrading needs two things: the evolution must be reached (points are not -1), and the
        // building must have points left. For example, with 4 of 5 level points used the button
        // works; with 5 of 5 it does not.
        btnUpgrade.interactable = currentPoint != -1 && currentBase.usedPoints < GameDataManager.Instance.defenseBuildingData[currentBase.currentLevel].points;
        // -1 is below any positive maximum, so an evolution that is not reached still shows the
        // button, but it cannot be pressed. At the maximum the button hides and the max-reached
        // badge shows.
        btnUpgrade.gameObject.SetActive(currentPoint < evolutionData.pointsMax);
        maxReached.gameObject.SetActive(currentPoint == evolutionData.pointsMax);


        SetStats();

        // Passes the change on to the defense tile that owns the slot, so its stat labels update
        // as well.
        ui.uiDefense.Refresh();
    }
    public void AddPointPressed()
    {

        bool upgraded = PlayerManager.Instance.player.AddTurretUpgrade(evolutionData);

        DefenseBuilding currentMissionBase = (DefenseBuilding)PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
        // Used points go up after the call above whichever way it turns out; only the controller's
        // full refresh depends on its result.
        currentMissionBase.usedPoints += 1;


        PlayerManager.Instance.player.SaveData();
        RefreshData();
        ui.Refresh();
        controller.RefreshPoints();
        if (upgraded)
        {
            controller.RefreshData();
        }

        // RefreshData runs again after the controller has been notified, so this panel shows the
        // state after any changes the controller made.
        controller.DefenseUpgraded(evolutionData.turret, evolutionData.evo);

        RefreshData();
    }
    /// <summary>
    /// Each line reads "+percent (current total)". A line shows only when this evolution changes
    /// that stat and the player's current total is above zero. The bonus lines also need the id
    /// returned for the turret name to be 13 for DPS or 14 for shield.
    /// </summary>
    void SetStats()
    {
        float armor = PlayerManager.Instance.player.GetDefenseArmor(evolutionData.turret);
        lblArmor.text = string.Format("<color=white>+{0}%</color> ({1})", Tools.GetFormatedNumberString(evolutionData.armor), Tools.GetFormatedNumberString(armor));
        rootArmor.gameObject.SetActive(evolutionData.armor != 0 && armor > 0);

        float damage = PlayerManager.Instance.player.GetDefenseDamage(evolutionData.turret);
        lblDamage.text = string.Format("<color=white>+{0}%</color> ({1})", Tools.GetFormatedNumberString(evolutionData.dps), Tools.GetFormatedNumberString(damage));
        rootDamage.gameObject.SetActive(evolutionData.dps != 0 && damage > 0);

        float range = PlayerManager.Instance.player.GetDefenseRange(evolutionData.turret);
        lblRange.text = string.Format("<color=white>+{0}%</color> ({1})", Tools.GetFormatedNumberString(evolutionData.range), Tools.GetFormatedNumberString(range));
        rootRange.gameObject.SetActive(evolutionData.range != 0 && range > 0);
        float bonus = PlayerManager.Instance.player.GetDefenseBonus(evolutionData.turret);
        lblBonusDps.text = string.Format("<color=white>+{0}%</color> ({1})", Tools.GetFormatedNumberString(evolutionData.bonus), Tools.GetFormatedNumberString(bonus));
        lblBonusShield.text = string.Format("<color=white>+{0}%</color> ({1})", Tools.GetFormatedNumberString(evolutionData.bonus), Tools.GetFormatedNumberString(bonus));
        rootBonusShield.gameObject.SetActive(evolutionData.bonus != 0 && bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(evolutionData.turret) == 14);
        rootBonusDps.gameObject.SetActive(evolutionData.bonus != 0 && bonus > 0 && DefenseEditorManager.getDefenseIDBasedOnName(evolutionData.turret) == 13);
    }
}
