using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// A battle object's combat stats (set by SetStatsManager) and its armor and shield: it takes the damage,
// runs the repair/shield/protection skills on itself, and on destruction takes the object off the grid,
// out of the battle's lists and, for the doors, ends the battle won.
public class StatsControl : MonoBehaviour
{
	public static List<GameObject> ALL_BARS = new List<GameObject>();

	// The full armor; until the current armor is set or hit, it follows the full one.
	public float armor
	{
		get { return _armor; }
		set
		{
			if (!_armorSet)
				_currentArmor = value;
			_armor = value;
		}
	}
	public float shield = -1f;
	public float energyDPS;
	public float explosionDPS;
	public float energyRange;
	public float explosionRange;
	public float cadency;
	public float meleeCadency;
	public float bonus;
	public float movementSpeed;
	public bool canAttackThroughObstacles;
	public bool canAttackWithAirBomb;
	public float areaDamageOfAirBomb;
	public string pilotName;

	public bool blockDamage;
	public bool currentImmunity;
	public Skill currentProtectionSkill;
	public float currentProtectionValue;
	public Skill currentRapairArmorSkill;
	public Skill currentRapairShieldSkill;
	public bool isDead;
	public bool inDropAction;
	// The damage this object dealt since the last frame, given back to it as armor: null until the drain skill
	// (TitansPilotComponent, type 26) makes the list, so kept out of serialization, which would make it empty.
	[System.NonSerialized]
	public List<float> toAddArmor;

	public Slider armorSlider;
	public Slider armorSliderFromMyButton;
	public GameObject shieldObject;

	public BattleComponent myBattleComponent;
	public TitanAIBase myTitanAIBaseComponent;
	public SlotControl myDefenseSlotControl;

	private float _armor;
	private bool _armorSet;
	private float _currentArmor;
	private float _currentShield;
	private bool _receivedDamage;
	private ObjectID _objectID;

	void Awake()
	{
		myBattleComponent = GetComponent<BattleComponent>();
		myTitanAIBaseComponent = GetComponent<TitanAIBase>();
		_objectID = GetComponent<ObjectID>();
		if (armorSlider != null)
			ALL_BARS.Add(armorSlider.gameObject);
	}

	void Start()
	{
		if (shield > 0f)
			_currentShield = shield;
		UpdateBars();
	}

	void Update()
	{
		if (isDead || GlobalVariables.GAME_FINISHED)
			return;
		// repair and shield skills give back skill.value per second
		if (currentRapairArmorSkill != null)
			SetArmor(_currentArmor + currentRapairArmorSkill.value * Time.deltaTime);
		if (currentRapairShieldSkill != null)
			turnOnShield(Mathf.Min(_currentShield + currentRapairShieldSkill.value * Time.deltaTime, Mathf.Max(shield, currentRapairShieldSkill.value)), false, false);
		if (toAddArmor != null && toAddArmor.Count > 0)
		{
			float sum = 0f;
			foreach (float a in toAddArmor)
				sum += a;
			toAddArmor.Clear();
			SetArmor(_currentArmor + sum);
		}
	}

	public float getCurrentArmor()
	{
		return _currentArmor;
	}

	public float getCurrentShield()
	{
		return _currentShield;
	}

	public bool didReciveAnyDamage()
	{
		return _receivedDamage;
	}

	public void SetArmor(float value)
	{
		_armorSet = true;
		_currentArmor = Mathf.Clamp(value, 0f, armor);
		UpdateBars();
	}

	public void SetMaxArmor()
	{
		SetArmor(armor);
	}

	// A player's titan starts the battle with the armor it kept from the last one.
	public void AssignArmorTitan()
	{
		Titan titan = _objectID != null ? _objectID.titanClass : GetComponent<ObjectID>().titanClass;
		SetArmor(titan != null && titan.armor > 0 ? titan.armor : armor);
	}

	public void AssignArmorTitanAI()
	{
		SetArmor(armor);
	}

	public void MakeDestroyed()
	{
		_currentArmor = 0f;
		isDead = true;
		UpdateBars();
	}

	public void ManualDead()
	{
		if (!isDead)
			Die();
	}

	public void RemoveArmor(float value)
	{
		SetArmor(_currentArmor - value);
		if (_currentArmor <= 0f && !isDead)
			Die();
	}

	public void applyAddPassiveSkill(Skill skill)
	{
		switch (skill.type)
		{
			case Skill.TYPE_INCREASE_SPEED_ID:
				movementSpeed += movementSpeed * skill.value / 100f;
				break;
			default:
				float added = armor * skill.value / 100f;
				armor += added;
				SetArmor(_currentArmor + added);
				break;
		}
	}

	public void PerformDamage(float damage, bool rangeAttack, GameObject attacker, bool fromMine, bool energyShoot, bool showNumber)
	{
		if (isDead || blockDamage || currentImmunity || GlobalVariables.GAME_FINISHED)
			return;
		if (currentProtectionValue > 0f)
			damage -= damage * currentProtectionValue / 100f;
		_receivedDamage = true;
		if (attacker != null && attacker != gameObject)
		{
			StatsControl attackerStats = attacker.GetComponent<StatsControl>();
			if (attackerStats != null && attackerStats.toAddArmor != null)
				attackerStats.toAddArmor.Add(damage);
			if (myTitanAIBaseComponent != null)
				myTitanAIBaseComponent.WasHit(attacker);
		}
		float toArmor = damage;
		if (_currentShield > 0f)
		{
			float absorbed = Mathf.Min(_currentShield, damage);
			_currentShield -= absorbed;
			toArmor -= absorbed;
			if (_currentShield <= 0f && shieldObject != null)
				shieldObject.SetActive(false);
		}
		if (showNumber && UIManager.instance != null)
			UIManager.instance.CreateFloatingNumberAboveTarget(transform, damage);
		SetArmor(_currentArmor - toArmor);
		if (_objectID != null && _objectID.myID == 7 && armor > 0f)
			GetComponent<DoorsControl>().switchStep(_currentArmor * 100f / armor);
		if (_currentArmor <= 0f)
			Die();
	}

	// The trembling skill: the skill's damage, and the object stops where it stands for the skill's time.
	public void performDamageFromTrumble(Skill skill)
	{
		PerformDamage(skill.value, false, null, false, false, true);
		MoveAndSelectComponent move = GetComponent<MoveAndSelectComponent>();
		if (move != null && !isDead)
			move.stopMoving(true);
	}

	public void turnOnShield(float value, bool setAsMax, bool showShield)
	{
		if (setAsMax)
			shield = value;
		_currentShield = value;
		if (shieldObject != null)
			shieldObject.SetActive(showShield || _currentShield > 0f);
	}

	public void turnOffShieldSkill()
	{
		currentRapairShieldSkill = null;
		_currentShield = shield > 0f ? Mathf.Min(_currentShield, shield) : 0f;
		if (shieldObject != null)
			shieldObject.SetActive(_currentShield > 0f);
	}

	public void turnOnOffArmorSlider(bool isOn)
	{
		if (armorSlider != null)
			armorSlider.gameObject.SetActive(isOn && !isDead);
	}

	public void TurnOffOnBars(bool isOn)
	{
		turnOnOffArmorSlider(isOn);
	}

	public static void turnOffAllBars()
	{
		foreach (GameObject bar in ALL_BARS)
		{
			if (bar != null)
				bar.SetActive(false);
		}
	}

	public void ShowTitanStats()
	{
		Titan titan = GetComponent<ObjectID>().titanClass;
		PanelTitansStatsControl.instance.initStatsPanel(titan, titan.pilot, gameObject);
	}

	public void showDefenseStats()
	{
		string name = GetComponent<ObjectID>().defenseName;
		PanelDefensesStatsControl.instance.initStatsPanel(GameDataManager.Instance.defensesDescritpionData[name], null, gameObject);
	}

	// Alliance map: repairing a titan costs credits (its repair time's speed-up price), a defense titanium (one a missing armor point).
	public DefenseRepairTooltip CreateReapirTooltip()
	{
		ObjectID id = GetComponent<ObjectID>();
		bool isTitan = id.titanClass != null;
		int cost = isTitan ? GameDataManager.Instance.GetSpeedupCost(id.titanClass.repairCost[2]) : Mathf.CeilToInt(armor - _currentArmor);
		return UIManager.instance.CreateRepairTooltip(gameObject, cost, isTitan, delegate
		{
			SetMaxArmor();
			AllianceDefenseEditorManager.instance.AddedRepairedDefense(id.uniqueId);
		});
	}

	// The tutorial battle waits for the server to take its command before this titan is destroyed.
	public void ProceedWithEndTutorial()
	{
		blockDamage = false;
		PerformDamage(armor * 10f, true, null, false, false, false);
	}

	private void UpdateBars()
	{
		float value = armor > 0f ? _currentArmor / armor : 0f;
		if (armorSlider != null)
			armorSlider.value = value;
		if (armorSliderFromMyButton != null)
			armorSliderFromMyButton.value = value;
	}

	private void Die()
	{
		_currentArmor = 0f;
		isDead = true;
		UpdateBars();
		turnOnOffArmorSlider(false);
		int x = Mathf.RoundToInt(transform.position.x), z = Mathf.RoundToInt(transform.position.z);
		ObjectID id = GetComponent<ObjectID>();
		TitansAnimationBase anims = GetComponent<TitansAnimationBase>();
		if (anims != null)
			anims.PlayDie();
		if (id.titanClass != null && myBattleComponent != null && myBattleComponent.attacker)
		{
			ObjectCreationManager.ALL_TITANS_ON_GRID.RemoveAll(bo => bo == null || bo.obj == gameObject);
			ObjectCreationManager.ALL_DESTROYED_TITANS.Add(gameObject);
			GridControl.instance.unregisterMeFromGrid(id.myID, x, z, this);
			return;
		}
		ObjectCreationManager.ALL_DEFENSES.RemoveAll(bo => bo == null || bo.obj == gameObject);
		if (MegaManagerBattle.instance != null)
			MegaManagerBattle.instance.destroyedDefenses.Add(id.uniqueId);
		if (myDefenseSlotControl != null)
			myDefenseSlotControl.removeDefenseAndTestToDestroyBarier(gameObject);
		if (DropsManager.instance != null)
			DropsManager.instance.testAndCreateDropInMyPosition(transform);
		if (id.myID == 7)
		{
			EndSequenceManager.instance.StartEndSequence(true);
			return;
		}
		// The battle's count of destroyed turrets by type, which the end hands to the goals.
		ObmelorDictionary<string, int> destroyed = GlobalVariables.Statistics.DESTROYED_TURRETS_BY_TYPE;
		string type = DefenseEditorManager.getDefenseNameBasedOnID(id.myID);
		destroyed[type] = (destroyed.ContainsKey(type) ? destroyed[type] : 0) + 1;
		// Doors kept immune (boss levels, destroy-all mode) open once no turret stands.
		GameObject doors = GridControl.instance.doorObject;
		if (doors != null && doors.GetComponent<StatsControl>().currentImmunity && GridControl.instance.AllTurretsAreGone())
			doors.GetComponent<DoorsControl>().EndBossImunity();
		GridControl.instance.unregisterMeFromGrid(id.myID, x, z, this);
		Destroy(gameObject);
	}
}
