/*
 * Builds and positions the battle and editor overlay UI: skill icons, duration counters, attack
 * arrows, floating damage numbers and text, slot turret widgets, delete bubbles, repair tooltips
 * and the PvP team selection popup. One instance registers itself in the static instance field in
 * Awake, and callers reach it through that field. Most creators instantiate a prefab, parent it
 * under panelBack (bubbles and tooltips go under panelBackOver) and zero its local transform, then
 * hand a target to the element's own control component, which keeps it placed. Charge skill arrows
 * live in _attackArrowsForChargeSkill and are diffed against _previousListOfObjectsForAttacArrows
 * on each refresh; removal and lookup match arrows to tiles by the rounded x and z of their target
 * collider's center.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UIManager : MonoBehaviour
{
    public Text tactiaclModeMovesText;
    public GameObject canvas3D;
    public GameObject canvas;
    public CanvasScaler canvasScaler;
    public GameObject panelQualitySettings;
    public GameObject canvasAdmin;
    public GameObject canvasInfoBattle;
    public GameObject panelBack;
    public GameObject defensesPanel;
    public GameObject panelStats;
    public GameObject defenseButton;
    public GameObject notInRangePrefab;
    public GameObject invalidDestinationPrefab;
    public GameObject attackArrow;
    public GameObject attackArrowSmall;
    public GameObject floatingDamageNumber;
    public GameObject attackMeeleArrow;
    public RectTransform pausePopupRectTransform;
    public GameObject panelArtifacts;
    public GameObject buttonExit;
    public GameObject barSlider;
    public GameObject chooseAttackType;
    public GameObject empDurationText;
    public GameObject retreatButton;
    public GameObject skillsPanelTitans;
    public GameObject statsDefensesPanel;
    public GameObject canvasTutorialPlanet;
    public PlanetPanelControl planetControl;
    public GameObject panelBackOver;
    public GameObject canvasOver;
    public GameObject canvasDefensePopups;
    public GameObject panelPauseFrame;
    public GameObject selectTeamPopup;
    public GameObject pvpPanel;
    public GameObject pvpPanelRoot;
    public PvPChestPopup pvpChestPopupControl;
    public GameObject pvpBackButtonPanel;
    public GameObject pvpAttackButton;
    public GameObject minitutBlocker;
    public MinitutUnlockedPopup minitutUnlockedPopup;
    public GameObject panelTitans;
    public GameObject panelPause;
    public GameObject blackFader;
    public Color shiledBarColor;
    public Color armorBarColor;
    public Color defensesBarColor;
    /// <summary>
    /// Deactivated when the PvP team popup opens, and also passed to the popup's Init.
    /// </summary>
    public GameObject[] canvasesToTurnOff;

    /// <summary>
    /// Arrow instances currently shown above charge skill targets. Created in Awake and replaced
    /// with a new empty list by ClearAttackArrows. GetCurrentTargetIcon returns element 0.
    /// </summary>
    private List<GameObject> _attackArrowsForChargeSkill;
    /// <summary>
    /// The list last passed to CreateAttackArrowsForListOfObjects, held by reference rather than
    /// copied, so later changes the caller makes to that list affect the next diff. Null before the
    /// first call and after ClearAttackArrows.
    /// </summary>
    private List<GameObject> _previousListOfObjectsForAttacArrows;
    
    public static UIManager instance;

    /// <summary>
    /// Drops the inspector references and clears the lists when the manager is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        this.tactiaclModeMovesText = null;
        this.canvas3D = null;
        this.canvas = null;
        this.canvasScaler = null;
        this.panelQualitySettings = null;
        this.canvasAdmin = null;
        this.canvasInfoBattle = null;
        this.panelBack = null;
        this.defensesPanel = null;
        this.panelStats = null;
        this.defenseButton = null;
        this.notInRangePrefab = null;
        this.invalidDestinationPrefab = null;
        this.attackArrow = null;
        this.attackArrowSmall = null;
        this.floatingDamageNumber = null;
        this.attackMeeleArrow = null;
        this.pausePopupRectTransform = null;
        this.panelArtifacts = null;
        this.buttonExit = null;
        this.barSlider = null;
        this.chooseAttackType = null;
        this.empDurationText = null;
        this.retreatButton = null;
        this.skillsPanelTitans = null;
        this.statsDefensesPanel = null;
        this.canvasTutorialPlanet = null;
        this.planetControl = null;
        this.panelBackOver = null;
        this.canvasOver = null;
        this.canvasDefensePopups = null;
        this.panelPauseFrame = null;
        this.selectTeamPopup = null;
        this.pvpPanel = null;
        this.pvpPanelRoot = null;
        this.pvpChestPopupControl = null;
        this.pvpBackButtonPanel = null;
        this.pvpAttackButton = null;
        this.minitutBlocker = null;
        this.minitutUnlockedPopup = null;
        this.panelTitans = null;
        this.panelPause = null;
        this.blackFader = null;
        this.panelTitans = null;
        this.panelPause = null;
        this.blackFader = null;
        CleanUpUtils.CleanUp(ref this.canvasesToTurnOff);
        CleanUpUtils.CleanUp(ref this._attackArrowsForChargeSkill);
        CleanUpUtils.CleanUp(ref this._previousListOfObjectsForAttacArrows);
        // Only clears the singleton if it still points here, so a newer manager that already
        // assigned itself in its own Awake is not wiped.
        if (instance == this)
        {
            instance = null;
        }

    }
    
    void Awake()
    {
        // The last UIManager to wake becomes the shared instance.
        instance = this;
        // The arrow methods depend on this list, so they cannot run before Awake.
        _attackArrowsForChargeSkill = new List<GameObject>();
    }

    /// <summary>
    /// Spawns a skill duration counter over a world target. Prefab and parent are read through the
    /// static instance rather than this object. Target and addYFactor are assigned before
    /// updatePosition, so the first placement already uses them.
    /// </summary>
    public void createDurationSkillCount(Skill skill, Transform target, float addYFactor)
    {
        var obj = ObjectsInstantiator.LoadObject(instance.empDurationText, Vector3.zero, instance.empDurationText.transform.rotation);
        // SetParent keeps the world transform by default, so local scale, position and rotation
        // are reset afterwards to sit the element cleanly inside the panel.
        obj.transform.SetParent(instance.panelBack.transform);
        obj.transform.localScale = Vector3.one;
        obj.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        obj.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        UISkillDurationControl durationlControl = obj.GetComponent<UISkillDurationControl>();
        durationlControl.target = target;
        durationlControl.addYFactor = addYFactor;
        durationlControl.updatePosition();
        durationlControl.skill = skill;
    }

    public void hideShowPausePopup(bool isOn)
    {
        this.pausePopupRectTransform.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Generic arrow spawner. The caller owns the returned object and must position and destroy it.
    /// </summary>
    public GameObject createArrow(GameObject prefab)
    {
        GameObject arrow = ObjectsInstantiator.LoadObject(prefab, Vector3.zero, Quaternion.identity);

        arrow.transform.SetParent(this.panelBack.transform);
        arrow.transform.localScale = Vector3.one;
        arrow.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        arrow.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        return arrow;
    }

    public void CreateIconToThisTitan(GameObject obj, Skill skill)
    {
        var pilotComponent = obj.GetComponent<TitansPilotComponent>();
        // No icon is created for a titan that is not the attacker and is invisible.
        if (!pilotComponent.myBattleComponent.attacker && pilotComponent.myBattleComponent.invisible)
        {
            return;
        }
        GameObject icon = ObjectsInstantiator.LoadObject(SkillsManager.instance.skillIconPrefab, Vector3.zero, SkillsManager.instance.skillIconPrefab.transform.rotation);
        icon.transform.SetParent(this.panelBack.transform);
        icon.transform.localScale = Vector3.one * 0.8f;
        icon.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        icon.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        UISkillIconControl iconControl = icon.GetComponent<UISkillIconControl>();
        iconControl.defensesIcon = false;
        iconControl.titanPilotComponent = pilotComponent;
        iconControl.skill = skill;
        iconControl.mySkillImage.sprite = SharedImagesManagerEx.Instance.GetSkillSprite(skill.type);
        iconControl.mySkillDurationControl.titansSkillPanel = true;
        iconControl.mySkillDurationControl.skill = skill;
        // The icon is passed by ref, so the panel control may replace the caller's reference. The
        // panel is activated afterwards so the new icon is visible.
        pilotComponent.panelSkillsOverTitanControl.addSkillIcon(ref icon, skill);
        pilotComponent.panelSkillsOverTitanControl.gameObject.SetActive(true);
    }

    /// <summary>
    /// Creates a skill icon that follows a defense target.
    /// </summary>
    public void createIconToThisDefenseTarget(GameObject obj, int skillType)
    {
        GameObject icon = ObjectsInstantiator.LoadObject(SkillsManager.instance.skillIconPrefab, Vector3.zero, SkillsManager.instance.skillIconPrefab.transform.rotation);
        icon.transform.SetParent(this.panelBack.transform);
        // Moving it to the first sibling makes it render behind every later element under
        // panelBack.
        icon.transform.SetAsFirstSibling();
        icon.transform.localScale = Vector3.one;
        icon.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        icon.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        UISkillIconControl iconControl = icon.GetComponent<UISkillIconControl>();
        iconControl.defensesIcon = true;
        iconControl.target = obj.transform;
        iconControl.mySkillImage.sprite = SharedImagesManagerEx.Instance.GetSkillSprite(skillType);
        iconControl.updatePosition();
        // While paused, the icon is registered under the currently selected object's entry in
        // SkillsManager.skillsObjects.
        if (GlobalVariables.PAUSE)
        {
            SkillsManager.instance.skillsObjects[MoveAndSelectComponent.SELECTED_OBJECT.obj].Add(icon);
        }
    }

    /// <summary>
    /// Returns null when no charge arrows exist.
    /// </summary>
    public GameObject GetCurrentTargetIcon()
    {
        if (_attackArrowsForChargeSkill.Count > 0)
        {
            return _attackArrowsForChargeSkill[0];
        }
        return null;
    }

    /// <summary>
    /// Syncs arrows to a new target list. Example: previous [A, B] and new [B, C] creates an arrow
    /// only for C, keeps B's, and removes A's by its tile. Null items are ignored. An item listed
    /// twice that is not in the previous list gets two arrows.
    /// </summary>
    public void CreateAttackArrowsForListOfObjects(List<GameObject> objs)
    {
        // While the tutorial blocks 3D actions nothing changes, and the previous list is not
        // updated either.
        if(TutorialManager.instance.block3dActions)
        {
            return;
        }
        
        foreach (var item in objs)
        {
            if (item != null)
            {
                if (_previousListOfObjectsForAttacArrows != null)
                {
                    bool f = false;
                    foreach (var otherItem in _previousListOfObjectsForAttacArrows)
                    {
                        if (item == otherItem)
                        {
                            f = true;
                            break;
                        }
                    }
                    if (f)
                    {
                        continue;
                    }
                }
                    
                var arrow = ObjectsInstantiator.LoadObject(attackArrowSmall, Vector3.zero, attackArrowSmall.transform.rotation);
                arrow.SetActive(true);
                arrow.transform.SetParent(this.panelBack.transform);
                arrow.transform.localScale = Vector3.one * 0.8f;
                arrow.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
                arrow.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
                var attackArrowControl = arrow.GetComponent<UIAttackArrowControl>();
                // Each item needs a direct child named "mesh" with a Collider, and the arrow
                // tracks that collider.
                attackArrowControl.target = item.transform.Find("mesh").GetComponent<Collider>();
                // Gives the arrow an initial screen position at the collider center projected onto
                // the ground plane (y = 0).
                arrow.GetComponent<RectTransform>().anchoredPosition = (Vector2)Tools.GetScreenPositionFromWorldPosition(
                    new Vector3(attackArrowControl.target.bounds.center.x, 0, attackArrowControl.target.bounds.center.z));
                _attackArrowsForChargeSkill.Add(arrow);
            }
        }

        // remove unused arrows:

        if (_previousListOfObjectsForAttacArrows != null)
        {
            foreach (var item in _previousListOfObjectsForAttacArrows)
            {
                if (item != null)
                {
                    bool f = false;
                    foreach (var otherItem in objs)
                    {
                        if (item == otherItem)
                        {
                            f = true;
                            break;
                        }
                    }
                    
                    // The tile comes from the item's transform position, while
                    // RemoveAttackArrowForThisTile matches the collider bounds center. The two
                    // must round to the same integers, or the arrow stays.
                    if(!f)
                    RemoveAttackArrowForThisTile(Mathf.RoundToInt(item.transform.position.x), Mathf.RoundToInt(item.transform.position.z));
                }
            }
        }
        
        // Stored so the next call can tell new targets from dropped ones.
        _previousListOfObjectsForAttacArrows = objs;
    }

    /// <summary>
    /// Removes the first arrow whose target collider center rounds to (x, z). For example, a center
    /// of (3.4, y, 7.6) matches x = 3, z = 8.
    /// </summary>
    public void RemoveAttackArrowForThisTile(int x, int z)
    {
        GameObject toRemove = null;
        // Iterating over a copy lets the loop remove arrows from the real list without breaking
        // the enumerator.
        foreach (var item in new List<GameObject>(_attackArrowsForChargeSkill))
        {
            if (item != null)
            {

                // As a side effect, arrows whose target has been destroyed (Unity's overloaded
                // null check) are purged and destroyed during the scan.
                if (item.GetComponent<UIAttackArrowControl>().target == null)
                {
                    _attackArrowsForChargeSkill.Remove(item);
                    Destroy(item);
                    continue;
                }

                var bounds = item.GetComponent<UIAttackArrowControl>().target.bounds;
                Vector3 v = bounds.center;
                if (Mathf.RoundToInt(v.x) == x)
                {
                    if (Mathf.RoundToInt(item.GetComponent<UIAttackArrowControl>().target.bounds.center.z) == z)
                    {
                        toRemove = item;
                        // Only one arrow per tile is removed.
                        break;
                    }
                }
            }
        }

        if (toRemove != null)
        {
            _attackArrowsForChargeSkill.Remove(toRemove);
            Destroy(toRemove);
        }
    }

    /// <summary>
    /// Uses the same rounding as RemoveAttackArrowForThisTile. Null arrows and dead targets are
    /// skipped but left in the list.
    /// </summary>
    public bool CheckIfTileIsInRangeOfSkillSoItHasAttackArrowAboveIt(int x, int z)
    {
        foreach (var item in _attackArrowsForChargeSkill)
        {
            if (item == null || item.GetComponent<UIAttackArrowControl>().target == null)
            {
                continue;
            }
            Bounds bounds = item.GetComponent<UIAttackArrowControl>().target.bounds;
            Vector3 originColiderCenter = bounds.center;
            if (Mathf.RoundToInt(originColiderCenter.x) == x)
            {
                if (Mathf.RoundToInt(item.GetComponent<UIAttackArrowControl>().target.bounds.center.z) == z)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Resetting the previous list to null makes the next CreateAttackArrowsForListOfObjects call
    /// treat every object as new.
    /// </summary>
    public void ClearAttackArrows()
    {
        foreach (var item in _attackArrowsForChargeSkill)
        {
            Destroy(item);
        }
        _attackArrowsForChargeSkill = new List<GameObject>();
        _previousListOfObjectsForAttacArrows = null;
    }

    /// <summary>
    /// Places a melee arrow at the tile's ground point, records the tile on its control, and scales
    /// it uniformly by (22 / (44 - x))². For example, x = 22 gives 1, x = 20 gives (22/24)² ≈ 0.84
    /// and x = 30 gives (22/14)² ≈ 2.47.
    /// </summary>
    public void PutAttackMeeleArrowForTheObject(int x, int z, GameObject arrow)
    {
        arrow.GetComponent<RectTransform>().anchoredPosition =
        (Vector2)Tools.GetScreenPositionFromWorldPosition(new Vector3(x, 0, z));
        UIAttackMeeleArrowControl arrowControl = arrow.GetComponent<UIAttackMeeleArrowControl>();
        arrowControl.targetTile = new int[] { x, z };

        float fixedBounds = 22f;
        int offsetX = 22 - x;
        fixedBounds += offsetX;
        arrow.transform.localScale = new Vector3(Mathf.Pow(22f / fixedBounds, 2f),
                                                 Mathf.Pow(22f / fixedBounds, 2f),
                                                 Mathf.Pow(22f / fixedBounds, 2f));
    }

    public GameObject CreateFloatingUIElementInMousePosition(GameObject prefab, string tid)
    {
        // For this tid nothing is created and null is returned, so callers must handle null.
        if (tid == "tid_invalid_destination")
        {
            return null;
        }
        GameObject invalidDestinationPanel = ObjectsInstantiator.LoadObject(prefab, Vector3.zero, prefab.transform.rotation);
        invalidDestinationPanel.GetComponent<UIInvalidDestinationPanelControl>().text = LocalizationManager.Instance.GetText(tid);
        invalidDestinationPanel.transform.SetParent(this.panelBack.transform);
        invalidDestinationPanel.transform.localScale = Vector3.one;
        invalidDestinationPanel.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        invalidDestinationPanel.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);

        // The panel follows the touch only when exactly one touch is down. With zero or several
        // touches it stays at the anchored origin.
        if (Input.touchCount == 1)
        {
            float fixedMousePositionX, fixedMousePositionY;
            // Converts screen pixels to the Constants.ScreenWidth/ScreenHeight reference space. A
            // touch at half the screen width maps to half of Constants.ScreenWidth.
            fixedMousePositionX = Input.GetTouch(0).position.x * Constants.ScreenWidth / Screen.width;
            fixedMousePositionY = Input.GetTouch(0).position.y * Constants.ScreenHeight / Screen.height;

            invalidDestinationPanel.GetComponent<RectTransform>().anchoredPosition = (Vector2)new Vector3(fixedMousePositionX,
                                                                                              fixedMousePositionY,
                                                                                              0);
        }
        return invalidDestinationPanel;
    }

    //this method ensures that the tile bubble (the buble that appears above teh defenses) will be destroyed
    public void CheckForBubbleAndCleanUp()
    {
        if (UIBubbleDefenseControl.LAST_DEFENSE_BUBBLE != null)
        {
            UIBubbleDefenseControl.LAST_DEFENSE_BUBBLE.destroy();
        }
    }

    public void CheckForRepairTooltip()
    {
        // Keep only one repair tooltip active at a time
        if (DefenseRepairTooltip.LAST_TOOLTIP != null)
        {
            DefenseRepairTooltip.LAST_TOOLTIP.destroy();
        }
    }

    /// <summary>
    /// Takes the prefab from DefenseEditorManager when one exists, otherwise from
    /// AllianceDefenseEditorManager. The widget then tracks the slot's child "SlotTurretsTarget".
    /// </summary>
    public UISlotTurretsControl CreateSlotTurretsAboveThisSlot(GameObject slot)
    {
        GameObject icon = ObjectsInstantiator.LoadObject(DefenseEditorManager.instance != null ? DefenseEditorManager.instance.turretsPerSlotPrefab : AllianceDefenseEditorManager.instance.turretsPerSlotPrefab, Vector3.zero, Quaternion.identity);
        icon.transform.SetParent(this.panelBack.transform);
        icon.transform.localScale = Vector3.one * 0.93f;
        icon.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        icon.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        UISlotTurretsControl iconControl = icon.GetComponent<UISlotTurretsControl>();
        iconControl.target = slot.transform.Find("SlotTurretsTarget");
        iconControl.updatePosition();
        return iconControl;
    }

    /// <summary>
    /// Removes any existing repair tooltip first, so at most one is open. The prefab always comes
    /// from AllianceDefenseEditorManager, and the arguments go unchanged to Init.
    /// </summary>
    public DefenseRepairTooltip CreateRepairTooltip(GameObject defense, int c, bool isTitan, System.Action callback)
    {
        CheckForRepairTooltip();
        GameObject bubble = ObjectsInstantiator.LoadObject(AllianceDefenseEditorManager.instance.repairTooltipPrefab, Vector3.zero, Quaternion.identity);
        bubble.transform.SetParent(this.panelBackOver.transform);
        bubble.transform.localScale = Vector3.one;
        bubble.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        bubble.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        DefenseRepairTooltip bubbleControl = bubble.GetComponent<DefenseRepairTooltip>();
        bubbleControl.Init(defense, c, isTitan, callback);
        return bubbleControl;
    }

    public void CreateDeleteBubbleForThisDefense(GameObject defense, string defenseName)
    {
        // Destroys the previous delete bubble before creating a new one.
        CheckForBubbleAndCleanUp();

        GameObject bubble = ObjectsInstantiator.LoadObject(DefenseEditorManager.instance != null ? DefenseEditorManager.instance.bubblePrefab : AllianceDefenseEditorManager.instance.bubblePrefab, Vector3.zero, Quaternion.identity);
        bubble.transform.SetParent(this.panelBackOver.transform);
        bubble.transform.localScale = Vector3.one;
        bubble.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        bubble.GetComponent<RectTransform>().transform.localRotation = Quaternion.Euler(Vector3.zero);
        UIBubbleDefenseControl bubbleControl = bubble.GetComponent<UIBubbleDefenseControl>();
        bubbleControl.myDefenseToDelete = defense;
        bubbleControl.defenseName = defenseName;
    }

    public void CreateFloatingNumberAboveTarget(Transform target, float damage)
    {
        // A damage of exactly zero shows nothing.
        if (damage == 0f)
        {
            return;
        }

        GameObject floatingNumber = PrefabsToGameObjectsPool.Load(this.floatingDamageNumber, Vector3.zero, floatingDamageNumber.transform.rotation, 10);
        // The pool can return null, in which case the number is silently skipped.
        if (floatingNumber == null)
        {
            return;
        }
        UIFloatingDamageNumberControl number_Control = floatingNumber.GetComponent<UIFloatingDamageNumberControl>();
        floatingNumber.transform.SetParent(this.panelBack.transform);
        floatingNumber.transform.localScale = Vector3.one;

        RectTransform rect = number_Control.GetRectTransform();
        rect.anchoredPosition3D = Vector3.zero;
        rect.transform.localRotation = Quaternion.Euler(Vector3.zero);
        // The world position must be set before UpdatePosition, which projects it onto the panel.
        number_Control.positionWorld = target.position;
        number_Control.SetDamage(damage);
        number_Control.UpdatePosition();
    }

    /// <summary>
    /// Pooled like the damage numbers but shows localized text at double scale. There is no zero
    /// check here.
    /// </summary>
    public void CreateFloatingTextAboveTarget(Vector3 target, string tid)
    {
        GameObject floatingNumber = PrefabsToGameObjectsPool.Load(this.floatingDamageNumber, Vector3.zero, floatingDamageNumber.transform.rotation, 10);
        if (floatingNumber == null)
        {
            return;
        }
        UIFloatingDamageNumberControl number_Control = floatingNumber.GetComponent<UIFloatingDamageNumberControl>();
        floatingNumber.transform.SetParent(this.panelBack.transform);
        floatingNumber.transform.localScale = Vector3.one * 2;

        RectTransform rect = number_Control.GetRectTransform();
        rect.anchoredPosition3D = Vector3.zero;
        rect.transform.localRotation = Quaternion.Euler(Vector3.zero);
        number_Control.positionWorld = target;
        number_Control.SetTid(tid);
        number_Control.UpdatePosition();
    }

    /// <summary>
    /// Records whether the camera's "sunrays" child was active when the team popup opened, so
    /// ExternalCallOnClose can restore it.
    /// </summary>
    private bool sunraysACtive;
    

    /// <summary>
    /// Runs as the team popup's close callback. It restores the attack button and, if needed, the
    /// sunrays, then resets the flag.
    /// </summary>
    public void ExternalCallOnClose()
    {
        SoundManager.instance.PlayClick(ButtonClicks.BACK);
        pvpAttackButton.SetActive(true);
        if (sunraysACtive)
        {
            GameObject sun = Camera.main.transform.Find("sunrays").gameObject;
            sun.SetActive(true);
            sunraysACtive = false;
        }
    }

    public void SelectTeamPvPSwitch()
    {
        // A null popup field means no popup is open, so one is opened. Otherwise the open popup is
        // asked to close through its static instance.
        if (selectTeamPopup == null)
        {
            if (canvasesToTurnOff != null)
            {
                foreach (GameObject item in canvasesToTurnOff)
                {
                    item.SetActive(false);
                }
            }

            Transform sunrays = Camera.main.transform.Find("sunrays");
            if (sunrays != null)
            {
                sunraysACtive = sunrays.gameObject.activeSelf;
                sunrays.gameObject.SetActive(false);
            }
            GameObject selectTeam = GenericSingleton<CachingLoader>.Instance.Load<GameObject>("NewUI/PopupSelectTeam");
            selectTeamPopup = ObjectsInstantiator.LoadObject(selectTeam);
            selectTeamPopup.transform.SetParent(canvas3D.transform);
            selectTeamPopup.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            selectTeamPopup.GetComponent<RectTransform>().sizeDelta = Vector2.zero;
            selectTeamPopup.transform.localScale = Vector3.one;
            selectTeamPopup.transform.localRotation = Quaternion.Euler(0, 0, 0);
            // The titan cap comes from the PvP start data for the current
            // GlobalVariables.PvP.LEVEL.
            selectTeamPopup.GetComponent<SelectTeamPopupControl_NEW>().Init(null, canvasesToTurnOff, false, GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].maxTitans, () =>
            {
                ExternalCallOnClose();
            });
            SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
            pvpAttackButton.SetActive(false);
        }
        else
        {
            SelectTeamPopupControl_NEW.instance.ClosePressed();
        }
    }
}
