/*
 * Runs a titan's pilot skills and the skill buttons shown for it. executeSkill branches on the
 * skill's effectType and then its type. It starts animations, puts the skill into the
 * BattleComponent's currentSkills list and loads its duration and cooldown counters. Each frame
 * Update first ticks those counters and drops finished skills. It then, while this titan is
 * selected, claims and refreshes the shared skill button bar and the small icons on the titan
 * button. Static fields record which titan owns the bar and which button is playing the click
 * effect, so every instance shares one effect. Awake must fill the component references and lists
 * before anything else runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;

public class TitansPilotComponent : MonoBehaviour
{
    //constants
    const string SkillButton = "skill_button";
    /// <summary>
    /// Child names under a skill button. Lookups try the plain name, then 01, then 02. The panel
    /// setup gives slot 0 the 01 name, slot 1 the 02 name and every later slot the plain name.
    /// </summary>
    const string SkillButton01 = "skill_button01";
    const string SkillButton02 = "skill_button02";

    //static
    static TitanSkillAndHisButton _CURRENT_TITAN_AND_HIS_BUTTON;
    /// <summary>
    /// Titan whose skills currently fill the shared button bar. A selected titan that differs from
    /// it rebuilds the bar in ManageUIDisplayForCooldowns, and resetSkills only acts for the titan
    /// that matches it.
    /// </summary>
    public static GameObject CURRENT_SKILLS_PANEL_TITAN;

    //public fields
    public Pilot myPilot;
    /// <summary>
    /// Recomputed every frame in ManageSkillsAndCooldownLogic, but only while
    /// GlobalVariables.IN_PLAY_MODE is true; otherwise it keeps its last value.
    /// </summary>
    public bool iAmSelected;
    public UITitanButton myTitanButton;
    /// <summary>
    /// Created from a prefab in Start and placed over this titan by its
    /// SkillsPanelOverTitansControl.
    /// </summary>
    public GameObject panelSkillsOverTitan;
    public SkillsPanelOverTitansControl panelSkillsOverTitanControl;
    public BattleComponent myBattleComponent;

    //private fields from components
    StatsControl _myStatsControl;

    MoveAndSelectComponent _myMoveComponent;

    ObjectID _myObjecetID;

    //private fields
    List<Skill> _coolingDownSkills;

    /// <summary>
    /// Replaced with a fresh list each time this titan takes over the button bar.
    /// initSkillButtonClickEffect searches it by skill reference.
    /// </summary>
    List<TitanSkillAndHisButton> _currentSkillButtonsAndSkill;

    /// <summary>
    /// Appended to by initSmallSkillIcons and walked every frame to show or hide the small icons.
    /// </summary>
    List<TitanSkillAndHisSmallIcon> _currentSkillSmallIconsAndSkill;

    /// <summary>
    /// Child image of the button currently being scaled by the click tween. It is shared between
    /// the two iTween callbacks that chain on it.
    /// </summary>
    GameObject _currentButton;

    /// <summary>
    /// When set, button slot 0 is drawn as blocked: full cooldown overlay and no countdown text.
    /// </summary>
    public static bool blockSkill01;

    /// <summary>
    /// Set by executeSkill when a skill of type 3 (charge) or type 2 (shield) is executed; nothing
    /// in this class clears them.
    /// </summary>
    public static bool chargeUsed;
    public static bool shieldUsed;

    /// <summary>
    /// The "NewSkill" child shown for a freshly unlocked skill. Update hides it on a single-touch
    /// release unless blockedSkillPopup is set.
    /// </summary>
    GameObject newSkillPopup;

    /// <summary>
    /// True while UnBlock holds the popup open for 2 real seconds in a battle tutorial.
    /// </summary>
    public bool blockedSkillPopup;

    #region MonoBehaviour callback methods

    /// <summary>
    /// Caches sibling components and creates the lists. Every later method assumes these are
    /// already set.
    /// </summary>
    void Awake()
    {
        myBattleComponent = this.GetComponent<BattleComponent>();
        _myStatsControl = this.GetComponent<StatsControl>();
        _myMoveComponent = this.GetComponent<MoveAndSelectComponent>();
        _myObjecetID = this.GetComponent<ObjectID>();
        
        _coolingDownSkills = new List<Skill>();
        _currentSkillButtonsAndSkill = new List<TitanSkillAndHisButton>();
        _currentSkillSmallIconsAndSkill = new List<TitanSkillAndHisSmallIcon>();
    }

    void Start()
    {
        // The panel is parented to panelBack, and its scale, position and rotation are reset after
        // parenting. It then gets this titan as target so updatePosition can place it over the
        // titan.
        panelSkillsOverTitan = ObjectsInstantiator.LoadObject(UIManager.instance.skillsPanelTitans, Vector3.zero, Quaternion.identity);
        panelSkillsOverTitan.transform.SetParent(UIManager.instance.panelBack.transform);
        panelSkillsOverTitan.transform.localScale = Vector3.one;
        panelSkillsOverTitan.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        panelSkillsOverTitan.GetComponent<RectTransform>().localRotation = Quaternion.Euler(Vector3.zero);

        panelSkillsOverTitanControl = panelSkillsOverTitan.GetComponent<SkillsPanelOverTitansControl>();
        panelSkillsOverTitanControl.target = this.transform;
        panelSkillsOverTitanControl.updatePosition();
    }

    #endregion 
    #region public methods
    //use this to execute skills from titan owner
    public void executeSkill(Skill skill)
    {
        // Records that a charge or shield was used, before any other step, so the flags are set
        // even if later steps do nothing for the effectType.
        if (skill.type == 3)
        {
            chargeUsed = true;
        }
		if (skill.type == 2)
		{
			shieldUsed = true;
		}


		// If another button's click effect is still running, only its scale is reset, through the
		// static coroutine. Otherwise the pop effect starts on the button that holds this skill.
		if (_CURRENT_TITAN_AND_HIS_BUTTON != null) {
			StartCoroutine (ResetThePopingButton ());
		} else {
			initSkillButtonClickEffect (skill);
		}

        // The sender is later compared with the selected object in resetCurrentSkillButton to
        // decide whether to remove the skill.
        skill.sender = this.gameObject;
        skill.myTitanPilotComponent = this;

        //TUTORIAL
        //reduce the cooldown time for this skills
        if (TutorialManager.instance.active && TutorialManager.instance.battleEntered == 1)
        {
            // Tutorial shortcut: the cooldown becomes one second past the duration. For example,
            // duration 5 gives coolDown 6, so the button is ready one second after the effect
            // ends.
            skill.coolDown = skill.duration + 1f;
        }

        // By the region names, effectType 1 is self, 3 is area, 2 is movement and 4 is passive.
        // Any other value gets only the steps above.
        switch (skill.effectType)
        {
            #region SELF

            // Counters start full and are ticked down by ManageSkillsAndCooldownLogic. In this
            // branch, types 12 and 27 are handed to BattleComponent without being added to
            // currentSkills here.
            case 1:
                skill.active = true;
			 
                skill.countDuration = skill.duration;
                skill.countCooldown = skill.coolDown;

                if (skill.type == 12)
                {
                    myBattleComponent.playGodModeAnim(skill);
                }
                else if (skill.type == 2)//shield
                {
                    myBattleComponent.currentSkills.Add(skill);
                    myBattleComponent.playAnimtionShieldTank();
                }
                else if (skill.type == 20)
                {
                    myBattleComponent.currentSkills.Add(skill);
                    myBattleComponent.playAnimtionInvisibility();
                }
                else if (skill.type == 7 || skill.type == 18 || skill.type == 19)
                {
                    // The icon over the titan is created only once, even if the same skill is cast
                    // again while its icon is still shown.
                    if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
                    {
                        UIManager.instance.CreateIconToThisTitan(this.gameObject, skill);
                    }

                    if (skill.type == 7)
                    {
                        myBattleComponent.resetWaitToAttack();
                        myBattleComponent.playAnimtionFrenzy();
                    }
                    if (skill.type == 18)
                    {
                        myBattleComponent.playTauntAnim(skill);
                    }
                    // Frenzy (7) and taunt (18) start their animations before the skill is
                    // registered. Life Form (19) is registered first, and then movement stops.
                    myBattleComponent.currentSkills.Add(skill);
                    if (skill.type == 19)
					{//Life Form
						_myMoveComponent.stopMoving(true);
						myBattleComponent.playLifeFormAnimation(skill);
					}
                }
				else if (skill.type == 26)
				{
					if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
					{
						UIManager.instance.CreateIconToThisTitan(this.gameObject, skill);
					}
					// Type 26 replaces toAddArmor with an empty list before the skill is
					// registered.
					_myStatsControl.toAddArmor = new List<float>();
					myBattleComponent.currentSkills.Add(skill);
				}
				else if (skill.type == 27)
				{
					_myMoveComponent.stopMoving(true);
					myBattleComponent.PlaySacrifizeAnimationAndBoom(skill);
				}
				else if (skill.type == 28)
				{
					if (!panelSkillsOverTitanControl.checkIfSkillAlreadyInPanel(skill))
					{
						UIManager.instance.CreateIconToThisTitan(this.gameObject, skill);
					}
					// Removes a quarter of the current armor. For example, armor 80 loses 20.
					_myStatsControl.RemoveArmor(_myStatsControl.armor * 0.25f);
					myBattleComponent.currentSkills.Add(skill);
				}
				else
				{
					myBattleComponent.currentSkills.Add(skill);
				}

				break;

			#endregion SELF

			#region CATEGORY AREA

			// The area skill is always registered on the caster. Types 16 and the default case
			// also push a clone to each titan in range. Types 23 and 24 only count down on the
			// caster.
			case 3:
				myBattleComponent.currentSkills.Add(skill);
                skill.active = true;
                skill.countDuration = skill.duration;
                skill.countCooldown = skill.coolDown;
                if (skill.type == 11)
                {
                    myBattleComponent.playEMPChargeAnim(skill);
                }
                else if (skill.type == 21)
                {//REVEAL					
                    myBattleComponent.playRevealAnim();
                    //enable the range
                    myBattleComponent.showRangeForSkill(skill);
                    //value is set to range
                    myBattleComponent.revealDefenses(skill);
                }
                else if (skill.type == 16)
                {//PROTECTION
                    myBattleComponent.playProtectionAnim();
                    addSkillToAllTitansInRange(skill);
                }
                else if (skill.type == 23 || skill.type == 24)
                {

                }
                else
				{
					addSkillToAllTitansInRange(skill);
				}
                    
                    
				break;

			#endregion CATEGORY AREA

			#region CATEGORY MOVEMENT
			// Types 10 and 15 turn on the mover's collider. executeSkillFromExternal and
			// resetCurrentSkillButton turn the selected object's collider off again.
			case 2:
				myBattleComponent.currentSkills.Add(skill);
				skill.active = true;
				skill.countDuration = skill.duration;
				skill.countCooldown = skill.coolDown;

				if (skill.type == 10 || skill.type == 15)
				{
					_myMoveComponent.myCollider.enabled = true;
				}
                
				break;
			#endregion CATEGORY MOVEMENT

			#region CATEGORY PASSIVE
			// Passives are only marked active. They get no counters and are not added to
			// currentSkills, so they never count down here. Types 1 and 5 go to StatsControl,
			// types 6, 9, 13 and 25 go to BattleComponent, type 14 goes to every titan's stats,
			// and any other type is just marked active.
			case 4:
				skill.active = true;
				switch (skill.type)
				{

				case 5:
					_myStatsControl.applyAddPassiveSkill(skill);
					break;	


				case 6:
					myBattleComponent.applyAddPassiveSkill(skill);
					break;


				case 9:
					myBattleComponent.applyAddPassiveSkill(skill);
					break;

				case 13:
					myBattleComponent.applyAddPassiveSkill(skill);
					break;


				case 25:
					myBattleComponent.applyAddPassiveSkill(skill);
					break;
				
				case 1:
					_myStatsControl.applyAddPassiveSkill(skill);
					break;
				

				case 14:
						// Null entries and titans without an obj are skipped.
						foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID)
						{
							if (titan != null && titan.obj != null){
							titan.statsControl.applyAddPassiveSkill(skill);
				      		}
          			  	}
					break;
				}
				break;
			#endregion CATEGORY PASSIVE

		}

	
	}

	//execute skill from external sources, like area titan effect
	//we use this to add to currentskills instead adding to the displayed icons skills
	public void executeSkillFromExternal(Skill skill)
	{
			// Entry point for skills that other titans apply to this one, such as the clones from
			// addSkillToAllTitansInRange. The skill goes straight into currentSkills and no icon
			// is created for it.
			myBattleComponent.currentSkills.Add(skill);
        
			if (_CURRENT_TITAN_AND_HIS_BUTTON == null)
			{
				initSkillButtonClickEffect (skill);
			}

			if (skill.type == 10 || skill.type == 15)
			{
				// Acts on the currently selected object's collider, not this titan's.
				MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = false;
			}
			skill.active = true;
			skill.countDuration = skill.duration;
			skill.countCooldown = skill.coolDown;
		
	}
	#endregion
    
	/// <summary>
	/// Only the titan that owns the button bar may cancel the pending button.
	/// </summary>
	public void resetSkills()
	{
		if (CURRENT_SKILLS_PANEL_TITAN != this.gameObject) return;

		resetCurrentSkillButton();
	}

	#region click efect initialization
	/// <summary>
	/// Finds the button entry holding this exact skill reference. The first match becomes the
	/// shared current button, and its image grows to 1.15 over 0.15 s, ignoring timeScale. iTween
	/// then calls scaleDownSkillButtonRect on this object by name. If nothing matches, the static
	/// stays as it was and no effect shows.
	/// </summary>
	public void initSkillButtonClickEffect(Skill skill)
	{
		foreach(TitanSkillAndHisButton titanSkillNHisButton in _currentSkillButtonsAndSkill)
		{
			if(titanSkillNHisButton.titanSkill == skill)
			{
				_CURRENT_TITAN_AND_HIS_BUTTON = titanSkillNHisButton;
				// Takes the first child that exists, in the order plain, 01, 02. The last choice
				// is used without a check.
				_currentButton = titanSkillNHisButton.button.transform.Find(SkillButton) != null ? titanSkillNHisButton.button.transform.Find(SkillButton).gameObject :	titanSkillNHisButton.button.transform.Find(SkillButton01) != null ? titanSkillNHisButton.button.transform.Find(SkillButton01).gameObject :  titanSkillNHisButton.button.transform.Find(SkillButton02).gameObject;
				iTween.ScaleTo (_currentButton, iTween.Hash ("scale", Vector3.one * 1.15f, "time", 0.15f, "oncompletetarget", this.gameObject, "oncomplete", "scaleDownSkillButtonRect", "ignoretimescale", true));
				break;
			}
		}

		if(_CURRENT_TITAN_AND_HIS_BUTTON!=null)
		{
			// The flags keep the cooldown overlay hidden while the initial effect image is shown.
			_CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = true;
			_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = true;
			Transform _imageButton = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton);
			Transform _imageButton01 = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton01);
			Transform _imageButton02 = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton02);
			if(_imageButton != null) _imageButton.Find("ImageInitEffect").gameObject.SetActive(true);
			else if (_imageButton01 != null) _imageButton01.Find ("ImageInitEffect").gameObject.SetActive (true);
			else if (_imageButton02 != null) _imageButton02.Find ("ImageInitEffect").gameObject.SetActive (true);

		}
	}

	/// <summary>
	/// Second half of the pulse: the image returns to scale 1 over 0.15 s, and then
	/// finishScaleDownSkillButtonRect is called.
	/// </summary>
	void scaleDownSkillButtonRect()
	{
		if (_currentButton!=null)
			iTween.ScaleTo (_currentButton, iTween.Hash ("scale", Vector3.one, "time", 0.15f, "oncompletetarget", this.gameObject, "oncomplete", "finishScaleDownSkillButtonRect", "ignoretimescale", true));
	}


	/// <summary>
	/// Stops tweens on the button root and removes its iTween component, then waits until the end
	/// of the frame. After the wait the static is checked again, because it may have been cleared
	/// in the meantime. The stop and removal are repeated to catch a tween added during that frame,
	/// and the resting scale 0.8941422 is set.
	/// </summary>
	public static IEnumerator ResetThePopingButton()
	{
		if(_CURRENT_TITAN_AND_HIS_BUTTON==null)
		{
			yield break;
		}

		if(_CURRENT_TITAN_AND_HIS_BUTTON.button==null)
		{
			yield break;
		}

		iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
		Destroy(_CURRENT_TITAN_AND_HIS_BUTTON.button.GetComponent<iTween>());
		yield return new WaitForEndOfFrame();
		
		if(_CURRENT_TITAN_AND_HIS_BUTTON==null)
		{
			yield break;
		}

		if(_CURRENT_TITAN_AND_HIS_BUTTON.button==null)
		{
			yield break;
		}

		Destroy(_CURRENT_TITAN_AND_HIS_BUTTON.button.GetComponent<iTween>());
		iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
		_CURRENT_TITAN_AND_HIS_BUTTON.button.transform.localScale = Vector3.one*0.8941422f;
	}
	

		/// <summary>
		/// Cancels the pending target selection. A shield (type 2) keeps its skill and only loses
		/// the effect flags. Any other skill is removed via removeThisSkill when the selected
		/// object cast it. If the button is gone, the method returns before the static is cleared.
		/// </summary>
		public static void resetCurrentSkillButton()
		{
			if(_CURRENT_TITAN_AND_HIS_BUTTON == null) return;

			if(_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill == null) return;

			_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.waitingForTarget = false;
			if(_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 2)
			{
				_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;
				_CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
			}else if(MoveAndSelectComponent.SELECTED_OBJECT!=null && MoveAndSelectComponent.SELECTED_OBJECT.obj == _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.sender)
			{
				_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.removeThisSkill();
			}

			// Undoes the collider enabling done for types 10 and 15.
			if((_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 10 || _CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.type == 15) && MoveAndSelectComponent.SELECTED_OBJECT != null)
			{
				MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = false;
			}
			if(_CURRENT_TITAN_AND_HIS_BUTTON.button==null)
			{
				return;
			}
			
			iTween.Stop(_CURRENT_TITAN_AND_HIS_BUTTON.button);
			// Same resting scale that ResetThePopingButton uses.
			_CURRENT_TITAN_AND_HIS_BUTTON.button.transform.localScale = Vector3.one*0.8941422f;
			
			_CURRENT_TITAN_AND_HIS_BUTTON = null;
	}

	/// <summary>
	/// Callback at the end of each pulse. While the skill still waits for a target, the image grows
	/// again and the grow and shrink chain repeats until that wait ends. Either way the initial
	/// effect is cleared. The shared static is released only once the wait has ended.
	/// </summary>
	void finishScaleDownSkillButtonRect()
	{
		if (_CURRENT_TITAN_AND_HIS_BUTTON == null) return;
		Transform _imageButton = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton);
		Transform _imageButton01 = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton01);
		Transform _imageButton02 = _CURRENT_TITAN_AND_HIS_BUTTON.button.transform.Find(SkillButton02);

		if (_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.waitingForTarget)
		{
			iTween.ScaleTo (_currentButton, iTween.Hash ("scale", Vector3.one * 1.15f, "time", 0.15f, "oncompletetarget", this.gameObject, "oncomplete", "scaleDownSkillButtonRect", "ignoretimescale", true));
			_CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
			_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;
			if(_imageButton != null) _imageButton.Find("ImageInitEffect").gameObject.SetActive(false);
			else if (_imageButton01 != null) _imageButton01.Find ("ImageInitEffect").gameObject.SetActive (false);
			else if (_imageButton02 != null) _imageButton02.Find ("ImageInitEffect").gameObject.SetActive (false);

			return;
		}


		_CURRENT_TITAN_AND_HIS_BUTTON.initialClickEffect = false;
		_CURRENT_TITAN_AND_HIS_BUTTON.titanSkill.withInitialEffectOnButton = false;
		if(_imageButton != null) _imageButton.Find("ImageInitEffect").gameObject.SetActive(false);
		else if (_imageButton01 != null) _imageButton01.Find ("ImageInitEffect").gameObject.SetActive (false);
		else if (_imageButton02 != null) _imageButton02.Find ("ImageInitEffect").gameObject.SetActive (false);
		_CURRENT_TITAN_AND_HIS_BUTTON = null;
	}


	#endregion

	#region area skills methods	
	/// <summary>
	/// Attackers affect ALL_TITANS_ON_GRID and defenders affect ALL_DEFENSES, and only entries with
	/// a titanClass count. Range is inclusive: range 3 reaches a tile distance of 3. The caster, if
	/// listed, is at distance 0 and gets a clone too.
	/// </summary>
	void addSkillToAllTitansInRange(Skill skill)
		{
			List<BattleObject> objectList = myBattleComponent.attacker ? ObjectCreationManager.ALL_TITANS_ON_GRID : ObjectCreationManager.ALL_DEFENSES;
			foreach (BattleObject titan in objectList) {
				if (titan != null && titan.obj != null && titan.objectId.titanClass != null) {
					float dist = Tools.GetTileBasedDistance (titan.transform.position, this.transform.position);	
					if (dist <= skill.range) {
						//uses skill externally, important not to add icons we want for a titan in this function
						titan.titansPilotComponent.executeSkillFromExternal (skill.clone ());
					}
				}
			}
		}



		/// <summary>
		/// Scans every grid object with a BattleComponent whose attacker flag is false. Each one
		/// within range, inclusive, receives the EMP charge through its own BattleComponent.
		/// </summary>
		public void addSkillToAllDefensesInRange(Skill skill)
		{
			foreach (GameObject titan in ObjectCreationManager.ALL_OBJECTS_ON_GRID) 
			{
				if (titan != null) {
					BattleComponent titanBattleComponent = titan.GetComponent<BattleComponent> ();
					if (titanBattleComponent != null && titanBattleComponent.attacker == false) {
						float dist = Tools.GetTileBasedDistance (titan.transform.position, this.transform.position);	
						if (dist <= skill.range) {
							titanBattleComponent.externalySetSkillEMPChargeForDefense (skill);
						}
					}
				}

			}
		}
		#endregion 


		/// <summary>
		/// By default the cooldown ends as well, so the button shows as ready on the next refresh.
		/// With doNotFinishCooldown the cooldown keeps ticking. In both cases the skill leaves
		/// currentSkills.
		/// </summary>
		public void removeSkill(Skill skill, bool doNotFinishCooldown = false)
		{
			skill.active = false;
			skill.countDuration = 0f;
			if(!doNotFinishCooldown)
			{
				skill.countCooldown = 0f;
				_coolingDownSkills.Remove(skill);
			}
			
			myBattleComponent.currentSkills.Remove(skill);
		}



		#region small skile icons on titan button
		/// <summary>
		/// Skipped during the tutorial. Non-passive skills fill mySmallSkillsIcons slots in order,
		/// so the slot index counts only non-passive skills.
		/// </summary>
		public void initSmallSkillIcons()
		{

			if (TutorialManager.instance.active) return;
			
			int _i = 0;
			foreach(Skill skill in myPilot.skills)
			{
				if(skill.effectType == 4) continue;

				TitanSkillAndHisSmallIcon _titanSmallSkillNHisObject = new TitanSkillAndHisSmallIcon();
				_titanSmallSkillNHisObject.titanSkill = skill;
				_titanSmallSkillNHisObject.uiTitanButton = myTitanButton;
				myTitanButton.mySmallSkillsIcons[_i].SetActive(true);
				_titanSmallSkillNHisObject.myObject = myTitanButton.mySmallSkillsIcons[_i];
				Transform skillButton = _titanSmallSkillNHisObject.myObject.transform.Find("ButtonSkill");
				if (skillButton != null) {
					// myImage is set only when a ButtonSkill child exists; the next line uses it
					// in either case.
					_titanSmallSkillNHisObject.myImage = skillButton.Find("SkillMask").Find("SkillImage").GetComponent<Image>();
				}
				_titanSmallSkillNHisObject.myImage.sprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);

				_currentSkillSmallIconsAndSkill.Add(_titanSmallSkillNHisObject);

				_i++;
			}
		}

		#endregion



		/// <summary>
		/// Pairs a skill with the shared button slot showing it. ID is not assigned in this class.
		/// </summary>
		public class TitanSkillAndHisButton
		{
			public int ID;
			public Skill titanSkill;
			public UITitanSkillButton uiTitanSkillButton;
			public GameObject button;
			public bool initialClickEffect;
		}

		/// <summary>
		/// Small icon on the titan button for one skill. The active field tracks whether it is
		/// shown.
		/// </summary>
		public class TitanSkillAndHisSmallIcon
		{
			public GameObject myObject; //main object
			public Skill titanSkill;	//skill
			public UITitanButton uiTitanButton; //titan button that has this skill
			public Image myImage; // this title skill icon
			public bool active = true; // is active only if is not in cooldown

			/// <summary>
			/// Skipped while a tween already runs on the icon. Otherwise the icon springs from
			/// double size back to its size with an elastic ease.
			/// </summary>
			public void popup()
			{
				if (myObject.GetComponent<iTween>() != null) return;
				iTween.ScaleFrom(myObject, iTween.Hash("scale", myObject.transform.localScale*2, "easetype", iTween.EaseType.easeOutElastic, "ignoretimescale", true));
			}
		}

		/// <summary>
		/// Safe to repeat: each list gains the skill at most once. The counters are not reset here,
		/// so the countdown continues from the skill's current values.
		/// </summary>
		public void AddToCoolingDown(Skill skill)
		{
			if (skill == null) return;

			skill.wasActivated = true;
			if (!_coolingDownSkills.Contains(skill))
			{
				_coolingDownSkills.Add(skill);	
			}

			if (!myBattleComponent.currentSkills.Contains(skill))
			{
				myBattleComponent.currentSkills.Add(skill);	
			}

		}
		/*** update code ***/
		private void Update()
		{			
			// The logic runs before the UI so the display reads this frame's counters and
			// iAmSelected.
			if (newSkillPopup != null && Input.touchCount == 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Ended)
				{
					if (!blockedSkillPopup)
					{
						newSkillPopup.SetActive(false);
					}
				}
			}


			ManageSkillsAndCooldownLogic ();
			ManageUIDisplayForCooldowns ();
		}

		/// <summary>
		/// Three passes. Skills waiting for a target are skipped entirely: they neither enter the
		/// cooldown list nor tick their duration. The others enter the cooldown list once and tick
		/// their duration. Cooldown ticks alongside the duration, so duration 5 with cooldown 10
		/// leaves 5 s of cooldown when the effect ends. Null entries are skipped and stay in the
		/// list.
		/// </summary>
		void ManageSkillsAndCooldownLogic()
		{
		
			for (int i = 0; i<myBattleComponent.currentSkills.Count; i++)
			{	
				if (myBattleComponent.currentSkills[i] == null) continue;

				//it is waiting for target, do not start count down
				if (!myBattleComponent.currentSkills[i].waitingForTarget) 
				{
					if (!_coolingDownSkills.Contains(myBattleComponent.currentSkills[i]))
					{
						_coolingDownSkills.Add(myBattleComponent.currentSkills[i]);	
					}
				
					myBattleComponent.currentSkills[i].countDuration -= Time.deltaTime;
				}
				else continue;
					
		
				// One-time types are deactivated on their first tick. Any other skill is
				// deactivated once its duration reaches zero. Its finish callback then fires a
				// single time, because active is already false on later frames.
				if (myBattleComponent.currentSkills[i].type == 3 
					|| myBattleComponent.currentSkills[i].type == 4 
					|| myBattleComponent.currentSkills[i].type == 17
					|| myBattleComponent.currentSkills[i].type == 8)//one time skills
				{
					if (myBattleComponent.currentSkills[i].active)
						myBattleComponent.currentSkills[i].active = false;
				}else if (myBattleComponent.currentSkills[i].countDuration <= 0f && myBattleComponent.currentSkills[i].active)
				{
					myBattleComponent.currentSkills[i].active = false;

					//fire callback ,check the stun skill for exemple
					if (myBattleComponent.currentSkills[i].callBackWhenFinished!=null)
					{
						myBattleComponent.currentSkills[i].callBackWhenFinished();
					}

				}
			}
				
				

			//removing skills that are not active
			for (int i=myBattleComponent.currentSkills.Count-1; i>=0; i--)
			{
				// Removal runs backwards so RemoveAt does not shift entries that have not been
				// checked yet.
				if (myBattleComponent.currentSkills[i] != null && !myBattleComponent.currentSkills[i].active)
				{
					myBattleComponent.currentSkills.RemoveAt(i);
				}
			}
		
		


			

			if (_coolingDownSkills.Count > 0) 
			{		// reduce cooldown time
				// Backwards for the same reason; a skill leaves the list once its cooldown reaches
				// zero.
				for(int i = _coolingDownSkills.Count - 1; i >= 0; i--)
				{
					_coolingDownSkills[i].countCooldown -= Time.deltaTime;
					if(_coolingDownSkills[i].countCooldown<=0f)
					{
				                _coolingDownSkills.RemoveAt(i);
					}
				}
			}

			if (!GlobalVariables.IN_PLAY_MODE) return;
			if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj == this.gameObject)
			{
				iAmSelected = true;
			}
			else
			{
				iAmSelected = false;
			}

		}

		/// <summary>
		/// When this titan becomes selected while the bar belongs to another titan, it claims the
		/// bar and rebuilds the slots. Unlocked non-passive skills come first. Outside the
		/// tutorial, locked skills from skillsInActive follow in the next slots. After that, the
		/// buttons are refreshed every frame while selected, and the small icons every frame
		/// regardless.
		/// </summary>
		void ManageUIDisplayForCooldowns()
		{
			if (!GlobalVariables.IN_PLAY_MODE) return;

			if (iAmSelected && CURRENT_SKILLS_PANEL_TITAN != this.gameObject)
			{
				if (!TitanSelectButtonsManager.instance.skillPanelShown)
				{
					TitanSelectButtonsManager.instance.initPanelSkills();
				}

				CURRENT_SKILLS_PANEL_TITAN = this.gameObject;
				_currentSkillButtonsAndSkill = new List<TitanSkillAndHisButton>();
				int _i = 0;
				foreach(Skill skill in myPilot.skills){
					//Passives are supposed to go straight to the titan and not show on the button
					if(skill.effectType == 4) continue;

					TitanSkillAndHisButton _titanSkillNHisButton = new TitanSkillAndHisButton();
					TitanSelectButtonsManager.instance.buttonsSkills[_i].SetActive(true);
					_titanSkillNHisButton.button = TitanSelectButtonsManager.instance.buttonsSkills[_i];
					// Slot 0 uses the 01 child, slot 1 the 02 child, and later slots the plain
					// child.
					string skillName = SkillButton;
					if(_i==0) skillName = SkillButton01;
					else if(_i==1) skillName = SkillButton02;
					_titanSkillNHisButton.uiTitanSkillButton = _titanSkillNHisButton.button.transform.Find(skillName).GetComponent<UITitanSkillButton>();
					_titanSkillNHisButton.uiTitanSkillButton.myTitansPilotComponent =  this;
					_titanSkillNHisButton.uiTitanSkillButton.myStatsControl = _myStatsControl;
					_titanSkillNHisButton.uiTitanSkillButton.myMoveControl = _myMoveComponent;
					_titanSkillNHisButton.uiTitanSkillButton.myBattleComponent = myBattleComponent;
					_titanSkillNHisButton.uiTitanSkillButton.myObjectID = _myObjecetID;
					_titanSkillNHisButton.uiTitanSkillButton.skill = skill;

					skill.myButtonControl =  _titanSkillNHisButton.uiTitanSkillButton;
					_titanSkillNHisButton.titanSkill = skill;
					_titanSkillNHisButton.titanSkill.withInitialEffectOnButton = false;
					_titanSkillNHisButton.initialClickEffect = false;
					
					Image mainIcon = _titanSkillNHisButton.uiTitanSkillButton.mySkillImageMain;	

					Sprite skillSprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);
					_titanSkillNHisButton.uiTitanSkillButton.mySkillImageCoolDown.sprite = skillSprite;
					mainIcon.sprite = skillSprite;
					_titanSkillNHisButton.uiTitanSkillButton.locked.SetActive(false);
					_titanSkillNHisButton.uiTitanSkillButton.myButton.interactable = true;

					_currentSkillButtonsAndSkill.Add(_titanSkillNHisButton);


					// During any tutorial, the pending unlock marker is cleared without a popup.
					// Otherwise the matching skill shows the NewSkill popup, and the marker is
					// cleared so the popup appears only once.
					if(TutorialManager.instance.active || TutorialManager.instance.activeBattleTutorial == 1 || TutorialManager.instance.activeBattleTutorial == 2)
					{
						GlobalVariables.UNLOCKED_SKILL = string.Empty;
					}else if(skill.name==GlobalVariables.UNLOCKED_SKILL)
					{
						if(TutorialManager.instance.activeBattleTutorial != 0)
						{
							blockedSkillPopup = true;
							// Time is frozen. UnBlock waits in real seconds, so it still finishes
							// and restores the timeScale.
							Time.timeScale = 0f;
							StartCoroutine(UnBlock());
						}

						newSkillPopup = _titanSkillNHisButton.button.transform.Find("NewSkill").gameObject;
						GlobalVariables.UNLOCKED_SKILL = string.Empty;
						newSkillPopup.SetActive(true);


						newSkillPopup.transform.Find("SkillMask").Find("SkillImage").GetComponent<Image>().sprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.name);
						newSkillPopup.transform.Find("name").GetComponent<Text>().text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_name", skill.name));
						newSkillPopup.transform.Find("description").GetComponent<Text>().text = LocalizationManager.Instance.GetText(string.Format("tid_skill_{0}_desc", skill.name));
					}







					_i++;
				}


				if(!TutorialManager.instance.active)
				{
					foreach(KeyValuePair<Skill, int> skill in myPilot.skillsInActive)
					{						
						if(skill.Key.effectType == 4) continue;

						TitanSkillAndHisButton _titanSkillNHisButton = new TitanSkillAndHisButton();
						TitanSelectButtonsManager.instance.buttonsSkills[_i].SetActive(true);
						_titanSkillNHisButton.button = TitanSelectButtonsManager.instance.buttonsSkills[_i];
						string skillName = SkillButton;
						if(_i==0) skillName = SkillButton01;
						else if(_i==1) skillName = SkillButton02;
						_titanSkillNHisButton.uiTitanSkillButton = _titanSkillNHisButton.button.transform.Find(skillName).GetComponent<UITitanSkillButton>();
						_titanSkillNHisButton.uiTitanSkillButton.myTitansPilotComponent =  this;
						_titanSkillNHisButton.uiTitanSkillButton.myStatsControl = _myStatsControl;
						_titanSkillNHisButton.uiTitanSkillButton.myMoveControl = _myMoveComponent;
						_titanSkillNHisButton.uiTitanSkillButton.myBattleComponent = myBattleComponent;
						_titanSkillNHisButton.uiTitanSkillButton.myObjectID = _myObjecetID;
						_titanSkillNHisButton.uiTitanSkillButton.skill = skill.Key;
						
						skill.Key.myButtonControl =  _titanSkillNHisButton.uiTitanSkillButton;

						_titanSkillNHisButton.titanSkill = skill.Key;
						_titanSkillNHisButton.titanSkill.withInitialEffectOnButton = false;
						_titanSkillNHisButton.initialClickEffect = false;

						Image mainIcon = _titanSkillNHisButton.uiTitanSkillButton.mySkillImageMain;
						Sprite skillSprite = SharedImagesManagerEx.Instance.GetSkillIcon(skill.Key.name);
						_titanSkillNHisButton.uiTitanSkillButton.mySkillImageCoolDown.sprite = skillSprite;
						mainIcon.sprite = skillSprite;
					
						// The localized text gets the required level from skill.Value.
						_titanSkillNHisButton.uiTitanSkillButton.lockedText.text = string.Format(LocalizationManager.Instance.GetText("tid_level_NUM_required"), skill.Value);
						_titanSkillNHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive(false);
						skill.Key.myButtonControl.myButton.interactable = true;
						skill.Key.myButtonControl.locked.SetActive(true);
						_titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(true);

						_i++;
					}
				}

				initSmallSkillIcons();
			} 
			if (iAmSelected) {

				//Refresh cooldowns for skills on each element of the display respectivelly, 
				//if the skill has an initial click on the button , remove effects and wait for titan efect to apear
				for (int j = 0, l = _currentSkillButtonsAndSkill.Count; j < l; j++)
				{

					// Buttons showing the initial effect or waiting for a target hide the overlay.
					// Blocked buttons show a full overlay. A finished or one-time skill with no
					// cooldown left shows as ready. Otherwise fill = (countCooldown +
					// countDuration) / (coolDown + duration). For example, with coolDown 10 and
					// duration 5, three seconds in gives (7 + 2) / 15 = 0.6, and the text shows 7.
					TitanSkillAndHisButton titanSkillNHisButton = _currentSkillButtonsAndSkill [j];
					if (!titanSkillNHisButton.titanSkill.withInitialEffectOnButton && !titanSkillNHisButton.titanSkill.waitingForTarget) {
						if (titanSkillNHisButton.titanSkill.blocked || (blockSkill01&& j==0)) {
							if (titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount < 1) {
								titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = 1;
							}
							titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive (true);
							titanSkillNHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive (false);
						} else {
							//reset cooldown for one time skills: exemple
							if (titanSkillNHisButton.titanSkill.countDuration <= 0f || isOneTimeSkill(titanSkillNHisButton.titanSkill)) {
								if (titanSkillNHisButton.titanSkill.countCooldown <= 0f) {
									//reset activation indication for skill on UITitanSkillButton
									if (titanSkillNHisButton.titanSkill.wasActivated){ titanSkillNHisButton.titanSkill.wasActivated = false; }
									if (titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount>0){titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = 0;}
									titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive (false);
									titanSkillNHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive (false);
									continue;
								}
							} 

							if (titanSkillNHisButton.titanSkill.countCooldown > 0f) {
								float cooldown = (titanSkillNHisButton.titanSkill.countCooldown + titanSkillNHisButton.titanSkill.countDuration) / (titanSkillNHisButton.titanSkill.coolDown + titanSkillNHisButton.titanSkill.duration);
								titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive (true);
								titanSkillNHisButton.uiTitanSkillButton.myCoolDownText.gameObject.SetActive (true);

								if (!Mathf.Approximately (cooldown, titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount)) {
									titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.fillAmount = cooldown;
								}

								titanSkillNHisButton.uiTitanSkillButton.myCoolDownText.text = titanSkillNHisButton.titanSkill.countCooldown.ToString("F0");
							}
						}
						
					} else {
						if(titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.activeSelf)
                             titanSkillNHisButton.uiTitanSkillButton.myCoolDownImage.gameObject.SetActive(false);
						// Once the cooldown is running, the initial effect flag is cleared so the
						// normal overlay returns on the next frame.
						if(titanSkillNHisButton.titanSkill.countCooldown>0f)
							titanSkillNHisButton.titanSkill.withInitialEffectOnButton = false;
					}
				}

			}

			//handle small icons and cooldown icon and text small
			for (int j = 0, l = _currentSkillSmallIconsAndSkill.Count; j<l; j++)
			{
				// The active flag detects the change, so an icon hides once when it becomes
				// blocked or starts cooling. It reappears with a single popup when it is ready
				// again.
				TitanSkillAndHisSmallIcon titanSkillSmallIconAndHis = _currentSkillSmallIconsAndSkill [j];
				if (titanSkillSmallIconAndHis.active) {
					if (titanSkillSmallIconAndHis.titanSkill.blocked || titanSkillSmallIconAndHis.titanSkill.countCooldown > 0f) {
						titanSkillSmallIconAndHis.active = false;
						titanSkillSmallIconAndHis.myObject.SetActive (false);
						continue;

					}
				}

				if (!titanSkillSmallIconAndHis.active && !titanSkillSmallIconAndHis.titanSkill.blocked && titanSkillSmallIconAndHis.titanSkill.countCooldown <= 0f) {

					titanSkillSmallIconAndHis.myObject.SetActive (true);
					titanSkillSmallIconAndHis.active = true;
					titanSkillSmallIconAndHis.popup ();
				}

			}
		}

	/// <summary>
	/// Restores timeScale to 0 if the game is paused, otherwise to 1, and hides the popup.
	/// </summary>
	IEnumerator UnBlock()
	{
		yield return StartCoroutine(Tools.WaitForRealSeconds(2f));
		blockedSkillPopup = false;
		Time.timeScale = GlobalVariables.PAUSE ? 0f : 1f;
		newSkillPopup.SetActive(false);

	}

	/// <summary>
	/// Wider than the set that ManageSkillsAndCooldownLogic deactivates on its first tick. Types
	/// 22, 23 and 24 here affect only the button display.
	/// </summary>
	bool isOneTimeSkill(Skill skill)
	{
		switch (skill.type)
		{
			case 3:
			case 4:
			case 8:
			case 17:
			case 22:
			case 23:
			case 24:
				return true;
		}
		return false;
	}

}
