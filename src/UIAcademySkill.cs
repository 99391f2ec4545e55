/*
 * Shows one academy skill card and handles upgrading it. Init chooses one of three layouts. The
 * locked layout is used when there is no pilot or the skill is not learned, and shows the pilot
 * level that unlocks the skill. The upgradable layout shows the cost and the level-up button, and
 * the MAX layout is used otherwise. Init then fills in the stats for the shown level.
 * LevelUpPressed charges the cost, sends the upgrade and raises the skill level, and
 * DoLevelUpAnimation then plays an effect. While that effect runs, blockUpdate stops Update from
 * resetting the button from skill point availability.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAcademySkill : UISkill {

	public GameObject panelNormal;
	public GameObject panelMax;
	public GameObject panelMaxMax;
	public Gradient gradientLevelNormal;

	public Color[] notMaxColorsGradient;
	public Color[] maxColorsGradient;

	public Text lblLevelNormal;
	public Text lblLevelOrMax;
	public Text lblMaxMax;
	public PayResourcesButton cost;
	
	public AcademyController controller;
  public Text lblType;
  public Text lblRange;
  public Text lblDuration;
  public Text lblCooldown;
  public Text lblValue;
  public Text lblDescInfo;
  public Button btnLevelUp;
  public GameObject lockedPanel;
  public GameObject unlockedPanel;
  public Text lblLevelUpInfo;
  public GameObject rootInfo;

  private GameObject _justUnlockedFx = null;
  private bool blockUpdate = false;

  public  override void Init(string pilotName, PlayerPilot pilot, string skillName, int buildingLevel, int pilotLevel, AcademyController aController){
  	base.Init(pilotName, pilot, skillName, buildingLevel, pilotLevel, aController);
    controller = aController;
    
    // Stays 1 in both locked layouts, so those show level-1 stats.
    int level = 1;

    // These are reset on every call so a card last shown as MAX goes back to normal colours and
    // "LVL".
    gradientLevelNormal.topColor = notMaxColorsGradient[0];
    gradientLevelNormal.bottomColor = notMaxColorsGradient[1];
    lblLevelOrMax.text = "LVL";

    blockUpdate = false;

    if (pilot == null) {
      panelNormal.SetActive(false);
      panelMax.SetActive(false);
      panelMaxMax.SetActive(true);
      
      lockedPanel.SetActive(true);
      unlockedPanel.SetActive(false);
      cost.gameObject.SetActive(false);
      lblMaxMax.gameObject.SetActive(true);
      // With no PlayerPilot, the unlock level is looked up in game data by pilotName.
      lblMaxMax.text = LocalizationManager.Instance.GetText("tid_skill_max_pilot_level", GameDataManager.Instance.pilots[pilotName].GetLevelUnlock(skillName));
    }
    else if (!pilot.skills.ContainsKey(skillName)) {
      panelNormal.SetActive(false);
      panelMax.SetActive(false);
      panelMaxMax.SetActive(true);
      
      lockedPanel.SetActive(true);
      unlockedPanel.SetActive(false);
      cost.gameObject.SetActive(false);
      lblMaxMax.gameObject.SetActive(true);
      lblMaxMax.text = LocalizationManager.Instance.GetText("tid_skill_max_pilot_level", GameDataManager.Instance.pilots[pilot.name].GetLevelUnlock(skillName));
    }
    else if (pilot.skills[skillName] < pilot.level) {
      // check if the skill it wasnt shown
    List<string> juskills = pilot.justUnlockedSkills;
    // The just-unlocked effect plays only once: removing the skill from the list makes later Init
    // calls skip it, and LevelUpPressed destroys the effect.
    if (juskills.Contains(skillName)) {
        juskills.Remove(skillName);
        _justUnlockedFx = CreateFx(SharedEffectsManager.Instance.justUnlockedSkillFx);
      }
      
      panelNormal.SetActive(true);
      btnLevelUp.gameObject.SetActive(true);
      panelMax.SetActive(false);
      panelMaxMax.SetActive(false);
      cost.gameObject.SetActive(true);
    
      lblLevelNormal.text = pilot.skills[skillName].ToString();

      int pilotLevelNumber, skillLevelNumber;
      // Index 0 and 1 of the current level's cost feed the button here, and LevelUpPressed passes
      // the same two values to ResourcesAvailable and RemoveResources, so the shown and charged
      // costs match.
      pilotLevelNumber = GameDataManager.Instance.skills[skillName].getCost(pilot.skills[skillName])[0];
      skillLevelNumber = GameDataManager.Instance.skills[skillName].getCost(pilot.skills[skillName])[1];
      level = pilot.skills[skillName];
      cost.SetValues(pilotLevelNumber, skillLevelNumber, true);

      lockedPanel.SetActive(false);
      unlockedPanel.SetActive(true);
    }
    else {
      panelNormal.SetActive(true);
      btnLevelUp.gameObject.SetActive(false);
      panelMax.SetActive(true);
      panelMaxMax.SetActive(false);
      cost.gameObject.SetActive(false);
      
      level = pilot.skills[skillName];

      lockedPanel.SetActive(false);
      unlockedPanel.SetActive(true);
      
      gradientLevelNormal.topColor = maxColorsGradient[0];
      gradientLevelNormal.bottomColor = maxColorsGradient[1];
      
      lblLevelNormal.text = pilot.skills[skillName].ToString();
      lblLevelOrMax.text = "MAX";
    }
    
    SkillsParams sParams = GameDataManager.Instance.skills[skillName];
    // Cooldown and duration are rounded to whole seconds. Range shows up to two decimals, so 2.5
    // shows as "2.5" and 3.0 as "3".
    lblCooldown.text = Utils.SecondsToTimer(Mathf.RoundToInt(sParams.getCoolDown(level)));
    lblRange.text = string.Format("{0:0.##}", sParams.getRange(level));
    lblDuration.text = Utils.SecondsToTimer(Mathf.RoundToInt(sParams.getDuration(level)));
    // With no affects value, the type, value and level-up lines are set to empty strings instead
    // of being looked up.
    lblType.text = string.IsNullOrEmpty(sParams.affects) ? string.Empty : LocalizationManager.Instance.GetText(string.Format("tid_skill_affects_{0}_1", sParams.affects));
    lblValue.text = string.IsNullOrEmpty(sParams.affects) ? string.Empty : LocalizationManager.Instance.GetText(string.Format("tid_skill_affects_{0}_2", sParams.affects), string.Format("{0:0.##}", sParams.getEffect(level)));

    float actual = sParams.getEffect(level);
    // At levelMax the next level equals the current one, so diff is 0. Otherwise, effects of 10
    // and 12.5 show a gain of "2.5".
    float next = sParams.getEffect(level >= sParams.levelMax ? level : level+1);
    float diff = next - actual;

    lblLevelUpInfo.text = string.IsNullOrEmpty(sParams.affects) ? string.Empty : LocalizationManager.Instance.GetText(string.Format("tid_skill_affects_{0}_3", sParams.affects),string.Format("{0:0.##}", diff ));

    lblDescInfo.text = LocalizationManager.Instance.GetText("tid_skill_" + skillName + "_desc");
    rootInfo.gameObject.SetActive(false);
  }

  public void LevelUpPressed() {
    int pilotLevelNumber, skillLevelNumber;
    pilotLevelNumber = GameDataManager.Instance.skills[skillName].getCost(pilot.skills[skillName])[0];
    skillLevelNumber = GameDataManager.Instance.skills[skillName].getCost(pilot.skills[skillName])[1];

    int missingResourceHC, missingResourceSC;
    int missingResourceEnergy = 0;

    // If resources are short, the popup gets the missing amounts and is handed LevelUpPressed, and
    // nothing is charged.
    if (!PlayerManager.Instance.player.ResourcesAvailable(pilotLevelNumber, skillLevelNumber, 0, out missingResourceHC, out missingResourceSC, out missingResourceEnergy)){
      PopupManager.Instance.ShowPopupNoResources(missingResourceHC, missingResourceSC, LevelUpPressed);
      SoundManager.instance.PlayClick(ButtonClicks.ERROR);
      return;
    }

    // Remove cost!!!
    PlayerManager.Instance.player.RemoveResources(pilotLevelNumber, skillLevelNumber, 0, "skill_" + skillName, "skill");
    PlayerManager.Instance.player.SaveData();

    Utils.CreateFloatingText(GetComponent<RectTransform>(), btnLevelUp.GetComponent<RectTransform>().position, lblLevelUpInfo.text, Color.green);
    
    CommandManager.Instance.SendSkillUpgradeCommand(pilot.name, skillName);
    
    SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
    AnalyticsManager.Instance.SkillLevelUp(pilot.name, skillName, pilot.skills[skillName]+1); // +1 to reflect the level after level up
    if (pilot != null) {
      pilot.LevelUpSkill(skillName);
    }
    
    AcademyBuilding aBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.ACADEMY) as AcademyBuilding;
    // The as cast yields null if the building is not an AcademyBuilding, and this call would then
    // throw NullReferenceException.
    aBuilding.SkillPointUsed();
    controller.RefreshSkillsPanel();
    MegaManager.Instance.UpdateTopBar();
    PlayerManager.Instance.player.SaveData();
    GoalsManager.instance.RefreshGoals();
    
    if (_justUnlockedFx != null) Destroy(_justUnlockedFx);
    _justUnlockedFx = null;
    
    StartCoroutine(DoLevelUpAnimation());
  }
  
  /// <summary>
  /// Keeps the button disabled and Update blocked for 1.5 seconds while the effect plays, then sets
  /// interactivity from the skill points panel.
  /// </summary>
  private IEnumerator DoLevelUpAnimation() {
    btnLevelUp.interactable = false;
    blockUpdate = true;
    
    GameObject fx = CreateFx(SharedEffectsManager.Instance.skillLevelUpFx);
    yield return new WaitForSeconds(1.5f);
    Destroy(fx);
    
    btnLevelUp.interactable = controller.skillsPointPanel.SkillPointsAvailable();
    blockUpdate = false;
  }
  
  /// <summary>
  /// Parents the effect to the skill image without keeping world position, then centres it and
  /// resets its scale relative to the image.
  /// </summary>
  private GameObject CreateFx(GameObject prefab) {
    GameObject fx = ObjectsInstantiator.LoadObject(prefab);
    Transform fxTransform = fx.transform;
    fxTransform.SetParent(this.img.transform, false);
    fxTransform.localPosition = Vector3.zero;
    fxTransform.localScale = Vector3.one;
    return fx;
  }
  
  /// <summary>
  /// Runs every frame so the button follows skill point availability, and does nothing until Init
  /// has set controller.
  /// </summary>
  void Update() {
    if (controller == null) return;
    if (blockUpdate) return;
    btnLevelUp.interactable = controller.skillsPointPanel.SkillPointsAvailable();
  }
}
