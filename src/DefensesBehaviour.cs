/*
 * Drives the per-type behaviour of one placed defense, chosen by the ObjectID's myID. Awake caches
 * the sibling ObjectID, BattleComponent and StatsControl, which every later method relies on.
 * Start runs per-type setup: the beam origin, the invisible tower's materials and the armor
 * shield, then looks up the lights child. UpdateAIAndTestToQuitUpdate dispatches to one targeting
 * routine per type; these scan the global lists in ObjectCreationManager and either hand targets
 * to BattleComponent or spawn beam objects. Update counts down the shared scan timer, fades the
 * invisible tower, and in the defense editor reruns the laser wall and power building logic
 * itself. disableThisDefense and OnDestroy tear down beams, looping audio and lights.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// One component serves every defense type; each method switches on myObjectID.myID, so a new type
/// has to be added to each switch that should handle it.
/// </summary>
public class DefensesBehaviour : MonoBehaviour {
	/// <summary>
	/// The two values accepted by powerBuildingEffectType, which is copied into each spawned beam's
	/// powerBuildingType.
	/// </summary>
	public const int POWER_BUILDING_EFFECT_TYPE_ADD_DAMAGE = 0;
	public const int POWER_BUILDING_EFFECT_TYPE_ADD_SHIELD = 1;
	public int powerBuildingEffectType = 0;
	/// <summary>
	/// Set by updateLaserWallAI to the partner wall's shootDummy. A wall that finds this field on
	/// its partner already pointing at its own shootDummy skips drawing, so each pair of walls gets
	/// a single beam.
	/// </summary>
	public Transform myLaserWallTarget = null;

	/// <summary>
	/// Transform used on beams shooting as origin transform.
	/// </summary>
	public Transform shootDummy;

	/// <summary>
	/// Filled in Awake; almost every method reads myID from it.
	/// </summary>
	public ObjectID myObjectID = null;
	BattleComponent _myBattleComponent = null;
	StatsControl _myStatsControl = null;
	/// <summary>
	/// Reused by updateMortarAI for its one target so a new list is not allocated on every shot.
	/// </summary>
	List<Transform> _mortarTargets = new List<Transform>();

	/// <summary>
	/// Set only in Start for invisible tower types; turnOnOfVisibility does nothing while it is
	/// null.
	/// </summary>
	MeshRenderer[] _myMeshRenderes = null;
	Material[] _myMaterials = null;
	/// <summary>
	/// When true, Update lowers the materials' _Cutoff toward 0; when false, it raises it toward 1.
	/// </summary>
	bool _showInvisibleTower = false;
	bool _hasConnected = false;
	public bool visible = true;
	/// <summary>
	/// Entries here are left out of the shield power building's range list.
	/// </summary>
	public List<GameObject> shieldsDestroyedObjects = new List<GameObject>();

	/// <summary>
	/// Null means no scan has found anything yet. Outside the editor, a non-empty list stops
	/// updatePowerBuildingAI from scanning again unless forced.
	/// </summary>
	List<Transform> _defensesInMyRange = null;

	/// <summary>
	/// Shared throttle for the laser wall, power building and tesla scans. Update subtracts frame
	/// time, so the first scan comes about 0.8 s after spawn, and each scan then re-arms it.
	/// </summary>
	float _countTimeToUpdate = 0.8f;
	/// <summary>
	/// Kept between 0 and 1 and moved 0.5 per second, so a full fade takes two seconds.
	/// </summary>
	float _visibilityFactor = 1.0f;

	/// <summary>
	/// Maps each powered defense to the beam object drawn to it, so a beam is created once per
	/// target and destroyed when that target leaves range.
	/// </summary>
	ObmelorDictionary<Transform, GameObject> _myDefensesAndLines = new ObmelorDictionary<Transform, GameObject> ();

	/// <summary>
	/// Laser wall beam and its damage collider; both are created together and destroyed together in
	/// disableThisDefense.
	/// </summary>
	GameObject _myLaserWallLine = null;
	GameObject _myLaserWallLineCollider = null;

	/// <summary>
	/// Tesla beam, created on the first target and reused by retargeting on later scans.
	/// </summary>
	GameObject _myLine = null;

	// Here is the activate lights object for defenses
	public GameObject activateLights;
	/// <summary>
	/// Name of the child object looked up by findActiveLights.
	/// </summary>
	const string ActivateLightsKey = "Activate_Lights";

	/// <summary>
	/// Looping sounds returned by playSound(..., true), kept so they can be stopped on shutdown.
	/// </summary>
	GameObject _PowerBuildingAudioObject = null;
	GameObject _TeslaAudioObject = null;

	//==============//
	//   METHODS    //
	//==============//

	void Awake(){
		myObjectID = GetComponent<ObjectID>();
		_myBattleComponent = GetComponent<BattleComponent>();
		_myStatsControl = GetComponent<StatsControl>();
	}

	void Start() {
		// Per-type setup; types not listed need nothing here.
		switch(myObjectID.myID){
		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
		case Defenses.IDS_ALL_DEFENSES_TESLA_CLASSIC:
		case Defenses.IDS_ALL_DEFENSES_LASER:
		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
		case Defenses.IDS_ALL_DEFENSES_TESLA_MAX:
		case Defenses.IDS_ALL_DEFENSES_TESLA_UPGRADE:
		{
			// Beam-firing types need shootDummy as the origin of their beams.
			shootDummy = _myBattleComponent.getShootDummy();
		}
		break;

		case Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER:
		case Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER_UPGRADE:
		{
			// Unity's .material gives each renderer its own instance, so the cutoff changes in
			// Update touch only this tower.
			_myMeshRenderes = transform.GetComponentsInChildren<MeshRenderer>();
			_myMaterials = new Material[_myMeshRenderes.Length];

			for(int i = 0; i < _myMaterials.Length; i++){
				_myMaterials[i] = _myMeshRenderes[i].material;
			}

			// In play mode the tower starts hidden and off the grid; elsewhere, such as the
			// editor, it starts shown.
			if (GlobalVariables.IN_PLAY_MODE) {
				turnOnOfVisibility(false);
			}else{
				turnOnOfVisibility(true);
			}
		}
		break;

		case Defenses.IDS_ALL_DEFENSES_ARMOR:{
			_myStatsControl.turnOnShield(250, true, true);
		}
		break;
		}// End of switch

		// Runs after the switch for every type so the lights reference is ready before any
		// targeting routine uses it.
		findActiveLights();
	} // End of Start()

	void findActiveLights() {
		Transform activateLightsTransform = null;
		// The assignment sits inside the condition. If the child is missing, activateLights keeps
		// its current value.
		if(myObjectID == null || transform == null || (activateLightsTransform = transform.Find(ActivateLightsKey)) == null) {
			return;
		}

		// Walls never get a lights reference even when the child exists.
		if(myObjectID.myID != Defenses.IDS_ALL_DEFENSES_WALL) {
			activateLights = activateLightsTransform.gameObject;
		}
	} // End of findActiveLights()

	/// <summary>
	/// Returns true for every type listed, including armor and wall, which do nothing here. Any
	/// other ID returns false.
	/// </summary>
	public bool UpdateAIAndTestToQuitUpdate(){
		switch(myObjectID.myID){
		case Defenses.IDS_ALL_DEFENSES_ARMOR:
			return true;

		case Defenses.IDS_ALL_DEFENSES_LASER:
		{
			updateLaserWallAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
		{
			updatePowerBuildingAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_MISSLE:
		case Defenses.IDS_ALL_DEFENSES_MISSLE_UPGRADE:
		{
			updateMissleAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_MORTAR:
		case Defenses.IDS_ALL_DEFENSES_MORTAR_UPGRADE:
		{
			updateMortarAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_CANNON:
		case Defenses.IDS_ALL_DEFENSES_CANNON_UPGRADE:
		{
			updateCannonAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER:
		case Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER_UPGRADE:
		{
			updateInvisibleTowerAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_TESLA_MAX:
		case Defenses.IDS_ALL_DEFENSES_TESLA_UPGRADE:
		case Defenses.IDS_ALL_DEFENSES_TESLA_CLASSIC:
		{
			updateEnergyTowerAI();
			return true;
		}

		case Defenses.IDS_ALL_DEFENSES_WALL:
			return true;

		default:
		{
			return false;
		}
		}
	}

	public void show(){
		turnOnOfVisibility(true);
	}

	/// <summary>
	/// Links this laser wall to the nearest other laser wall in energy range with no obstacle
	/// between them, spawning a beam plus a collider along it.
	/// </summary>
	void updateLaserWallAI(){
		// Outside the editor, a wall keeps its first link. Once disableThisDefense destroys the
		// line, this check passes again, which lets the wall relink.
		if(!GridControl.instance.isDefenseEditor && _myLaserWallLine != null){
			return;
		}

		if(_countTimeToUpdate > 0.0f){
			return;
		}

		// blocked is set by the wait coroutine; while it lasts the wall cannot relink, except
		// during an active tutorial.
		if(myObjectID.blocked && !TutorialManager.instance.active){
			return;
		}

		_countTimeToUpdate = 0.2f;

		// Starting best distance; the first in-range wall closer than it replaces it, and later
		// ones only if nearer still.
		float nearDistance = 777.0f;
		GameObject alvo = null;
		foreach (BattleObject titan in ObjectCreationManager.ALL_LASER_WALLS) {
			if(titan != null && titan.obj !=null && titan.obj != this.gameObject){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && distance < nearDistance &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)){
					nearDistance = distance;
					alvo = titan.obj;
				}
			}
		}// End of foreach

		// Skips linking when the partner already beams to this wall, so only one beam exists per
		// pair.
		if(alvo != null && alvo.GetComponent<DefensesBehaviour>().myLaserWallTarget != this.shootDummy){

			// In the editor the old line is replaced; in play mode the early return at the top
			// means no line exists here.
			if(GridControl.instance.isDefenseEditor){
				Destroy(_myLaserWallLine);
			}

			Transform target = alvo.GetComponent<DefensesBehaviour>().shootDummy;
			// The partner may not have run Start yet, so its shoot dummy is fetched on demand and
			// stored on it.
			if(!target){
				target = alvo.GetComponent<DefensesBehaviour>().shootDummy = alvo.GetComponent<BattleComponent>().getShootDummy();
			}
			myLaserWallTarget = target;
			_myLaserWallLine = ObjectsInstantiator.LoadObject(EffectsManager.instance.linePowerBuildingDPS, this.transform.position,
				EffectsManager.instance.linePowerBuildingDPS.transform.rotation);
			// A local variable that hides the tesla field of the same name; it holds the beam's
			// control component.
			EnergyBeamControl _myLine = _myLaserWallLine.GetComponent<EnergyBeamControl>();
			_myLine.lineForLaserWall = true;
			_myLine.source = shootDummy;
			_myLine.target = target;
			_myLine.powerBuildingType = this.powerBuildingEffectType;
			_myLine.valueForBeam = _myBattleComponent.getCurrentEnergyDPS();

			// Makes sure shootDummy exists before the collider length is measured from it below.
			if(!shootDummy){
				shootDummy = _myBattleComponent.getShootDummy();
			}

			if(GridControl.instance.isDefenseEditor){
				Destroy(_myLaserWallLineCollider);
			}

			// Here we should set the collider of the line
			_myLaserWallLineCollider = ObjectsInstantiator.LoadObject(EffectsManager.instance.lineLaserWallCollider, this.transform.position,
				EffectsManager.instance.lineLaserWallCollider.transform.rotation);
			// The collider sits at the XZ midpoint at height 0.5 and faces this wall. Its z-scale
			// is the dummy-to-dummy distance. With walls at x=0 and x=4, it sits at x=2 and
			// stretches along the full gap.
			_myLaserWallLineCollider.transform.position = new Vector3((this.transform.position.x + alvo.transform.position.x)/2.0f, 0.5f,
				(this.transform.position.z + alvo.transform.position.z)/2.0f);
			_myLaserWallLineCollider.transform.LookAt(new Vector3(this.transform.position.x, 0.5f, this.transform.position.z));
			_myLaserWallLineCollider.transform.localScale = new Vector3(_myLaserWallLineCollider.transform.localScale.x,
				_myLaserWallLineCollider.transform.localScale.y, Vector3.Distance(shootDummy.position, target.position));
			_myLaserWallLineCollider.GetComponent<LaserWallColliderControl>().valueForBeam = _myBattleComponent.getCurrentEnergyDPS();
			_myLine.colliderForLaserWall = _myLaserWallLineCollider;

			if(activateLights == null) {
				findActiveLights();
			}

			// The armed sound plays only when the lights go from off to on.
			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}

			activateLights.SetActive(true);
		}else if(alvo == null && GridControl.instance.isDefenseEditor){
			disableThisDefense();
		}
	}

	/// <summary>
	/// Beams this power building's bonus to nearby friendly defenses. force skips both gates and is
	/// used when a hidden tower reappears.
	/// </summary>
	public void updatePowerBuildingAI(bool force = false){
		if(!GridControl.instance.isDefenseEditor && _defensesInMyRange != null && _defensesInMyRange.Count > 0 && !force){
			return;
		}

		if(_countTimeToUpdate > 0.0f && !force){
			return;
		}

		// Rescans every 0.2 s in play and every 0.6 s in the editor.
		_countTimeToUpdate = 0.2f * (!GridControl.instance.isDefenseEditor ? 1 : 3);

		// Get all defenses on my range
		_defensesInMyRange = new List<Transform>();
		foreach (BattleObject battleObject in ObjectCreationManager.ALL_DEFENSES) {
			if(battleObject != null && battleObject.obj != null && battleObject.obj != this.gameObject){
				ObjectID objectIdLocal = battleObject.objectId;
				BattleComponent battleLocal = battleObject.battleComponent;
				// Candidates have a BattleComponent, are not attackers or doors, and have no
				// titanClass. They must also be in energy range, have a clear line and be visible,
				// so hidden towers are skipped.
				if(battleLocal != null && !battleLocal.attacker && !battleLocal.doors && objectIdLocal.titanClass == null){
					float distance = Tools.GetTileBasedDistance(battleObject.transform.position, this.transform.position);
					if(distance <= _myBattleComponent.getCurrentEnergyRange() &&
						!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, battleObject.transform.position, 0.2f)
						&& battleObject.defenseBehaviour.visible){

						// A damage building ignores both kinds of power building. A shield
						// building ignores only objects in shieldsDestroyedObjects.
						switch(myObjectID.myID){
						case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
						{
							if(battleObject.objectId.myID == Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE ||
								battleObject.objectId.myID == Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD){
								break;
							}
							_defensesInMyRange.Add(battleObject.transform);
						}
						break;

						case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
						{
							bool falhou = false;
							foreach (var item in shieldsDestroyedObjects) {
								if(item == battleObject.obj){
									falhou = true;
									break;
								}
							}

							if(!falhou){
								_defensesInMyRange.Add(battleObject.transform);
							}
						}
						break;
						}// End of switch
					}
				}
			}
		}// End of foreach

		// Here we should remove when the object go away from me
		List<Transform> keysRemove = new List<Transform>();
		foreach (Transform key in _myDefensesAndLines.Keys) {
			bool contains = false;
			foreach (Transform item in _defensesInMyRange) {
				if(key == item && key != null){
					contains = true;
					break;
				}
			}
			if(!contains){
				keysRemove.Add(key);
			}
		}// End of foreach

		for(int i = 0; i < keysRemove.Count; i++){

			if(!_myDefensesAndLines.ContainsKey(keysRemove[i])){
				continue;
			}

			GameObject item = _myDefensesAndLines[keysRemove[i]];
			if(item){
				// disable is sent before Destroy so the beam can run its own shutdown.
				item.SendMessage("disable");
			}
			Destroy(item);
			_myDefensesAndLines.Remove(keysRemove[i]);
		}

		// Now let's draw all effects
		if(_defensesInMyRange.Count > 0){
			foreach (Transform item in _defensesInMyRange) {
				// If I already have this on my dictionary go on
				if(_myDefensesAndLines.ContainsKey(item)){
					// Targets that already have a beam keep it, so only newcomers get a new one.
					continue;
				}

				GameObject beamPrefabLocal = EffectsManager.instance.linePowerBuildingDPS;

				switch(myObjectID.myID){
				case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
				{
					beamPrefabLocal = EffectsManager.instance.linePowerBuildingDPS;
				}
				break;

				case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
				{
					beamPrefabLocal = EffectsManager.instance.linePowerBuildingSHIELD;
				}
				break;
				}// End of switch

				// Here I should instanciate the line
				GameObject _myLine = ObjectsInstantiator.LoadObject(beamPrefabLocal, this.transform.position, beamPrefabLocal.transform.rotation);
				EnergyBeamControl _myLineControl = _myLine.GetComponent<EnergyBeamControl>();
				_myLineControl.lineForPowertBuilding= true;
				_myLineControl.source = shootDummy;
				_myLineControl.target = item;
				_myLineControl.sourceDefense = this;
				_myLineControl.powerBuildingType = this.powerBuildingEffectType;
				// Beams from a power building carry the stats bonus, not the energy DPS used by
				// laser walls and teslas.
				_myLineControl.valueForBeam = _myStatsControl.bonus;

				// This line will be active only when my power building is active
				_myDefensesAndLines.Add(item, _myLine);
				_hasConnected = true;
			}

			if(activateLights == null) {
				findActiveLights();
			}

			// The generator loop starts only on the off-to-on transition and is stored so it can
			// be stopped later.
			if(!activateLights.activeSelf){
				_PowerBuildingAudioObject = SoundManager.instance.playSound(Sounds.SID_GENERATOR_ACTIVE, true);
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}

			activateLights.SetActive(true);
		}else if(GridControl.instance.isDefenseEditor){
			activateLights.SetActive(false);
			if(_myDefensesAndLines.Count > 0 && _PowerBuildingAudioObject != null){
				keysRemove = new List<Transform>();
				foreach (KeyValuePair<Transform, GameObject> item in _myDefensesAndLines) {
					if(item.Value != null && item.Key != null){
						item.Value.SendMessage("disable");
						Destroy(item.Value);
						keysRemove.Add(item.Key);
					}
				}
				foreach (Transform item in keysRemove) {
					Destroy(item.gameObject);
				}
				GameObject.Destroy(_PowerBuildingAudioObject);
				SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
				SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);

				_defensesInMyRange = null;
			}else if(_myDefensesAndLines.Count > 0){
				keysRemove = new List<Transform>();
				foreach (KeyValuePair<Transform, GameObject> item in _myDefensesAndLines) {
					if(item.Value != null && item.Key != null){
						item.Value.SendMessage("disable");
						Destroy(item.Value);
						keysRemove.Add(item.Key);
					}
				}
				foreach (Transform item in keysRemove) {
					Destroy(item.gameObject);
				}
			}else if(_PowerBuildingAudioObject != null){
				GameObject.Destroy(_PowerBuildingAudioObject);
				SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
				SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);

				_defensesInMyRange = null;
			}
		}

		// An empty list is turned back into null so the play-mode gate reads it as nothing found.
		if(_defensesInMyRange != null && _defensesInMyRange.Count == 0){
			_defensesInMyRange = null;
		}
	}

	/// <summary>
	/// Tesla targeting. A titan whose taunt range covers its distance wins at once; otherwise the
	/// nearest titan wins. Either way the titan must be visible, in energy range and have a clear
	/// line. For example, with titans at 3 and 5 tiles and the one at 5 taunting with range 5, the
	/// titan at 5 is chosen.
	/// </summary>
	void updateEnergyTowerAI(){

		if(_countTimeToUpdate > 0.0f){
			return;
		}

		_countTimeToUpdate = 0.2f;

		float nearDistance = 777.0f;
		GameObject alvo = null;
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {

			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(battle.tauntTitanSkill != null && distance <= battle.tauntTitanSkill.range &&
					distance <= _myBattleComponent.getCurrentEnergyRange() &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					alvo = titan.obj;
					break;
				}
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && distance < nearDistance &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					nearDistance = distance;
					alvo = titan.obj;
				}
			}
		}

		if(alvo != null){
			// The beam is made once and then retargeted on every scan.
			if(_myLine == null){
				_myLine = ObjectsInstantiator.LoadObject(EffectsManager.instance.teslaShot, this.transform.position, EffectsManager.instance.teslaShot.transform.rotation);
			}
			EnergyBeamControl _myLineControl = _myLine.GetComponent<EnergyBeamControl>();
			_myLineControl.source = shootDummy;
			_myLineControl.target = alvo.transform;
			_myLineControl.targetStatsControl = alvo.GetComponent<StatsControl>();
			_myLineControl.valueForBeam = _myBattleComponent.getCurrentEnergyDPS();
			_myLineControl.damageTime = 1.0f;
			// The beam's cooldown comes from the tower's cadency.
			_myLineControl.cooldown = _myStatsControl.cadency;

			if(activateLights == null) {
				findActiveLights();
			}

			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				_TeslaAudioObject = SoundManager.instance.playSound(Sounds.SID_TESLA_SHOT, true);
			}

			activateLights.SetActive(true);
		}else if(_myLine != null){
			GameObject.Destroy(_TeslaAudioObject);
			_myLine.SetActive(false);
			Destroy(_myLine);

			if(activateLights == null) {
				findActiveLights();
			}

			activateLights.SetActive(false);
		}
	}

	/// <summary>
	/// Uses the same taunt-first, else-nearest selection, but is gated by canShootNow instead of
	/// the shared timer.
	/// </summary>
	void updateInvisibleTowerAI(){
		// First check if I can shoot now
		if(!_myBattleComponent.canShootNow()){
			return;
		}

		float nearDistance = 777.0f;
		GameObject alvo = null;
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {

			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(battle.tauntTitanSkill != null && distance <= battle.tauntTitanSkill.range &&
					distance <= _myBattleComponent.getCurrentEnergyRange() &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					alvo = titan.obj;
					break;
				}
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && distance < nearDistance &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					nearDistance = distance;
					alvo = titan.obj;
				}
			}
		}

		if(alvo != null){

			// A found target reveals the tower. The only call here that hides it again is the one
			// in Start.
			if(!this.visible){
				turnOnOfVisibility(true);
			}

			if(activateLights == null) {
				findActiveLights();
			}

			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}

			activateLights.SetActive(true);
			_myBattleComponent.attackRange(alvo.transform);

		}else{
			if(activateLights == null) {
				findActiveLights();
			}

			activateLights.SetActive(false);
		}
	}

	/// <summary>
	/// Shows or hides the invisible tower in gameplay terms. The fade itself happens in Update.
	/// </summary>
	void turnOnOfVisibility(bool isOn){
		// Non-invisible types never fill the renderer array, so show() does nothing for them.
		if(_myMeshRenderes == null){
			return;
		}
		_showInvisibleTower = isOn;
		this.visible = isOn;

		_myStatsControl.turnOnOffArmorSlider(isOn);

		// Rounds the position to a grid cell; for example, (3.6, 0, 7.2) becomes cell (4, 7).
		int x, z;
		Vector3 pos = transform.position;
		x = Mathf.RoundToInt(pos.x);
		z = Mathf.RoundToInt(transform.position.z);
		// Expects a child named mesh with a BoxCollider.
		transform.Find("mesh").GetComponent<BoxCollider>().enabled = isOn;

		if(!isOn){

			// While hidden, the tower is removed from the grid and from ALL_DEFENSES, so the power
			// building scans no longer see it.
			GridControl.instance.unregisterMeFromGrid(myObjectID.myID, x, z, _myStatsControl);
			ObjectCreationManager.ALL_DEFENSES.Remove(myObjectID.myBattleObject);
		}else{
			GridControl.instance.registerMeOnGrid(myObjectID.myID, this.gameObject, x, z, false, _myStatsControl);
			ObjectCreationManager.ALL_DEFENSES.Add(myObjectID.myBattleObject);

			// On reveal, every power building is forced to rescan at once so it can connect to the
			// tower without waiting for its timer.
			foreach (BattleObject battleObject in ObjectCreationManager.ALL_DEFENSES) {
				if(battleObject != null && battleObject.obj !=null){
					if(battleObject.objectId.myID == Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD ||
						battleObject.objectId.myID == Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE){
						battleObject.defenseBehaviour.updatePowerBuildingAI(true);
					}
				}
			}// End of foreach
		}
	}

	void Update(){
		// The timer is never clamped and can go negative; every gate only tests whether it is
		// above zero.
		_countTimeToUpdate -= Time.deltaTime;

		if(myObjectID.myID == Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER || myObjectID.myID == Defenses.IDS_ALL_DEFENSES_INVISIBLE_TOWER_UPGRADE){
			if(_showInvisibleTower){
				// Showing lowers _Cutoff toward 0 and hiding raises it toward 1, at 0.5 per second
				// in both cases.
				_visibilityFactor -=Time.deltaTime * 0.5f;

				if(_visibilityFactor <= 0.0f){
					_visibilityFactor = 0.0f;
				}

				foreach (var item in _myMaterials) {
					item.SetFloat("_Cutoff", _visibilityFactor);
				}
			}else{
				_visibilityFactor +=Time.deltaTime * 0.5f;

				if(_visibilityFactor >= 1.0f){
					_visibilityFactor = 1.0f;
				}

				foreach (var item in _myMaterials) {
					item.SetFloat("_Cutoff", _visibilityFactor);
				}
			}
		}

		// The laser and power building logic below runs from here only in the defense editor;
		// otherwise it runs through UpdateAIAndTestToQuitUpdate.
		if(!GridControl.instance.isDefenseEditor){
			return;
		}

		switch(myObjectID.myID){
		case Defenses.IDS_ALL_DEFENSES_LASER:
		{
			updateLaserWallAI();
		}
		break;

		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
		{
			updatePowerBuildingAI();
		}
		break;
		}
	}

	/// <summary>
	/// Uses the same taunt-first, else-nearest selection as tesla, then fires through attackRange.
	/// </summary>
	void updateCannonAI(){

		// First check if I can shoot now
		if(!_myBattleComponent.canShootNow()){
			return;
		}

		float nearDistance = 777;
		GameObject alvo = null;
		for(int i = 0, n = ObjectCreationManager.ALL_TITANS_ON_GRID.Count; i < n; i++) {
			BattleObject titan = ObjectCreationManager.ALL_TITANS_ON_GRID[i];
			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(battle.tauntTitanSkill != null && distance <= battle.tauntTitanSkill.range &&
					distance <= _myBattleComponent.getCurrentEnergyRange() &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					alvo = titan.obj;
					break;
				}
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && distance < nearDistance &&
					!Tools.FindIfObstaclesBeetweenObjects(this.transform.position, titan.transform.position, 0.2f)
					&& !battle.invisible){
					nearDistance = distance;
					alvo = titan.obj;
				}
			}
		}

		if(alvo != null){
			_myBattleComponent.attackRange(alvo.transform);

			if(activateLights == null) {
				findActiveLights();
			}

			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}

			activateLights.SetActive(true);
		}else{
			if(activateLights == null) {
				findActiveLights();
			}

			activateLights.SetActive(false);
		}
	}

	/// <summary>
	/// Missile targeting has no obstacle check. The count of visible titans in range sets how many
	/// projectiles are fired.
	/// </summary>
	void updateMissleAI(){
		// First check if I can shoot now
		if(!_myBattleComponent.canShootNow()){
			return;
		}

		// Here we should add the quantity of missiles based on upgrade state
		var alvosTransform = new List<Transform>();

		GameObject alvo = null;

		// First check all targets on my attack range
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {
			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && !battle.invisible){
					alvosTransform.Add(titan.transform);
				}
			}
		}// End of foreach

		// And then get any titan near me
		foreach (BattleObject titan in ObjectCreationManager.ALL_TITANS_ON_GRID) {

			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(battle.tauntTitanSkill != null && distance <= battle.tauntTitanSkill.range && !battle.invisible
					&& distance <= _myBattleComponent.getCurrentEnergyRange()){
					alvo = titan.obj;
					break;
				}
			}
		}// End of foreach

		// A taunting titan takes every slot. For example, with three titans in range and one
		// taunting, the list holds three copies of the taunter.
		if(alvo != null){
			int count = alvosTransform.Count;
			alvosTransform = new List<Transform>();
			for(int i = 0; i < count; i++){
				alvosTransform.Add(alvo.transform);
			}

			if(activateLights == null) {
				findActiveLights();
			}

			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
			}

			activateLights.SetActive(true);
		}else{
			if(activateLights == null) {
				findActiveLights();
			}

			activateLights.SetActive(false);
		}

		// Called even when the list is empty.
		_myBattleComponent.attackParabolicProjectile(alvosTransform);
	}

	/// <summary>
	/// Uses the same taunt-first, else-nearest selection, but fires a parabolic projectile at a
	/// single target.
	/// </summary>
	void updateMortarAI(){
		// First check if I can shoot now
		if(!_myBattleComponent.canShootNow()){
			return;
		}

		_mortarTargets.Clear();

		float nearDistance = 777.0f;
		GameObject alvo = null;
		for(int i = 0, n = ObjectCreationManager.ALL_TITANS_ON_GRID.Count; i < n; i++) {
			BattleObject titan = ObjectCreationManager.ALL_TITANS_ON_GRID[i];
			if(titan != null && titan.obj !=null){
				float distance = Tools.GetTileBasedDistance(titan.transform.position, this.transform.position);
				BattleComponent battle = titan.battleComponent;
				if(battle.tauntTitanSkill != null && !battle.invisible && distance <= battle.tauntTitanSkill.range &&
					distance <= _myBattleComponent.getCurrentEnergyRange()){
					alvo = titan.obj;
					break;
				}
				if(distance <= _myBattleComponent.getCurrentEnergyRange() && distance < nearDistance && !battle.invisible){
					nearDistance = distance;
					alvo = titan.obj;
				}
			}
		}

		if(alvo != null){
			_mortarTargets.Add(alvo.transform);
			_myBattleComponent.attackParabolicProjectile(_mortarTargets);

			if(activateLights == null) {
				findActiveLights();
			}

			// The lights are toggled only when their state changes.
			if(!activateLights.activeSelf){
				SoundManager.instance.playSound(Sounds.SID_TURRET_ARMED);
				activateLights.SetActive(true);
			}
		}else {
			if(activateLights == null) {
				findActiveLights();
			}

			if(activateLights.activeSelf){
				activateLights.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Tears the defense down and blocks relinking for delay seconds. Stopping the old coroutine
	/// first restarts the block: a 3 s call at t=0 and another at t=2 keep the wall blocked until
	/// t=5.
	/// </summary>
	public void disableLaserWallForSeconds(float delay){
		StopCoroutine ("wait");
		disableThisDefense();
		StartCoroutine ("wait", delay);
	}

	/// <summary>
	/// Started by name so that StopCoroutine("wait") above can find and stop it.
	/// </summary>
	IEnumerator wait(float delay){
		this.myObjectID.blocked = true;

		yield return new WaitForSeconds(delay);

		this.myObjectID.blocked = false;
	}

	/// <summary>
	/// Per-type teardown followed by lights off for every type; it returns early if Awake never
	/// ran.
	/// </summary>
	public void disableThisDefense(){

		if(this.myObjectID == null){
			return;
		}

		switch(myObjectID.myID){

		case Defenses.IDS_ALL_DEFENSES_LASER:
		{
			Destroy(_myLaserWallLine);
			Destroy(_myLaserWallLineCollider);
		}
		break;

		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_DAMAGE:
		case Defenses.IDS_ALL_DEFENSES_POWER_BUILDING_SHIELD:
		{
			if(_myDefensesAndLines != null){
				foreach (GameObject item in _myDefensesAndLines.Values) {
					if(item != null){
						item.SendMessage("disable");
						Destroy(item);
					}
				}
			}

			if(_PowerBuildingAudioObject != null)
				GameObject.Destroy(_PowerBuildingAudioObject);

			if(SoundManager.instance!=null){
				SoundManager.instance.playSound(Sounds.SID_GENERATOR_SHUTDOWN);
				SoundManager.instance.playSound(Sounds.SID_ENEMY_DESTROY);
			}

			// Resetting to null lets the next power building scan start fresh.
			_defensesInMyRange = null;
		}
		break;

		case Defenses.IDS_ALL_DEFENSES_TESLA_MAX:
		case Defenses.IDS_ALL_DEFENSES_TESLA_UPGRADE:
		case Defenses.IDS_ALL_DEFENSES_TESLA_CLASSIC:
		{
			GameObject.Destroy(_TeslaAudioObject);

			if(_myLine!=null){
				_myLine.SendMessage("disable");
			}
		}
		break;
		}// End of swith

		if(activateLights == null) {
			findActiveLights();
		}

		if(activateLights != null) {
			activateLights.SetActive(false);
		}
	}

	public void OnDestroy(){
		// Runs the same teardown on destruction, then stops both looping sounds directly.
		disableThisDefense();

		GameObject.Destroy(_PowerBuildingAudioObject);
		GameObject.Destroy(_TeslaAudioObject);

		if(_mortarTargets != null){
			_mortarTargets.Clear();
		}
		_mortarTargets = null;

		if(transform != null){
			Tools.CheckAndRemoveThisPassThroughTile(transform.position);
		}
	}
}
