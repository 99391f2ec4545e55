/*
 * Binds up to five on-screen buttons to the titans listed in
 * ObjectCreationManager.ALL_TITANS_ON_GRID, then lets a tap on the terrain place the titan picked
 * through deployThisTitan. Awake must create the lists first. After that, prepareTitansToDeploy
 * queues the titans and initTitanButtons binds the buttons and clicks the first usable one. While
 * deployingTitan is true, LateUpdate passes single taps to UpdateTouch, which raycasts the tap and
 * calls Deploy with a rounded tile. Deploy registers the titan on the grid and tweens it down; the
 * tween's callback finishTitanDrop starts waitToUnblockTitan, which frees the titan 0.5 seconds
 * later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TitanSelectButtonsManager : MonoBehaviour
{
    public GameObject titansPanelSelected;
    public bool skillPanelShown;
    public bool firstTitanDeployed;
    public RectTransform skillsPanel;
    public GameObject titansInvalidDestinationPanelPrefab;
    public GameObject[] buttonsTitans;
    public GameObject[] buttonsSkills;
    public Sprite titanTankImage;
    public Sprite titanRangeImage;
    public Sprite titanSupportImage;
    /// <summary>
    /// Set by every Awake, so the last one to wake wins; OnDestroy clears it only while it still
    /// points at that component.
    /// </summary>
    public static TitanSelectButtonsManager instance;
    public GameObject panelInfotoShow;

    /// <summary>
    /// Holds one entry per bound button and is emptied only in OnDestroy, so a later
    /// initTitanButtons pass skips titans that already have a button.
    /// </summary>
    private List<TitanAndHisButton> _currentButtonsAndTitans;
    /// <summary>
    /// Vector2.zero means no position is set. Otherwise x is the grid x and y is the grid z of a
    /// tile that a tap may still reach when the ray also hits the grid-raycast layer.
    /// </summary>
    public Vector2 dontBlockThisPosition = Vector2.zero;
    /// <summary>
    /// Recomputed by each Deploy call from PvP or PvE level data; the tutorial forces it to 3.
    /// </summary>
    private int _maxTitans = 1;

    /// <summary>
    /// Set by deployThisTitan; CanDeploy and Deploy read it without a null check, so a titan must
    /// be chosen before either is called.
    /// </summary>
    private BattleObject _currentTitanToDeploy;
    /// <summary>
    /// Titans still waiting to be placed: Deploy removes each one it places, and once the limit is
    /// reached it destroys whatever remains.
    /// </summary>
    private List<BattleObject> _titansToDeploy;
    private int _titansDeployed = 0;
    public bool deployingTitan = false;

    private List<GameObject> _phantoms;

    /// <summary>
    /// Incremented once per finished waitToUnblockTitan; the deployment tutorial fires only when it
    /// equals 1, i.e. on the first unblock.
    /// </summary>
    private int mucha = 0;

    void OnDestroy()
    {
        titanTankImage = null;
        titanRangeImage = null;
        titanSupportImage = null;
        skillsPanel = null;
        titansInvalidDestinationPanelPrefab = null;
        titansPanelSelected = null;
        _currentTitanToDeploy = null;

        CleanUpUtils.CleanUp(ref buttonsTitans);
        CleanUpUtils.CleanUp(ref buttonsSkills);

        CleanUpUtils.CleanUp(ref _phantoms);
        CleanUpUtils.CleanUp(ref _titansToDeploy);

        CleanUpUtils.CleanUpSimple(ref _currentButtonsAndTitans);
        // Guard so that a newer instance registered by another Awake is not wiped out by this
        // one's destruction.
        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;
        _currentButtonsAndTitans = new List<TitanAndHisButton>();

        _titansToDeploy = new List<BattleObject>();
        _phantoms = new List<GameObject>();
    }

    public void hidePanelSkills()
    {
        skillsPanel.gameObject.SetActive(false);
    }

    public void initPanelSkills()
    {
        skillsPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// ID is the slot index into buttonsTitans that the pair was bound to.
    /// </summary>
    public struct TitanAndHisButton
    {
        public int ID;

        public GameObject titanObject;
        public GameObject button;
    }

    /// <summary>
    /// Shifts each valid titan 100 units toward negative z until Deploy places it on a tile.
    /// Calling this twice shifts the titans again and queues them twice.
    /// </summary>
    public void prepareTitansToDeploy()
    {
        foreach (var batchObject in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (batchObject == null || batchObject.obj == null) continue;

            batchObject.transform.position += Vector3.back*100;
            _titansToDeploy.Add(batchObject);
        }
    }

    /// <summary>
    /// Arms a deployment. The flashing on the last-left slot stays on until a successful Deploy
    /// turns it off.
    /// </summary>
    public void deployThisTitan(BattleObject titan)
    {
        EffectsManager.instance.turnOnOffFlashingLastLeftSlot(true);
        deployingTitan = true;
        _currentTitanToDeploy = titan;
    }

    public void StartInitTitansButtons(float delay = 0.1f)
    {
        StartCoroutine(initTitanButtons(delay));
    }

    /// <summary>
    /// Waits the delay, then walks the grid titans. A titan gets a button only if it is non-null,
    /// not already bound, has a pilot and falls within the first five indices; buttonsTitans needs
    /// an element at each index reached.
    /// </summary>
    public IEnumerator initTitanButtons(float delay = 0.1f)
    {
        if (delay > 0) yield return new WaitForSeconds(delay);

        var currentIndex = 0;
        UnityEngine.Debug.LogFormat("<color=cyan>Cuantos hay? {0}</color>",ObjectCreationManager.ALL_TITANS_ON_GRID.Count);
        foreach (var obj in ObjectCreationManager.ALL_TITANS_ON_GRID)
        {
            if (obj == null || obj.obj == null) continue;

            // Linear search by titan GameObject over the buttons already bound.
            var foundTitanAndButton = false;

            foreach (var aux in _currentButtonsAndTitans)
            {
                if (obj.obj == aux.titanObject)
                {
                    foundTitanAndButton = true;
                    break;
                }
            }
            if (currentIndex < 5 && !foundTitanAndButton && obj.titansPilotComponent.myPilot != null)
            {
                TitanAndHisButton newTitanAndButton = new TitanAndHisButton();
                buttonsTitans[currentIndex].gameObject.SetActive(true);

                newTitanAndButton.ID = currentIndex;
                newTitanAndButton.titanObject = obj.obj;
                newTitanAndButton.button = buttonsTitans[currentIndex];

                var titanButton = newTitanAndButton.button.GetComponent<UITitanButton>();

                titanButton.myTitan = obj.obj;
                titanButton.myTitanStatsControl = obj.statsControl;

                obj.moveAndSelectComponent.myTitanButton = titanButton;

                _currentButtonsAndTitans.Add(newTitanAndButton);

                // Hands the button's slider to the stats control so later armor changes can show
                // on this button.
                titanButton.myTitanStatsControl.armorSliderFromMyButton = titanButton.armorSlider;

                titanButton.titanImage.sprite = CachingLoader.Instance.LoadPhotoSprite(obj.objectId.titanClass);
                titanButton.titanImage.SetNativeSize();

                // A titan with no armor left still gets its button, but greyed out, marked with
                // the X image and made non-interactable.
                if (titanButton.myTitanStatsControl.getCurrentArmor() <= 0)
                {
                    titanButton.titanImage.color = Color.gray;
                    titanButton.xImageObj.SetActive(true);

                    // Only the first of these three children that exists has its Button disabled.
                    var titan01 = titanButton.transform.Find("titan_button_01");
                    var titan02 = titanButton.transform.Find("titan_button_02");
                    var titan03 = titanButton.transform.Find("titan_button_03");
                    if (titan01)
                    {
                        titan01.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                    else if (titan02)
                    {
                        titan02.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                    else if (titan03)
                    {
                        titan03.GetComponent<UnityEngine.UI.Button>().interactable = false;
                    }
                }

                // The slider shows current armor as a share of the armor field of the same stats
                // control.
                titanButton.armorSlider.value = titanButton.myTitanStatsControl.getCurrentArmor() / titanButton.myTitanStatsControl.armor;


                titanButton.pilotImage.sprite = SharedImagesManagerEx.Instance.GetPilotPhoto(obj.titansPilotComponent.myPilot.name, true);
                titanButton.pilotFrame.color = GameDataManager.Instance.pilots[obj.titansPilotComponent.myPilot.name].GetPilotLevelColor();

                titanButton.init(obj.objectId.titanClass);
            }

            // Advances for every non-null titan, even skipped ones, so slot numbers follow the
            // titan's position in the grid list.
            currentIndex++;
        }
        // Selects a titan only after all buttons are bound; auto battle, when enabled, starts
        // after that.
        instance.SetSelectedFirstTitanButton();

        if (GlobalVariables.AUTOBATTLE)
        {
            StartCoroutine(MegaManagerBattle.instance.AutoBattle());
        }
    }

    /// <summary>
    /// Clicks the button of the first entry, among indices 0 to 2, whose titan has armor above
    /// zero. For example, armors 0, 0, 50 click entry 2. Later entries are never tried, and an
    /// empty list does nothing.
    /// </summary>
    public void SetSelectedFirstTitanButton()
    {
        if (_currentButtonsAndTitans != null)
        {
            if (_currentButtonsAndTitans.Count > 0)
            {
                if (_currentButtonsAndTitans[0].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
                {
                    _currentButtonsAndTitans[0].button.GetComponent<UITitanButton>().OnClick();
                }
                else
                {
                    if (_currentButtonsAndTitans.Count > 1)
                        if (_currentButtonsAndTitans[1].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
                        {
                            _currentButtonsAndTitans[1].button.GetComponent<UITitanButton>().OnClick();
                            return;
                        }
                    if (_currentButtonsAndTitans.Count > 2)
                        if (_currentButtonsAndTitans[2].titanObject.GetComponent<StatsControl>().getCurrentArmor() > 0)
                        {
                            _currentButtonsAndTitans[2].button.GetComponent<UITitanButton>().OnClick();
                        }
                }
            }
        }
    }

    /// <summary>
    /// Runs the same grid call Deploy first makes with true, then the last-left-slot tile check.
    /// Because of &amp;&amp;, the tile check runs only when the grid call succeeds.
    /// </summary>
    public bool CanDeploy(int x, int z)
    {
        var statsC = _currentTitanToDeploy.statsControl;

        return GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, true, statsC) && Tools.CheckIfTileBelongsToLastLeftSlot(x, z);
    }

    /// <summary>
    /// Places the current titan at tile (x, z) only if both the grid call and the last-left-slot
    /// check pass. Either failure just sets IGNORE_NEXT_TAP_ON_GRID and leaves deployingTitan true,
    /// so the titan stays pending.
    /// </summary>
    private void Deploy(int x, int z)
    {
        // PvP reads the limit by PvP level; PvE reads it by map mode and then level type.
        _maxTitans = (MegaManagerBattle.instance.isPvP ? GameDataManager.Instance.pvpStartData[GlobalVariables.PvP.LEVEL].maxTitans : GameDataManager.Instance.levelGeneratorData[GlobalVariables.Map.PVE_MODE][MegaManagerBattle.LEVEL_TYPE].maxTitans);

        var statsC = _currentTitanToDeploy.statsControl;
        if (TutorialManager.instance.active)
        {
            _maxTitans = 3;
        }
        if (GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, true, statsC))
        {
            ObjectID currentObjectId = _currentTitanToDeploy.objectId;

            if (Tools.CheckIfTileBelongsToLastLeftSlot(x, z))
            {
                // IDs 11, 12 and 5 get the ranged, support and tank drop sounds; any other ID
                // plays no sound.
                switch (currentObjectId.myID) {
                case 11:
                    SoundManager.instance.playSound(Sounds.SID_TITAN_RANGED_DROP, false);
                    break;
                case 12:
                    SoundManager.instance.playSound(Sounds.SID_TITAN_SUPPORT_DROP, false);
                    break;
                case 5:
                    SoundManager.instance.playSound(Sounds.SID_TITAN_TANK_DROP, false);
                    break;
                }

                // Stays true during the fall; finishTitanDrop clears it when the tween ends.
                statsC.inDropAction = true;

                GridControl.instance.registerMeOnGrid(_currentTitanToDeploy.objectId.myID, _currentTitanToDeploy.obj, x, z, false, statsC);

                // Removed before the limit check below, so the titan just placed is not destroyed
                // with the leftovers.
                _titansToDeploy.Remove(_currentTitanToDeploy);

                GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
                deployingTitan = false;

                _titansDeployed++;
                EffectsManager.instance.turnOnOffFlashingLastLeftSlot(false);

                PlayModeUIControl.instance.firstUnitDeployed = true;

                // Starts 10 units above the tile; the tween below brings it to height 0 in 0.15 s.
                _currentTitanToDeploy.transform.position = new Vector3(x, 10f, z);

                _currentTitanToDeploy.moveAndSelectComponent.setLookAtForTitans();
                // Uses the static last-clicked button, assuming that button is the one that picked
                // this titan.
                _currentTitanToDeploy.titansPilotComponent.myTitanButton = UITitanButton.CURRENT_CLICKED_TITAN_BUTTON;

                switch (currentObjectId.myID) {
                case 11:
                    _currentTitanToDeploy.obj.GetComponent<TitanRangedAnimationControl>().playAnimation(6, 1);
                    break;
                case 12:
                    _currentTitanToDeploy.obj.GetComponent<TitanSupportAnimationControl>().playAnimation(8, 1);
                    break;
                case 5:
                    _currentTitanToDeploy.obj.GetComponent<TitanTankAnimationControl>().playAnimation(8, 1);
                    break;
                }

                // Keeps the titan blocked until waitToUnblockTitan clears this, 0.5 s after the
                // drop ends.
                currentObjectId.blocked = true;
                
                // While paused, a phantom copy marks the chosen tile; DestroyPhaotoms removes
                // these copies.
                if (GlobalVariables.PAUSE)
                    _phantoms.Add(CreatePhantom(_currentTitanToDeploy.obj, x, z));

                // Order matters: finishTitanDrop reads index 0 as StatsControl, 1 as UITitanButton
                // and 2 as the titan GameObject.
                object[] param = { statsC, UITitanButton.CURRENT_CLICKED_TITAN_BUTTON, _currentTitanToDeploy.obj };

                // iTween calls finishTitanDrop on this component's GameObject by name, so renaming
                // that method silently breaks the drop.
                iTween.MoveTo(_currentTitanToDeploy.obj, iTween.Hash("time", 0.15f, "position", new Vector3(x, 0, z), "easetype", iTween.EaseType.linear, "oncompletetarget", gameObject, "oncomplete", "finishTitanDrop", "oncompleteparams", param));

                // Outside the tutorial, reaching the limit discards the rest. For example, with a
                // limit of 2 and three queued titans, the second deploy hides the third's button,
                // removes it from the grid list and destroys it.
                if (!TutorialManager.instance.active)
                    if (_titansDeployed >= _maxTitans)
                    {
                        foreach (var batchObject in _titansToDeploy)
                        {
                            ObjectCreationManager.ALL_TITANS_ON_GRID.Remove(batchObject);
                            foreach (var aux in _currentButtonsAndTitans)
                            {
                                if (aux.titanObject == batchObject.obj)
                                {
                                    aux.button.SetActive(false);
                                }
                            }
                            Destroy(batchObject.obj);
                        }
                        _titansToDeploy = new List<BattleObject>();
                    }
            }
            else
            {
                GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
            }
        }
        else
        {
            GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        }
    }

    /// <summary>
    /// Instantiates a copy at the tile and gives every MeshRenderer all-invisibility materials.
    /// Renderers using the Unlit/Transparent shader, and the shield and range-plane clones, keep
    /// their own materials.
    /// </summary>
    private GameObject CreatePhantom(GameObject prefab, int x, int z)
    {
        GameObject g = ObjectsInstantiator.LoadObject(prefab, new Vector3(x, 0, z), prefab.transform.rotation);
        var mRenderers = g.transform.GetComponentsInChildren<MeshRenderer>();
        foreach (var m in mRenderers)
        {
            if (m.material.shader.name == "Unlit/Transparent")
                continue;

            if (m.gameObject.name == "Tank_Skill_Shield(Clone)")
                continue;

            if (m.gameObject.name == "RangePlane(Clone)")
                continue;

            Material[] ms = new Material[m.materials.Length];
            for (int i = 0; i < m.materials.Length; i++)
            {
                ms[i] = EffectsManager.instance.invisibilityMaterial;
            }
            m.materials = ms;
        }
        return g;
    }

    public void DestroyPhaotoms()
    {
        foreach (var patata in _phantoms)
        {
            Destroy(patata);
        }
        _phantoms = new List<GameObject>();
    }

    /// <summary>
    /// Sort key that puts grid-raycast-layer hits ahead of all others and treats every other pair
    /// as equal. List.Sort is not stable, so order among equal hits is not kept.
    /// </summary>
    public static int CompareHits(RaycastHit a, RaycastHit b)
    {
        if (a.collider.gameObject.layer == (int) GridLayer.UNITY_GRID_RAYCAST_LAYER && b.collider.gameObject.layer == (int) GridLayer.UNITY_GRID_RAYCAST_LAYER)
        {
            return 0;
        }
        if (a.collider.gameObject.layer == (int) GridLayer.UNITY_GRID_RAYCAST_LAYER)
        {
            return -1;
        }
        if (b.collider.gameObject.layer == (int) GridLayer.UNITY_GRID_RAYCAST_LAYER)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// True when any hit lies on the grid-raycast layer; order does not matter here.
    /// </summary>
    private bool CheckIfWasOnBlockTouch(List<RaycastHit> hitsSorted)
    {
        foreach (var hit in hitsSorted)
        {
            if (hit.collider.gameObject.layer == (int) GridLayer.UNITY_GRID_RAYCAST_LAYER)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Ignores multi-touch and taps made while the pause popup, the info popup or the game-over
    /// state is active, then raycasts the tap 100 units into the scene.
    /// </summary>
    private void UpdateTouch(Vector2 pos, bool ommitBlock = false)
    {
        if (Input.touchCount >= 2) return;
        if (UIManager.instance.pausePopupRectTransform.gameObject.activeInHierarchy) return;
        if (InfoBattlePanelManager.INFO_POPUP_ON) return;
        if (GlobalVariables.GAME_FINISHED) return;

        var ray = CameraManager.Instance.sceneCamera.ScreenPointToRay(pos);

        RaycastHit[] hits = Physics.RaycastAll(ray, 100);

        List<RaycastHit> hitsSorted = new List<RaycastHit>();

        foreach (var aux in hits)
        {
            hitsSorted.Add(aux);
        }

        hitsSorted.Sort(CompareHits);

        foreach (var hit in hitsSorted)
        {
            // Does not depend on the current hit, so a grid-layer hit anywhere in the list ends
            // the method on the first pass.
            if (CheckIfWasOnBlockTouch(hitsSorted))
            {
                // With a set position, a fresh raycast looks for its first terrain hit. If that
                // point lies near the position, the titan is deployed there, both copies of the
                // position are reset and the tutorial advances. The loop stops at that first
                // terrain hit either way.
                if (dontBlockThisPosition != Vector2.zero)
                {
                    RaycastHit[] h = Physics.RaycastAll(ray, 100);
                    foreach (var aux in h)
                    {
                        if (aux.collider.gameObject.layer == (int) GridLayer.UNITY_TERRAIN_RAYCAST_LAYER)
                        {
                            if (Tools.CheckIfTouchAroundVector2(dontBlockThisPosition, aux.point))
                            {
                                Deploy(Mathf.RoundToInt(dontBlockThisPosition.x), Mathf.RoundToInt(dontBlockThisPosition.y));
                                dontBlockThisPosition = Vector2.zero;
                                dontBlockThisPosition = Vector2.zero;

                                MoveTargetControl.instance.dontBlockThisPosition = Vector2.zero;
                                if (TutorialManager.instance.active || TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
                                {
                                    TutorialManager.instance.GoToNextStep();
                                }
                            }
                            break;
                        }
                    }
                }
                return;
            }
            // Terrain hits are rounded to the nearest tile, e.g. point (3.6, 0, 7.2) gives tile
            // (4, 7); Mathf.RoundToInt sends exact halves to the even number, so 2.5 gives 2.
            if (hit.collider.gameObject.layer == (int) GridLayer.UNITY_TERRAIN_RAYCAST_LAYER)
            {
                var vector = hit.point;
                int xx = Mathf.RoundToInt(vector.x), zz = Mathf.RoundToInt(hit.point.z);
                
                Deploy(xx, zz);
            }
        }
    }

    // Update is called once per frame
    private void LateUpdate()
    {
        // No nos interesa si no se está colocando un titán
        if (deployingTitan == false) return;
        // Deploy sets this after every attempt, so taps are skipped here for as long as it stays
        // set.
        if (GlobalVariables.IGNORE_NEXT_TAP_ON_GRID) return;
        if (ChatManager.Instance.chatController.opened) return;

        if (Input.touchCount == 1)
        {
            Touch t = Input.GetTouch(0);

            if (t.phase == TouchPhase.Ended)
            {
                // Counts only a single finger lifting with a camera drag of at most 22, so a drag
                // that moved the camera does not also deploy.
                if (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22f)
                {
                    Vector2 pos = Input.GetTouch(0).position;
                    UpdateTouch(pos);
                }
            }
        }
    }

    /// <summary>
    /// iTween completion callback: clears the drop flag, marks the button as deployed and sends
    /// OnMouseUp to the titan.
    /// </summary>
    private void finishTitanDrop(object stats)
    {
        ((stats as object[])[0] as StatsControl).inDropAction = false;
        ((stats as object[])[1] as UITitanButton).titanDeployed = true;
        ((stats as object[])[2] as GameObject).SendMessage("OnMouseUp");
        
        // In PvE, levels 1 to 5 whose map is not yet in the player's NORMAL map list keep the
        // back/retreat buttons. Any other PvE level, and all PvP, turns them off. For example,
        // level 3 with map 3 absent keeps them, while level 6 turns them off.
        var shouldDisableBackRetreatButtonD = false;

        if (!MegaManagerBattle.instance.isPvP)
        {
            if (GlobalVariables.ruinLevelGenerationData.levelId == 1 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
            {
                shouldDisableBackRetreatButtonD = false;
            }
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
            {
                shouldDisableBackRetreatButtonD = false;
            }
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
            {
                shouldDisableBackRetreatButtonD = false;
            }
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 4 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
            {
                shouldDisableBackRetreatButtonD = false;
            }
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 5 && !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
            {
                shouldDisableBackRetreatButtonD = false;
            } 
            else
            {
                shouldDisableBackRetreatButtonD = true;
            }
        }
        else
        {
            shouldDisableBackRetreatButtonD = true;
        }

        if (shouldDisableBackRetreatButtonD)
            MegaManagerBattle.instance.TurnOnOffBackretreatButtons(false, true);

        // Unblocks the titan after the delay, spawns the dust effect at its landing point and
        // shakes the camera.
        StartCoroutine(waitToUnblockTitan((stats as object[])[2] as GameObject));
        ObjectsInstantiator.LoadObject(EffectsManager.instance.dustFallFxPrefab, ((stats as object[])[2] as GameObject).transform.position, EffectsManager.instance.dustFallFxPrefab.transform.rotation);
        CameraControl.instance.Shake(0.006f, 0.1f, true);
    }

    /// <summary>
    /// After 0.5 s, marks a titan as deployed. In PvE above level 4 it also shows a pilot bubble.
    /// It then frees the titan for orders, shows its skill icons and shows any pending info panel
    /// once.
    /// </summary>
    private IEnumerator waitToUnblockTitan(GameObject titan)
    {
        yield return new WaitForSeconds(0.5f);
        mucha++;
        firstTitanDeployed = true;

        if (!MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.levelId > 4)
        {
            PilotBubbleControl.instance.initBubble(titan.GetComponent<TitansPilotComponent>().myPilot.name, titan, false,string.Empty,null,false,false);
        }

        titan.GetComponent<ObjectID>().blocked = false;
        titan.GetComponent<TitansPilotComponent>().initSmallSkillIcons();
        if (panelInfotoShow != null)
        {
            InfoBattlePanelManager.instance.hideShowPanel(panelInfotoShow, true);
        }
        panelInfotoShow = null;

        // Runs on the first unblock only, with at least two selected titans, when the deployment
        // tutorial is not yet in the player's list (compared in lower case) and this titan's class
        // is the first selected one. It then starts that tutorial, resets the move and attack
        // flags and drops queued actions for every titan.
        if (GlobalVariables.SELECTED_TITANS.Length >= 2 && mucha ==1 && !PlayerManager.Instance.player.contextTutorials.Contains(ContextTutorials.TITAN_DEPLOYMENT.ToString().ToLower()) && titan.GetComponent<ObjectID>().titanClass == GlobalVariables.SELECTED_TITANS[0])
        {
            UIManager.instance.canvas.SetActive(true);
            TutorialManager.instance.StartTitanDeploymentTut();
            MoveTargetControl.instance.someoneMoved = false;
            MoveTargetControl.instance.someoneMoved2 = false;
            MoveTargetControl.instance.turretAttacked = false;
            MoveTargetControl.instance.turretAttacked2 = false;

            firstTitanDeployed = false;
            foreach (var batchObject in ObjectCreationManager.ALL_TITANS_ON_GRID)
            {
                TaskManager.instance.removeActionsForThisTitan(batchObject.obj);
            }
        }
    }

    public void DeployAllTitans()
    {
    }
}
