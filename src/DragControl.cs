/*
 * Lets the player move a grid object by touch, either placing it in an editor or sketching a
 * unit's route and attack during battle. Awake caches the parent's components, and Start decides
 * per object ID whether the collider is on and whether the path line and arrows exist. Outside
 * play mode, initDrag begins a drag, Update moves the parent to the touched tile each frame and
 * marks drops that are not allowed, and OnFinishDrag reverts or commits the move through
 * GridControl. In play mode, a tap arms a movement check, initDrag starts once the finger travels
 * far enough, and Update redraws the preview through createMoveLineToTile or notRegisterMeOnGrid
 * depending on whether registerMeOnGrid accepts the tile. The static fields TITAN_DRAGING,
 * DEFENSE_DRAGING_T and OMMIT_NEXT_TAP are shared by every instance and tie concurrent drags
 * together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DragControl : MonoBehaviour {
	/// <summary>
	/// Shared across instances: Update sets it when a play-mode drag passes the movement threshold,
	/// and it is cleared when the touch ends or CancelDragging runs.
	/// </summary>
	public static bool TITAN_DRAGING;
	/// <summary>
	/// When set, dragging moves the parent freely without grid registration or slot checks, and
	/// deleteMe removes it from customObstaclesObjects instead of the grid lists.
	/// </summary>
	public bool obstacle;
	/// <summary>
	/// In the defense editor, taps on such objects return early. While dragging, a failed grid
	/// registration does not cancel the drop, and the whole drag freezes while lockGroundSlots is
	/// on.
	/// </summary>
	public bool unwalkable;
	/// <summary>
	/// Slots keep their collider only outside play mode and the defense editor, and while dragged
	/// they are pinned to column x = 8 so only z follows the finger.
	/// </summary>
	public bool slot;
	public int myID;
	/// <summary>
	/// Transform of the instance currently dragging, set at the end of initDrag and cleared when
	/// any drag finishes. Update uses it to cancel the owning instance when a second finger lands.
	/// </summary>
	public static Transform DEFENSE_DRAGING_T;

	/// <summary>
	/// True from the end of initDrag until OnFinishDrag, CancelDragging or the play-mode touch end.
	/// OnMouseUp returns early while it is set.
	/// </summary>
	bool _dragging;
	/// <summary>
	/// World position snapshot taken in initDrag. OnFinishDrag restores x and z from it when the
	/// drop is reverted.
	/// </summary>
	Vector3 _initialPosition;
	/// <summary>
	/// Rounded tile at drag start. OnFinishDrag unregisters the object from here once registration
	/// at the new tile succeeds. deleteMe overwrites it with the current tile.
	/// </summary>
	int _initialX;
	int _initialZ;

	/// <summary>
	/// Created in Start only for object IDs 12, 11 and 5. The play-mode preview in Update runs only
	/// when it is non-null.
	/// </summary>
	LineRenderer _myLineInWorld;
	StatsControl _myStatsControl;
	BattleComponent _myBattleComponent;
	MoveAndSelectComponent _myMoveComponent;
	/// <summary>
	/// Plane prefab marking the target tile, created lazily off-grid at (-100, 0.01, -100) and then
	/// moved. It is destroyed whenever an arrow replaces it or clearDrag runs, and recreated on
	/// demand.
	/// </summary>
	GameObject _currentTileObject;

	/// <summary>
	/// For obstacles only: true snaps the dragged parent to the rounded tile, false follows the raw
	/// raycast hit point.
	/// </summary>
	public bool tilePerfect = true;

	GameObject _rootGameObject;
	/// <summary>
	/// Screen position of the touch that armed the titan drag check, used as the origin for the
	/// movement threshold in Update.
	/// </summary>
	Vector2 _initialTapPosition;
	/// <summary>
	/// Armed by initDragForTitans. Update turns it into a real drag once the single finger moves
	/// past the threshold, and any other touch count, or OnMouseUp, disarms it.
	/// </summary>
	bool _checkIfDraggingTitan;

	ObjectID _myObjectID;

	/// <summary>
	/// Last tile processed during a play-mode drag. The preview is rebuilt only when the tile
	/// changes. The {-1, -1} start value makes the first hit always count, and it is reset to that
	/// value when the touch ends.
	/// </summary>
	int[] _lastDragTile = new int[] { -1, -1 };

	DefensesBehaviour _myDefensesBehaviour;

	GameObject _myAttackArrow;
	GameObject _myMeleeArrow;

	/// <summary>
	/// Small markers spawned along the path from the farthest in-range tile onward. They are handed
	/// to TaskManager by addObjectsToTaskManager and destroyed by clearDrag.
	/// </summary>
	List<GameObject> dots = new List<GameObject>();
	/// <summary>
	/// Distance the straight preview line starts from the unit's centre. Its far end is pulled back
	/// from the target by radius / 1.6.
	/// </summary>
	float _radius = 1.24f;

	GameObject _dragArrows;

	/// <summary>
	/// Shared flag checked by both OnMouseDown and OnMouseUp. When it is set, each returns before
	/// starting or stopping any drag.
	/// </summary>
	public static bool OMMIT_NEXT_TAP;
	/// <summary>
	/// Per-renderer copies of the original materials, taken on the first call of
	/// setTheInvisibleShader and used to restore the look.
	/// </summary>
	ObmelorDictionary<MeshRenderer, Material[]> _myOldMaterials;

	/// <summary>
	/// The component lives on a child object, so every lookup goes through the parent; any of the
	/// cached components may be absent, and later code null-checks only some of them.
	/// </summary>
	void Awake() {
		_rootGameObject = transform.parent.gameObject;
		_myObjectID = _rootGameObject.GetComponent<ObjectID>();
		_myStatsControl = transform.parent.GetComponent<StatsControl>();
		_myBattleComponent = transform.parent.GetComponent<BattleComponent>();
		_myMoveComponent = transform.parent.GetComponent<MoveAndSelectComponent>();
		_myDefensesBehaviour = transform.parent.GetComponent<DefensesBehaviour>();
	}

	/// <summary>
	/// Runs after Awake, so _myObjectID is already cached. Obstacles keep whatever collider state
	/// the prefab has.
	/// </summary>
	void Start() {
		if (slot) {
			if (GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor) {
				this.GetComponent<Collider>().enabled = false;
			} else {
				this.GetComponent<Collider>().enabled = true;
			}
		} else if (!obstacle) {
			// IDs 12, 11 and 5 are the only ones that get the path line and both arrows. That is
			// why only they show a play-mode drag preview and why clearDrag null-checks these
			// references.
			switch (_myObjectID.myID) {
				case 12:
				case 11:
				case 5:
					GameObject lineRenderer = ObjectsInstantiator.LoadObject(EffectsManager.instance.lineForDragging,
					Vector3.zero, Quaternion.identity);
					_myLineInWorld = lineRenderer.GetComponent<LineRenderer>();

					_myAttackArrow = UIManager.instance.createArrow(UIManager.instance.attackArrow);
					_myMeleeArrow = UIManager.instance.createArrow(UIManager.instance.attackMeeleArrow);
					break;
				// ID 10 is tappable only outside play mode. ID 7 below is never tappable here, and
				// initDrag refuses it as well.
				case 10:
					if (GlobalVariables.IN_PLAY_MODE) {
						this.GetComponent<Collider>().enabled = false;
					} else {
						this.GetComponent<Collider>().enabled = true;
					}
					break;

				case 7:
					this.GetComponent<Collider>().enabled = false;
					break;

				default:
					this.GetComponent<Collider>().enabled = true;
					break;

			}
		}
	}

	/// <summary>
	/// On the first call, copies of every renderer's materials are stored, whatever isOn is, so the
	/// snapshot is always of the look before any swap. After that, true swaps every material slot
	/// to the editor invisibility material and false puts the stored copies back. Renderers whose
	/// first material uses the Unlit/Transparent shader are skipped in both passes.
	/// </summary>
	void setTheInvisibleShader(bool isOn) {
		if (_myOldMaterials == null) {
			MeshRenderer[] meshRenders = transform.parent.GetComponentsInChildren<MeshRenderer>();
			_myOldMaterials = new ObmelorDictionary<MeshRenderer, Material[]>();
			foreach (MeshRenderer meshRender in meshRenders) {
				if (meshRender.material.shader.name == "Unlit/Transparent") {
					// Skip effects.
					continue;
				}
				// The copy array matches the renderer's slot count, so restoring keeps the same
				// number of submeshes. For example, a renderer with 3 materials gets 3 copies.
				_myOldMaterials.Add(meshRender, new Material[meshRender.materials.Length]);
				for (Int32 i = 0; i < meshRender.materials.Length; i++) {
					_myOldMaterials[meshRender][i] = new Material(meshRender.materials[i]);
				}
			}
		}

		if (isOn) {
			MeshRenderer[] meshRenders = transform.parent.GetComponentsInChildren<MeshRenderer>();
			foreach (MeshRenderer meshRender in meshRenders) {
				if (meshRender.material.shader.name == "Unlit/Transparent") {
					// Skip effects.
					continue;
				}
				// Renderer.materials returns a copy of the array, so a new array is filled and
				// assigned back in one step; writing into the getter's result would not change the
				// renderer.
				Material[] newMaterials = new Material[meshRender.materials.Length];
				for (Int32 i = 0; i < meshRender.materials.Length; i++) {
					newMaterials[i] = EffectsManager.instance.invisibilityMaterialDefenseEditor;
				}
				meshRender.materials = newMaterials;
			}
		} else {
			// Destroyed renderers compare equal to null in Unity, so they are skipped instead of
			// being assigned to.
			foreach (KeyValuePair<MeshRenderer, Material[]> item in _myOldMaterials) {
				if (item.Key != null) {
					item.Key.materials = item.Value;
				}
			}
		}

	}

	/// <summary>
	/// Draws a short red straight line toward the tile, hides both arrows, shows a red tile marker
	/// and drops any energy range plane. Worked example with _radius 1.24, unit at (0, 0) and tile
	/// (3, 4): the direction is (0.6, 0.8) and the offset (0.744, 0.992), so the line runs from
	/// (0.744, 0, 0.992) to (2.535, 0, 3.38). If the tile is the unit's own position, Normalize
	/// yields a zero vector and both ends sit on the unit and the tile.
	/// </summary>
	void noPathButSuccessOnRegisterMeOnGrid(int x, int z) {
		float x2 = x - transform.parent.position.x;
		float z2 = z - transform.parent.position.z;
		Vector2 normalized = new Vector2(x2, z2);
		normalized.Normalize();
		x2 = normalized.x * _radius;
		z2 = normalized.y * _radius;
		_myLineInWorld.SetVertexCount(2);
		_myLineInWorld.SetPosition(0, new Vector3(transform.parent.position.x + x2, 0, transform.parent.position.z + z2));
		_myLineInWorld.SetPosition(1, new Vector3(x - x2 / 1.6f, 0, z - z2 / 1.6f));

		_myMeleeArrow.SetActive(false);
		_myAttackArrow.SetActive(false);
		_myLineInWorld.enabled = true; _myLineInWorld.material.color = Color.red;

		if (_currentTileObject == null) {
			_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
			new Vector3(-100, 0.01f, -100), UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
			_currentTileObject.name = "__tileForDragging";
		}
		_currentTileObject.transform.position = new Vector3(x, 0.01f, z);
		_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
		// A two-element lastTargetForEnergyRangePlane means a range plane is showing. The shared
		// static MY_RANGE_PLANE and the attack arrows are removed and the record cleared. The same
		// block recurs wherever a new preview replaces the range view.
		if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
			GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
			UIManager.instance.ClearAttackArrows();
			_myBattleComponent.lastTargetForEnergyRangePlane = null;
		}
	}

	/// <summary>
	/// Preview used when registerMeOnGrid rejects the tile, typically because something occupies
	/// it. An A* search from the unit's rounded tile and Tools.FindLastTileInPath decide whether
	/// the target can be reached. For one set of 20 target IDs the unit then either walks up for
	/// melee or previews a ranged attack. Any other occupant gets the red straight line. The result
	/// is the melee stand tile, and it is non-null only in the melee branch; Update ignores it,
	/// while attackMeleeSelected and createAttackInTile walk to it.
	/// </summary>
	int[] notRegisterMeOnGrid(int x, int z, bool forceAttackRange = false) {
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);

		// The returned path can end in null entries. Every loop below stops at the first null
		// rather than trusting path.Length.
		int[][] path = AStar.search(new int[] { myX, myZ }, new int[] { x, z }, true, _myObjectID.myID, _rootGameObject);
		int[] lastTile = Tools.FindLastTileInPath(path, Tools.IsTheIdDefenseBig(GridControl.instance.gridIDs[0, x, z]));
		if (lastTile != null) {
			// si no se puede llegar el target se puede atacar de melee solo si no fue explicitamente requerido el range (ej: tocando el icono del target)
			if (GridControl.instance.gridGameObjects[0, x, z] != null) {
				// These 20 IDs are exactly the same set checked in the unreachable branch further
				// down. Changing one list without the other makes the two branches disagree.
				switch (GridControl.instance.gridIDs[0, x, z]) {
					case 1:
					case 11:
					case 9:
					case 8:
					case 3:
					case 13:
					case 17:
					case 15:
					case 22:
					case 7:
					case 2:
					case 19:
					case 18:
					case 20:
					case 14:
					case 4:
					case 5:
					case 12:
					case 21:
					case 23:
						// aqui quiere decir que el primero objetivo con el que choca con el after a star es un defended asi que lo que sigue
						// es que si el objetivo es defensa y el atacante tiene melee entonces va a atacarlo con meele a el o la unidad defensora mas cercana
						// con el DPS mas alto
						if (!forceAttackRange && _myStatsControl.explosionDPS > 0) {
							GameObject.Destroy(_currentTileObject);
							_myMeleeArrow.SetActive(true);
							// The melee arrow points from the reachable end tile to the target
							// tile, and the same object becomes the battle component's primary
							// melee target.
							_myMeleeArrow.GetComponent<UIAttackMeeleArrowControl>().setTheArrowToTheClossestDefenseWithHeighestDPS(lastTile, new int[] { x, z });
							UIManager.instance.PutAttackMeeleArrowForTheObject(lastTile[0], lastTile[1], _myMeleeArrow);
							_myBattleComponent.primeryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0, x, z];
							_myBattleComponent.forceRangeAttack = false;

							if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
								GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
								UIManager.instance.ClearAttackArrows();
								_myBattleComponent.lastTargetForEnergyRangePlane = null;
							}

							_myLineInWorld.enabled = true;
							// actualizar linea en el mundo desde el comienzo
							List<Vector3> pathVectors = new List<Vector3>();
							for (int i = 0; i < path.Length; i++) {
								if (path[i] == null) {
									break;
								}
								pathVectors.Add(new Vector3(path[i][0], 0, path[i][1]));
							}
							_myLineInWorld.SetVertexCount(pathVectors.Count);
							for (int i = 0; i < pathVectors.Count; i++) {
								_myLineInWorld.SetPosition(i, pathVectors[i]);
							}
							_myLineInWorld.material.color = Color.white;
							// The only non-null return of this method. The caller receives the
							// tile to walk to.
							return lastTile;
							// aqui se esta atacando de melee.
						} else {
							// lo voy a atacar de range, salvo tenga energia
							_myLineInWorld.enabled = true;
							int myStatsId = _myObjectID.myID;
							int[] col = { x, z };
							int col2 = Mathf.RoundToInt(myX);
							int col1 = Mathf.RoundToInt(myZ);
							int[] my = { col2, col1 };
							StatsControl statsController = _myStatsControl;
							int[] rangeTileIfTargetInRangeOrNull = null;
							// FindFarestTileInRangeInPath is consulted only for paths with at
							// least two steps. Otherwise there is no stand tile and the full path
							// is drawn.
							if (path != null && path.Length > 0 && path[1] != null) {
								// Inputs are the current energy range, the target's position,
								// whether obstacles block the shot (the negation of
								// canAttackThroughObstacles) and the attacker's transform and
								// stats.
								rangeTileIfTargetInRangeOrNull = Tools.FindFarestTileInRangeInPath(
								path,
								_myBattleComponent.getCurrentEnergyRange(),
								GridControl.instance.gridGameObjects[0, x, z].transform.position,
								!statsController.canAttackThroughObstacles,
								_rootGameObject.transform,
								myStatsId,
								statsController
							);
							}

							// The line is cut at the stand tile, and the dots mark the rest of the
							// path. Example: with a 6-step path and the stand tile at index 3, the
							// line gets 4 vertices (indices 0 to 3) and dots appear on steps 3, 4
							// and 5.
							if (rangeTileIfTargetInRangeOrNull != null) {
								List<Vector3> pathVectors = new List<Vector3>();
								int farestTileIndex = 0;
								for (int i = 0; i < path.Length; i++) {
									if (path[i] == null) {
										break;
									}
									pathVectors.Add(new Vector3(path[i][0], 0, path[i][1]));
									if (path[i][0] == rangeTileIfTargetInRangeOrNull[0] && path[i][1] == rangeTileIfTargetInRangeOrNull[1]) {
										farestTileIndex = i;
										break;
									}
								}
								_myLineInWorld.SetVertexCount(pathVectors.Count);
								for (int i = 0; i < pathVectors.Count; i++) {
									_myLineInWorld.SetPosition(i, pathVectors[i]);
								}
								_myLineInWorld.material.color = Color.white;

								_myMeleeArrow.SetActive(false);
								_myAttackArrow.SetActive(true);
								// The attack arrow targets the collider on the target's child
								// named mesh, so a target without that child would fail here.
								_myAttackArrow.GetComponent<UIAttackArrowControl>().target = GridControl.instance.gridGameObjects[0, x, z].transform.Find("mesh").GetComponent<Collider>();
								_myAttackArrow.GetComponent<UnityEngine.UI.Image>().color = Color.red;
								GameObject.Destroy(_currentTileObject);
								if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
									GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
									UIManager.instance.ClearAttackArrows();
									_myBattleComponent.lastTargetForEnergyRangePlane = null;
								}

								for (int i = farestTileIndex; i < path.Length; i++) {
									if (path[i] == null) {
										break;
									}
									GameObject gameObjectForPreview = ObjectsInstantiator.LoadObject(
									UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
									new Vector3(path[i][0], 0.01f, path[i][1]),
									UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation
								);
									// Dots are the tile prefab at 35% of its scale and are
									// collected so clearDrag and TaskManager can find them.
									gameObjectForPreview.transform.localScale *= 0.35f;
									gameObjectForPreview.name = "dota";
									dots.Add(gameObjectForPreview);
								}

							} else {
								// With no stand tile in range, the whole path is drawn and the
								// target tile is appended as one extra vertex, so the line visibly
								// ends on the target.
								List<Vector3> pathVectors = new List<Vector3>();
								for (int i = 0; i < path.Length; i++) {
									if (path[i] == null) {
										break;
									}
									pathVectors.Add(new Vector3(path[i][0], 0, path[i][1]));
								}
								// agregar el target de destino
								pathVectors.Add(new Vector3(x, 0, z));
								_myLineInWorld.SetVertexCount(pathVectors.Count);
								for (int i = 0; i < pathVectors.Count; i++) {
									_myLineInWorld.SetPosition(i, pathVectors[i]);
								}
								_myLineInWorld.material.color = Color.white;

								_myMeleeArrow.SetActive(false);
								_myAttackArrow.SetActive(true);
								_myAttackArrow.GetComponent<UIAttackArrowControl>().target = GridControl.instance.gridGameObjects[0, x, z].transform.Find("mesh").GetComponent<Collider>();
								_myAttackArrow.GetComponent<UnityEngine.UI.Image>().color = Color.red;
								GameObject.Destroy(_currentTileObject);
								if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
									GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
									UIManager.instance.ClearAttackArrows();
									_myBattleComponent.lastTargetForEnergyRangePlane = null;
								}
							}
						}
						break;
					default:
						// aqui se esta atacando de melle. salvo el target es un objetivo destruible, entonces
						// ahi si lo voy a atacar de range en vez de melee
						float x2 = x - transform.parent.position.x;
						float z2 = z - transform.parent.position.z;
						Vector2 normalize = new Vector2(x2, z2);
						normalize.Normalize();
						x2 = normalize.x * _radius;
						z2 = normalize.y * _radius;
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0, new Vector3(transform.parent.position.x + x2, 0, transform.parent.position.z + z2));
						_myLineInWorld.SetPosition(1, new Vector3(x - x2 / 1.6f, 0, z - z2 / 1.6f));

						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(false);
						_myLineInWorld.enabled = true; _myLineInWorld.material.color = Color.red;

						if (_currentTileObject == null) {
							_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
							new Vector3(-100, 0.01f, -100), UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
							_currentTileObject.name = "__tileForDragging";
						}
						_currentTileObject.transform.position = new Vector3(x, 0.01f, z);
						_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
						if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
							GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
							UIManager.instance.ClearAttackArrows();
							_myBattleComponent.lastTargetForEnergyRangePlane = null;
						}
						break;
				}
			}
		} else if (Tools.CheckIfTileInRange(x, z)) {
			// aqui no se puede llegar directo el target
			if (GridControl.instance.gridGameObjects[0, x, z] != null) {
				switch (GridControl.instance.gridIDs[0, x, z]) {
					case 1:
					case 17:
					case 11:
					case 9:
					case 8:
					case 3:
					case 13:
					case 15:
					case 22:
					case 7:
					case 2:
					case 19:
					case 18:
					case 20:
					case 14:
					case 4:
					case 5:
					case 12:
					case 21:
					case 23:
						// Only a unit with explosionDPS that already stands in melee range of the
						// target gets it as primary melee target; otherwise the battle component's
						// state is left as it was.
						if (_myStatsControl.explosionDPS > 0 && _myBattleComponent.checkIfTargetInMeleeRange(GridControl.instance.gridGameObjects[0, x, z].transform)) {
							_myBattleComponent.primeryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0, x, z];
							_myBattleComponent.forceRangeAttack = false;
						}

						// try to go to the enemy target
						float x2 = x - transform.parent.position.x;
						float z2 = z - transform.parent.position.z;
						Vector2 normalize = new Vector2(x2, z2);
						normalize.Normalize();
						x2 = normalize.x * _radius;
						z2 = normalize.y * _radius;
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0, new Vector3(transform.parent.position.x + x2, 0, transform.parent.position.z + z2));
						_myLineInWorld.SetPosition(1, new Vector3(x - x2 / 1.6f, 0, z - z2 / 1.6f));
						_myLineInWorld.enabled = true; _myLineInWorld.material.color = Color.red;
						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(true);
						_myAttackArrow.GetComponent<UIAttackArrowControl>().target = GridControl.instance.gridGameObjects[0, x, z].transform.Find("mesh").GetComponent<Collider>();
						_myAttackArrow.GetComponent<UnityEngine.UI.Image>().color = Color.red;
						GameObject.Destroy(_currentTileObject);
						if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
							GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
							UIManager.instance.ClearAttackArrows();
							_myBattleComponent.lastTargetForEnergyRangePlane = null;
						}
						break;
					default:
						// try to go to the enemy target
						float x3 = x - transform.parent.position.x;
						float z3 = z - transform.parent.position.z;
						Vector2 normalize2 = new Vector2(x3, z3);
						normalize2.Normalize();
						x3 = normalize2.x * _radius;
						z3 = normalize2.y * _radius;
						_myLineInWorld.SetVertexCount(2);
						_myLineInWorld.SetPosition(0, new Vector3(transform.parent.position.x + x3, 0, transform.parent.position.z + z3));
						_myLineInWorld.SetPosition(1, new Vector3(x - x3 / 1.6f, 0, z - z3 / 1.6f));

						_myMeleeArrow.SetActive(false);
						_myAttackArrow.SetActive(false);
						_myLineInWorld.enabled = true; _myLineInWorld.material.color = Color.red;

						if (_currentTileObject == null) {
							_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
							new Vector3(-100, 0.01f, -100), UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
							_currentTileObject.name = "__tileForDragging";
						}
						_currentTileObject.transform.position = new Vector3(x, 0.01f, z);
						_currentTileObject.GetComponent<Renderer>().material.color = Color.red;
						break;
				}
			}
		}
		// Null tells callers there is no melee stand tile, so no movement is started.
		return null;

	}

	/// <summary>
	/// Clears the shared and local flags first, then lets OnFinishDrag put the object back and undo
	/// its grid and editor bookkeeping.
	/// </summary>
	public void CancelDragging() {
		TITAN_DRAGING = _dragging = false;
		DEFENSE_DRAGING_T = null;
		OnFinishDrag(returnToInitalPosition: true);
	}

	void Update() {
		// A second finger in the defense editor aborts the drag. If another instance owns
		// DEFENSE_DRAGING_T, that one is cancelled and this one finishes with a revert as well.
		if (_dragging && GridControl.instance.isDefenseEditor && Input.touchCount > 1) {
			if (DEFENSE_DRAGING_T == transform) {
				CancelDragging();
			} else {
				DEFENSE_DRAGING_T.GetComponent<DragControl>().CancelDragging();
				OnFinishDrag(true);
			}
			return;
		}
		if (GlobalVariables.IN_PLAY_MODE) {
			// The finger must travel more than 5% of the screen width before a drag starts. For
			// example, on a 1080-pixel-wide screen that is 54 pixels. Lifting or adding fingers
			// disarms the check.
			if (_checkIfDraggingTitan) {
				if (Input.touchCount == 1) {
					float distanceFromInitalTouch = Vector2.Distance(_initialTapPosition, Input.GetTouch(0).position) / Screen.width;
					if (distanceFromInitalTouch > 0.05f) {
						_checkIfDraggingTitan = false;
						TITAN_DRAGING = true;
						// Started with ommitDelay = true, so the drag begins immediately. Because
						// it is started from an IEnumerator rather than by name,
						// StopCoroutine("initDrag") does not stop it.
						StartCoroutine(initDrag(true));
					}
				} else {
					_checkIfDraggingTitan = false;
				}
			}
			if (_dragging) {
				if (_myLineInWorld != null) {
					Ray vRay = CameraManager.Instance.sceneCamera.ScreenPointToRay((Vector3)Input.GetTouch(0).position);
					// Every hit within 100 units is examined, and only colliders on layer 9 feed
					// the preview.
					RaycastHit[] hitList = Physics.RaycastAll(vRay, 100);
					SkillsManager.instance.clearAllSkillsInits(false);

					foreach (RaycastHit hit in hitList) {
						if (hit.collider.gameObject.layer == 9) {
							int x = Mathf.RoundToInt(hit.point.x);
							int z = Mathf.RoundToInt(hit.point.z);
							// The rounded column is shifted down by one before use, while z stays
							// rounded. For example, a hit at (4.6, 2.3) becomes tile (4, 2).
							x = x - 1;

							// Rebuilding only on a new tile keeps the A* search from running every
							// frame while the finger rests. The same registerMeOnGrid check with
							// true decides between the move line and the occupied-tile preview.
							if (_lastDragTile[0] != x || _lastDragTile[1] != z) {

								_lastDragTile[0] = x;
								_lastDragTile[1] = z;
								if (GridControl.instance.registerMeOnGrid(_myObjectID.myID, _rootGameObject, x, z, true, _myStatsControl)) {
									createMoveLineToTile(x, z);
								} else {
									notRegisterMeOnGrid(x, z);
								}

							}
						}
					}

					// On release, the markers are handed to TaskManager before clearDrag runs,
					// because addObjectsToTaskManager reads the current line, arrow, tile marker
					// and dots that clearDrag then hides and destroys.
					if (Input.touchCount == 1) {
						Touch tap = Input.GetTouch(0);
						if (tap.phase == TouchPhase.Ended) {
							if (GlobalVariables.PAUSE && GlobalVariables.CURRENT_BATTLE_MODE == 2) {
								addObjectsToTaskManager();
							}
							if (GlobalVariables.CURRENT_BATTLE_MODE == 3) {

								UIBattlePauseButtonControl.instance.startStopPause(false);
							}
							// Resetting the last tile means the next drag rebuilds its preview on
							// the first hit.
							_lastDragTile = new int[] { -1, -1 };
							TITAN_DRAGING = _dragging = false;
							DEFENSE_DRAGING_T = null;
							_checkIfDraggingTitan = false;
							MoveTargetControl.instance.moveAfterDragging = true;
							clearDrag();
						}
					}
				}
			}
		} else {
			// The editor drag moves the real object every frame. The outcome of the last processed
			// hit decides whether the drop is cancelled on release.
			if (_dragging) {
				// ommit grounds?
				if (unwalkable && UIAndCreationControl.instance.lockGroundSlots) {
					return;
				}

				bool cancelDrop = false;
				Ray vRay = CameraManager.Instance.sceneCamera.ScreenPointToRay((Vector3)Input.GetTouch(0).position);
				RaycastHit[] hitList = Physics.RaycastAll(vRay, 100);
				// A parent with a SlotControl re-registers its blocking tiles every frame of the
				// drag, unless ground slots are locked.
				SlotControl slotController = transform.parent.GetComponent<SlotControl>();
				if (slotController != null) {
					// ommit grounds?
					if (UIAndCreationControl.instance.lockGroundSlots) {
						return;
					}
					slotController.unregisterAllUnwakalblesBeneathAndRegisterOnBordersNewUnwakabless();
					slotController.registerSlot();
				}

				foreach (RaycastHit hit in hitList) {
					if (hit.collider.gameObject.layer == 9) {
						int x = Mathf.RoundToInt(hit.point.x);
						int z = Mathf.RoundToInt(hit.point.z);

						if (slot) {
							// Slots are pinned to column 8, so only z follows the finger.
							x = 8;
						}

						if (!obstacle) {
							StatsControl statsControl = _rootGameObject.GetComponent<StatsControl>();
							if (statsControl != null) {
								// ID 0 is lifted to y = 0.005; every other ID sits at y = 0.
								transform.parent.position = new Vector3(x, (_myObjectID.myID == 0 ? 0.005f : 0f), z);
							} else {
								transform.parent.position = new Vector3(x, (_myObjectID.myID == 0 ? 0.005f : 0f), z);
							}
							// The drop is allowed when the grid accepts the tile or the object is
							// unwalkable. In the defense editor it must also pass a manager's
							// CheckIfCanPlaceDefenseOnThisSlot for row z, and IDs 5, 11 and 12 are
							// exempt from that check. A refused drop shows the invisibility
							// material as feedback.
							if (GridControl.instance.registerMeOnGrid(_myObjectID.myID, _rootGameObject, x, z, true, statsControl) || unwalkable) {
								if (GridControl.instance.isDefenseEditor) {
									if (DefenseEditorManager.instance != null && DefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(z, _myObjectID.defenseName)) {
										// puede ponerlo donde esta dragging
										setTheInvisibleShader(false);
									} else if (AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(z, _myObjectID.defenseName)) {
										// puede ponerlo donde esta dragging
										setTheInvisibleShader(false);
									} else if (_myObjectID.myID != 5 && _myObjectID.myID != 11 && _myObjectID.myID != 12) {
										cancelDrop = true;
										setTheInvisibleShader(true);
									} else {
										setTheInvisibleShader(false);
									}
								} else {
									setTheInvisibleShader(false);
								}
							} else {
								cancelDrop = true;
								setTheInvisibleShader(true);
							}
						} else {
							// para cambiar de pos el obstaculo
							if (tilePerfect) {
								// Obstacles skip grid registration entirely and only reposition.
								transform.parent.position = new Vector3(x, 0, z);
							} else {
								transform.parent.position = new Vector3(hit.point.x, 0, hit.point.z);
							}
						}
					}
				}
				if (Input.touchCount == 1) {
					Touch tap = Input.GetTouch(0);
					if (tap.phase == TouchPhase.Ended) {
						// cancelDrop comes from this frame's hits, so the release tile's result
						// decides between reverting and committing.
						OnFinishDrag(cancelDrop);
					}
				}
			}
		}
	}

	/// <summary>
	/// Settles a drag for non-obstacles: either restores the start position, or keeps the new one,
	/// and in both cases re-registers on the grid. In the defense editor a drop is reverted unless
	/// the slot check passes for row z or the ID is 5, 11 or 12.
	/// </summary>
	void OnFinishDrag(bool returnToInitalPosition) {
		if (!obstacle) {
			int x = Mathf.RoundToInt(_rootGameObject.transform.position.x);
			int z = Mathf.RoundToInt(_rootGameObject.transform.position.z);

			bool ignoreIfCanPlaceOnThisIndex = GridControl.instance.isDefenseEditor && (
			(DefenseEditorManager.instance != null && DefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(z, _myObjectID.defenseName))
			||
			(AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.CheckIfCanPlaceDefenseOnThisSlot(z, _myObjectID.defenseName))
			);
			if (!ignoreIfCanPlaceOnThisIndex) {
				ignoreIfCanPlaceOnThisIndex = _myObjectID.myID == 5 || _myObjectID.myID == 11 || _myObjectID.myID == 12;
			}

			// A forced revert, or an editor drop that fails the slot check, restores the start x
			// and z. Re-reading x and z afterwards makes the registration below target the start
			// tile.
			if (returnToInitalPosition || (GridControl.instance.isDefenseEditor && !ignoreIfCanPlaceOnThisIndex)) {
				transform.parent.position = new Vector3(_initialPosition.x, (_myObjectID.myID == 0 ? 0.005f : 0f), _initialPosition.z);
				z = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				x = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				// si no es un titan, disminuir lo de heroDefensePlacedList
				if (_myObjectID.titanClass != null) {

				} else {
					if (GridControl.instance.isDefenseEditor) {
						// Non-titans undo the AddDefense and UpdateSlots(z, 1) that initDrag made.
						// Here z is the restored start row, so the pair balances.
						DefensesBottomPanel.instance.RemoveDefense(_myObjectID.defenseName);
						if (DefenseEditorManager.instance != null) {
							DefenseEditorManager.instance.UpdateSlots(z, -1);
						} else if (AllianceDefenseEditorManager.instance != null) {
							AllianceDefenseEditorManager.instance.UpdateSlots(z, -1);
						}
					}
				}
				setTheInvisibleShader(false);
			} else {

				if (GridControl.instance.isDefenseEditor) {
					if (ignoreIfCanPlaceOnThisIndex) {
						// On an accepted editor drop, z is read from the new position, so the
						// decrement applies to the row the defense landed on.
						z = Mathf.RoundToInt(transform.parent.position.z);

						// si no es un titan, disminuir lo de heroDefensePlacedList
						if (_myObjectID.titanClass != null) {

						} else {
							DefensesBottomPanel.instance.RemoveDefense(_myObjectID.defenseName);
							if (DefenseEditorManager.instance != null) {
								DefenseEditorManager.instance.UpdateSlots(z, -1);
							} else if (AllianceDefenseEditorManager.instance != null) {
								AllianceDefenseEditorManager.instance.UpdateSlots(z, -1);
							}
						}
						setTheInvisibleShader(false);
					}

				}
			}
			// esto puesto para defenses editors alliance q siempre estan registrando los cambios
			// tiene q estar aqui.
			// registrar zone
			if (GridControl.instance.registerMeOnGrid(_myObjectID.myID, _rootGameObject, x, z, true, _myStatsControl)) {
				GridControl.instance.unregisterMeFromGrid(_myObjectID.myID, _initialX, _initialZ, _myStatsControl);
				GridControl.instance.registerMeOnGrid(_myObjectID.myID, _rootGameObject, x, z, false, _myStatsControl);
			}
		}
		// Raised for every finished drag, obstacles included.
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
		_dragging = false;
		DEFENSE_DRAGING_T = null;
	}

	/// <summary>
	/// Hands the current preview to TaskManager under a key made of the unit's rounded tile. For
	/// example, a unit at (4.4, 7.6) uses key "4_8".
	/// </summary>
	void addObjectsToTaskManager() {

		// The line is chosen by its GameObject's activeSelf, not the renderer's enabled flag.
		GameObject lineGO = _myLineInWorld.gameObject.activeSelf ? _myLineInWorld.gameObject : null;
		// Only one marker is passed, in priority order: the melee arrow if active, otherwise the
		// attack arrow if active, otherwise the tile plane, otherwise null.
		GameObject tile = _myMeleeArrow.activeSelf ? _myMeleeArrow : (_myAttackArrow.activeSelf ? _myAttackArrow : (_currentTileObject != null ? _currentTileObject : null));
		GameObject energyRange = BattleComponent.MY_RANGE_PLANE;
		GameObject targetIcon = UIManager.instance.GetCurrentTargetIcon();
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);

		TaskManager.instance.addTheTitanMarker($"{myX}_{myZ}", lineGO, tile, energyRange, targetIcon, dots);
	}

	/// <summary>
	/// Callback for the attack-type popup. Forcing range sets forceRangeAttack and makes
	/// notRegisterMeOnGrid skip its melee branch. In battle modes 4 and 5 the preview is handed to
	/// TaskManager and cleared at once, and the stored marker for the current tile is removed 0.3 s
	/// later.
	/// </summary>
	public void attackRangeSelected(int x, int z) {
		_myBattleComponent.forceRangeAttack = true;
		notRegisterMeOnGrid(x, z, true);
		if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
			addObjectsToTaskManager();
			clearDrag();
		}
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		StartCoroutine(cleanDragsAfterSomeTime($"{myX}_{myZ}"));

	}

	/// <summary>
	/// Callback for the attack-type popup. When notRegisterMeOnGrid returns no stand tile, the
	/// preview is cleared and nothing else happens. Otherwise the unit walks to the returned tile
	/// and the tapped tile's object becomes its primary melee target.
	/// </summary>
	public void attackMeleeSelected(int x, int z) {
		_myBattleComponent.forceRangeAttack = false;
		int[] targetMeleeTile = notRegisterMeOnGrid(x, z);
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if (targetMeleeTile == null) {
			clearDrag();
			return;
		}
		if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
			addObjectsToTaskManager();
			clearDrag();
		}
		if (targetMeleeTile != null) {
			_myMoveComponent.moveToPosition(targetMeleeTile[0], targetMeleeTile[1]);
		}

		_myBattleComponent.primeryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0, x, z];
		StartCoroutine(cleanDragsAfterSomeTime($"{myX}_{myZ}"));

	}

	/// <summary>
	/// Chooses the attack flow from the unit's stats. With both explosionDPS and energyDPS above
	/// zero, the choice popup opens. With only explosionDPS, the unit walks to the melee stand
	/// tile. With only energyDPS, a forced-range preview is shown and false returned. With neither,
	/// false is returned. For example, explosionDPS 10 and energyDPS 0 takes the melee path and
	/// returns true.
	/// </summary>
	public bool createAttackInTile(int x, int z, Transform target) {



		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);

		if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
			// In battle modes 4 and 5, an older stored marker for this unit's tile is removed
			// before a new one can be added.
			TaskManager.instance.cleanPreviousMarkersIfExists($"{myX}_{myZ}");
		} // fin

		// The target must carry a StatsControl whose battle component has an ObjectID; targets
		// with ID 7 and currentImmunity are refused.
		StatsControl ts = target.GetComponent<StatsControl>();
		// omitir targets inmunes de id 7
		if (ts.currentImmunity && ts.myBattleComponent._myObjectID.myID == 7) {
			return false;
		}

		if (_myStatsControl.explosionDPS > 0 && _myStatsControl.energyDPS > 0) {
			// If the popup is already open, true is returned without retargeting it.
			if (UIManager.instance.chooseAttackType.activeSelf) {
				return true;
			}
			UIManager.instance.chooseAttackType.SetActive(true);
			UIManager.instance.chooseAttackType.transform.SetAsLastSibling();
			UIChooseAttackTypeControl.instance.ommitNextClick = true;
			// Any running tween is stopped and the popup grows from zero scale over 0.5 s. With
			// ignoretimescale it still animates when Time.timeScale is zero.
			iTween.Stop(UIManager.instance.chooseAttackType);
			UIManager.instance.chooseAttackType.transform.localScale = Vector3.zero;
			iTween.ScaleTo(UIManager.instance.chooseAttackType, iTween.Hash(
			"scale", Vector3.one,
			"time", 0.5f,
			"easetype", iTween.EaseType.easeOutElastic,
			"ignoretimescale", true
		));
			UIChooseAttackTypeControl.instance.target = target;
			UIChooseAttackTypeControl.instance.targetX = x;
			UIChooseAttackTypeControl.instance.targetZ = z;
			// The popup keeps delegates to this instance, so the DragControl that opened it last
			// receives the player's choice.
			UIChooseAttackTypeControl.instance.rangeAttackSlecetdCallback = attackRangeSelected;
			UIChooseAttackTypeControl.instance.meleeAttackSlecetdCallback = attackMeleeSelected;
			UIChooseAttackTypeControl.instance.updatePosition();
			return true;

		} else if (_myStatsControl.explosionDPS > 0 && _myStatsControl.energyDPS <= 0) {
			// si es melee solo, nomas caminar
			int[] targetMeleeTile = notRegisterMeOnGrid(x, z);
			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				addObjectsToTaskManager();
				clearDrag();
			}
			if (targetMeleeTile != null) {
				_myMoveComponent.moveToPosition(targetMeleeTile[0], targetMeleeTile[1]);
			}
			// The target is assigned as primary melee target even when no stand tile was found and
			// the unit does not move.
			_myBattleComponent.primeryMeeleTransformIfInMeeleRange = target.gameObject;

			StartCoroutine(cleanDragsAfterSomeTime($"{myX}_{myZ}"));
			return true;
		} else if (_myStatsControl.explosionDPS <= 0 && _myStatsControl.energyDPS > 0) {
			// si es energy solo, escojer la mejor tile del energy range en el camino y girar hacia el target y atacar de ahi
			notRegisterMeOnGrid(x, z, true);
			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				addObjectsToTaskManager();
				clearDrag();
			}
			StartCoroutine(cleanDragsAfterSomeTime($"{myX}_{myZ}"));
			return false;
		}
		return false;

	}

	/// <summary>
	/// Preview used when registerMeOnGrid accepts the tile. A* runs with false, and the path counts
	/// only if its first step is the unit's own tile; otherwise the red straight line is drawn
	/// instead. With a valid path, the white line is drawn plus either a melee arrow toward the
	/// nearest highest-DPS defense or a white tile marker with an optional energy range plane. The
	/// path, possibly null, is returned, and marker cleanup for the current tile is always
	/// scheduled.
	/// </summary>
	public int[][] createMoveLineToTile(int x, int z) {
		int myX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int myZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);

		if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
			TaskManager.instance.cleanPreviousMarkersIfExists($"{myX}_{myZ}");
		}
		int[][] path = AStar.search(new int[] { myX, myZ }, new int[] { x, z }, false, _myObjectID.myID, _rootGameObject);

		// Checking path for null first keeps the path[0] index from running on a failed search.
		if (path != null && path[0][0] == myX && path[0][1] == myZ) {
			_myLineInWorld.material.color = Color.white;
			_myLineInWorld.enabled = true;
			// actualizar linea en el mundo desde el comienzo
			List<Vector3> pathVectors = new List<Vector3>();
			for (int i = 0; i < path.Length; i++) {
				if (path[i] == null) {
					break;
				}
				pathVectors.Add(new Vector3(path[i][0], 0, path[i][1]));
			}
			_myLineInWorld.SetVertexCount(pathVectors.Count);
			for (int i = 0; i < pathVectors.Count; i++) {
				_myLineInWorld.SetPosition(i, pathVectors[i]);
			}

			_myAttackArrow.SetActive(false);
			int[] clossestTileWithDefenseHeighestDPS = Tools.GetClossestTileWithDefenseWithHeighestDPS(new int[] { x, z });
			// A first element of -1 from GetClossestTileWithDefenseWithHeighestDPS means no such
			// tile exists. Then the white tile marker is shown even for units with explosionDPS.
			if (_myStatsControl.explosionDPS > 0 && clossestTileWithDefenseHeighestDPS[0] != -1) {
				GameObject.Destroy(_currentTileObject);
				_myMeleeArrow.SetActive(true);
				_myMeleeArrow.GetComponent<UIAttackMeeleArrowControl>().setTheArrowToTheClossestDefenseWithHeighestDPS(new int[] { x, z }, clossestTileWithDefenseHeighestDPS);
				UIManager.instance.PutAttackMeeleArrowForTheObject(x, z, _myMeleeArrow);
				_myBattleComponent.primeryMeeleTransformIfInMeeleRange = GridControl.instance.gridGameObjects[0, clossestTileWithDefenseHeighestDPS[0], clossestTileWithDefenseHeighestDPS[1]];
				// si se va a aztacar de melee a las puertas entonces es un meele doors attacked (les pega de range
				// mientras tanto)
				if (GridControl.instance.gridIDs[0, clossestTileWithDefenseHeighestDPS[0], clossestTileWithDefenseHeighestDPS[1]] == 7) {
					MoveTargetControl.instance.doorsAttacked = true;
				}

				if (_myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
					GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
					UIManager.instance.ClearAttackArrows();
					_myBattleComponent.lastTargetForEnergyRangePlane = null;
				}
			} else {
				_myMeleeArrow.SetActive(false);
				if (_currentTileObject == null) {
					_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
					new Vector3(-100, 0.01f, -100), UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
					_currentTileObject.name = "__tileForDragging";
				}
				_currentTileObject.GetComponent<Renderer>().material.color = Color.white;
				_currentTileObject.transform.position = new Vector3(x, 0.01f, z);
				// The comparison is against -1 only, so an energyDPS of 0 still shows the range
				// plane when a range side flag is set.
				if (_myStatsControl.energyDPS != -1) {
					if (_myBattleComponent.attackWithRightRange || _myBattleComponent.attackWithLeftRange) {
						_myBattleComponent.showEnergyRangePlaneWithAvailableTargtes(x, z);
					}
				}
			}

			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				addObjectsToTaskManager();
				clearDrag();
			}
		} else {

			noPathButSuccessOnRegisterMeOnGrid(x, z);
			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				addObjectsToTaskManager();
				clearDrag();
			}
		}
		StartCoroutine(cleanDragsAfterSomeTime($"{myX}_{myZ}"));
		return path;
	}

	/// <summary>
	/// The key is captured when the coroutine starts, so it cleans the tile the unit stood on then,
	/// even if the unit has moved. WaitForSeconds uses scaled time, so this does not finish while
	/// Time.timeScale is zero.
	/// </summary>
	IEnumerator cleanDragsAfterSomeTime(string id) {
		yield return new WaitForSeconds(0.3f);
		TaskManager.instance.cleanPreviousMarkersIfExists(id);
	}

	/// <summary>
	/// Each reference is null-checked, so it also works for instances that never created the line
	/// or arrows (every ID except 5, 11 and 12). Dots are destroyed only when a line exists, and
	/// the list is replaced rather than cleared.
	/// </summary>
	void clearDrag() {

		if (_myMeleeArrow != null) {
			_myMeleeArrow.SetActive(false);
		}
		if (_myAttackArrow != null) {
			_myAttackArrow.SetActive(false);
		}
		if (_myLineInWorld != null) {
			_myLineInWorld.enabled = false;
			foreach (GameObject go in dots) {
				GameObject.Destroy(go);
			}
			dots = new List<GameObject>();
		}
		GameObject.Destroy(_currentTileObject);
		if (_myBattleComponent != null && _myBattleComponent.lastTargetForEnergyRangePlane != null && _myBattleComponent.lastTargetForEnergyRangePlane.Length == 2) {
			GameObject.Destroy(BattleComponent.MY_RANGE_PLANE);
			UIManager.instance.ClearAttackArrows();
			_myBattleComponent.lastTargetForEnergyRangePlane = null;
		}
	}

	/// <summary>
	/// Starts a drag after optional guards and a short delay: multi-touch, ID 7, and play-mode
	/// battle modes 4 and 5 exit at once. Only after the delay does it record the start tile and
	/// position, register the object there, create the tile marker, set _dragging and finally
	/// DEFENSE_DRAGING_T. When it was started by name, a StopCoroutine("initDrag") during the 0.22
	/// s delay prevents the drag, so only a press that is held begins one.
	/// </summary>
	public IEnumerator initDrag(bool ommitDelay = false) {

		if (Input.touchCount > 1) {
			yield break;
		}
		// defenses obstacles no participate under this mode
		if (_myObjectID != null && _myObjectID.myID == 7) {
			yield break;
		}
		if (GlobalVariables.IN_PLAY_MODE) {
			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				yield break;
			}
		}
		if (!ommitDelay) {
			// time control sensitive
			if (GlobalVariables.PAUSE && GlobalVariables.CURRENT_BATTLE_MODE != 1) {
				yield return StartCoroutine(Tools.WaitForRealSeconds(0.22f));
			} else {
				yield return new WaitForSeconds(0.22f);
			}
		}

		int x = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		int z = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if (GlobalVariables.CURRENT_BATTLE_MODE == 2) {
			TaskManager.instance.cleanPreviousMarkersIfExists($"{x}_{z}");
		}

		if (GlobalVariables.IN_PLAY_MODE) {
			if (GlobalVariables.CURRENT_BATTLE_MODE == 3) {
				UIBattlePauseButtonControl.instance.startStopPause(true);
			}
		}

		if (GlobalVariables.IN_PLAY_MODE) {
			// DontRequireReceiver lets the message go out even when no component on the root
			// handles OnMouseUp.
			_rootGameObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
		}

		UIManager.instance.CheckForBubbleAndCleanUp();
		UIManager.instance.CheckForRepairTooltip();

		_initialX = Mathf.RoundToInt(_rootGameObject.transform.position.x);
		_initialZ = Mathf.RoundToInt(_rootGameObject.transform.position.z);
		if (!obstacle) {
			// The object is registered at its own start tile with false before dragging, so
			// OnFinishDrag's later unregister from _initialX/_initialZ matches this registration.
			GridControl.instance.registerMeOnGrid(_myObjectID.myID, _rootGameObject, _initialX, _initialZ, false, _rootGameObject.GetComponent<StatsControl>());
		}

		_initialPosition = _rootGameObject.transform.position;
		if (_currentTileObject == null) {
			_currentTileObject = ObjectsInstantiator.LoadObject(UIAndCreationControl.instance.tileDragAndDropPlanePrefab,
			new Vector3(-100, 0.01f, -100), UIAndCreationControl.instance.tileDragAndDropPlanePrefab.transform.rotation);
			_currentTileObject.name = "__tileForDragging";
			_currentTileObject.GetComponent<Renderer>().material.color = Color.white;
		}
		_dragging = true;
		// si esta en el defense editor y no es un titan, incrementar instances to create
		if (GridControl.instance.isDefenseEditor) {
			if (_myObjectID.titanClass != null) {

			} else {
				// gastar 1 del instance count, primero en nuestra lista local y luego simualr el click en el icono para q il actualice
				// este metodo se llama solo cuando el user hace click nuevo en una defesna para moverla, asi que no hay q chequear q sea new
				DefensesBottomPanel.instance.AddDefense(_myObjectID.defenseName);
				if (DefenseEditorManager.instance != null) {
					DefenseEditorManager.instance.UpdateSlots(z, 1);
				} else if (AllianceDefenseEditorManager.instance != null) {
					AllianceDefenseEditorManager.instance.UpdateSlots(z, 1);
				}
			}
		}

		DEFENSE_DRAGING_T = transform;
	}

	/// <summary>
	/// Reads touch 0, so it must be called while a touch is down. It only arms the movement check,
	/// and Update starts the real drag. Battle modes 4 and 5 in play mode never arm it.
	/// </summary>
	public void initDragForTitans() {
		if (GlobalVariables.IN_PLAY_MODE) {
			if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
				return;
			}
		}
		_initialTapPosition = Input.GetTouch(0).position;
		_checkIfDraggingTitan = true;
	}

	/// <summary>
	/// Uses the parent's current rounded tile, not the drag start. Non-obstacles are unregistered
	/// there and removed from ALL_OBJECTS_ON_GRID, obstacles are removed from
	/// customObstaclesObjects, and the root object is destroyed in both cases.
	/// </summary>
	public void deleteMe() {
		_initialX = Mathf.RoundToInt(transform.parent.position.x);
		_initialZ = Mathf.RoundToInt(transform.parent.position.z);
		if (!obstacle) {
			GridControl.instance.unregisterMeFromGrid(_myObjectID.myID, _initialX, _initialZ, _rootGameObject.GetComponent<StatsControl>());
			ObjectCreationManager.ALL_OBJECTS_ON_GRID.Remove(_rootGameObject);
			GameObject.Destroy(_rootGameObject);
		} else {
			ObjectCreationManager.instance.customObstaclesObjects.Remove(_rootGameObject);
			GameObject.Destroy(_rootGameObject);
		}
	}
	/// <summary>
	/// Press handler. A chain of early returns filters out multi-touch, tutorials, alliance editing
	/// without permission, unpaused tactical mode, open chat, a finished game, zooming and
	/// OMMIT_NEXT_TAP. In play mode it only arms the titan drag check or flags the grid tap, then
	/// returns. In the editors it shows range and drag arrows and starts initDrag by name so
	/// OnMouseUp can abort it.
	/// </summary>
	void OnMouseDown() {
		if (Input.touchCount >= 2) {
			return;
		}
		if (GridControl.instance == null) {
			return;
		}

		// context tutorial
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) {
			return;
		}
		// ommit alliance defense not in edtiinititio
		if (GridControl.instance.isDefenseEditor && GridControl.instance.isAllianceEditor && MegaManagerAllianceDefense.INITIAL_EDITING) {
			// ommit titans
			if (_myObjectID.titanClass != null) {
				if (!_myObjectID.isMine) {
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
			} else if (!GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank].defenses) {
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
		}

		if (Input.touchCount > 0) {
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			}
		}
		// ommit no  paused tatical edit
		if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan) {
			// pausar cuando fuera
			return;
		}
		// ommit when is chatting
		if (ChatManager.Instance.chatController.opened) {
			return;
		}
		//ommit after battle
		if (GlobalVariables.GAME_FINISHED) {
			return;
		}
		// precaucion
		if (CameraControl.ZOOMING) {
			return;
		}
		// for scroll
		if (OMMIT_NEXT_TAP) {
			return;
		}
		// aqui ommit move target
		// aqui ommit compustos
		if (GridControl.instance.isDefenseEditor) {
			if (unwalkable) {
				return;
			}
			// Starting to handle an existing defense cancels any defense deployment in progress
			// through the current icon.
			if (DefenseEditorManager.instance != null && DefenseEditorManager.instance.deployingDefense) {
				if (DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				}
			} else if (AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.deployingDefense) {
				if (DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				}
			}
		}

		// Reset on every press before OnMouseUp compares its magnitude against 22.
		CameraControl.DELTA_MOVE = 0;
		if (GlobalVariables.IN_PLAY_MODE) {
			// si esta muerto omitir
			if (_myStatsControl != null && _myStatsControl.isDead) {
				return;
			}
			// si esta desplegando omitir
			if (TitanSelectButtonsManager.instance.deployingTitan) {
				return;
			}

			// si se hizo un tap en un subject
			if (!slot && _myBattleComponent != null && _myBattleComponent.attacker) {
				// In battle modes 4 and 5, tapping an attacker only stops the camera drag and
				// flags the grid tap. Other modes arm the titan drag check instead.
				if (GlobalVariables.CURRENT_BATTLE_MODE == 4 || GlobalVariables.CURRENT_BATTLE_MODE == 5) {
					if (!GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
						CameraControl.DRAGGING = false;
						GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
					}
				} else {
					initDragForTitans();
				}
			}

			// si se hizo un tap en un objeto, marcar el ignore tap on grid, a no ser q sea un subject y el mover no este activo
			if (!obstacle && !slot && _myBattleComponent != null && _myBattleComponent.attacker && !GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
				CameraControl.DELTA_MOVE = 0;
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			}

			return;
		}

		// si el evolve defense popup is open entonces minimizarlo
		if (GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf) {
			// minimizar y mover
			return;
		}
		if (GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.defensesEvoPopup.gameObject.activeSelf) {
			// minimizar y mover
			return;
		}
		// si esta en el editor de defensas entonces no referesar el range ni el mov  muestra, basta
		// con excluir el object de el whole raycast result, siempre q se toque un defese en el
		// editor de defensas siempre vamos a ver su range
		if (GridControl.instance.isDefenseEditor) {
			// Normal defense editing always qualifies, while alliance editing qualifies only
			// during initial editing. The drag arrows are parented to this object so they move
			// with it.
			if (!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING) {
				CameraControl.instance.tapedOnDefense = true;
				// mostrar flechas solo si es de defense editor, mas adelante se mirara si son de defense editor normal u de alliance
				_dragArrows = ObjectsInstantiator.LoadObject(EffectsManager.instance.arrowsDefenseEditor,
				_rootGameObject.transform.position + Vector3.up * 0.01f, Quaternion.identity);
				_dragArrows.transform.parent = transform;
				_dragArrows.name = "dragArrows";
			}
		}
		_rootGameObject.SendMessage("OnMouseUpForDefenceObjects", SendMessageOptions.DontRequireReceiver);
		if (_myBattleComponent) {
			_myBattleComponent.showRange();
		}
		if (GridControl.instance.isDefenseEditor) {
			// ommit alliance defense not in edtiinititio
			if (!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING) {
				// Started by name, unlike the Update path, so the StopCoroutine("initDrag") calls
				// in OnMouseUp can abort it during its delay.
				StartCoroutine("initDrag", false);
			}
		}

		// Outside both the defense editor and play mode, every press starts a drag.
		if (!(GridControl.instance.isDefenseEditor) && !GlobalVariables.IN_PLAY_MODE) {
			StartCoroutine("initDrag", false);
		}
	}

	/// <summary>
	/// Release handler with the same early filters as OnMouseDown, except that unpaused tactical
	/// mode shows a floating message. In the editor it opens a repair tooltip or a delete bubble.
	/// Outside it, a tap may be redirected to another nearby object, used to show range and stats,
	/// or forwarded to MoveTargetControl as a tap on this object's tile. Several paths stop the
	/// pending initDrag so short taps never start a drag.
	/// </summary>
	void OnMouseUp() {

		if (Input.touchCount >= 2) {
			return;
		}
		if (GridControl.instance == null) {
			return;
		}

		// context tutorial
		if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT) {
			return;
		}
		// ommit alliance defense not in edtiinititio
		if (GridControl.instance.isDefenseEditor && GridControl.instance.isAllianceEditor && MegaManagerAllianceDefense.INITIAL_EDITING) {
			// ommit titans
			if (_myObjectID.titanClass != null) {
				if (!_myObjectID.isMine) {
					SoundManager.instance.PlayClick(ButtonClicks.ERROR);
					return;
				}
			} else if (!GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank].defenses) {
				SoundManager.instance.PlayClick(ButtonClicks.ERROR);
				return;
			}
		}

		if (Input.touchCount > 0) {
			if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId)) {
			}
		}
		// ommit no  paused tatical edit
		if (!GlobalVariables.PAUSE && MegaManagerBattle.instance != null && MegaManagerBattle.instance.tacticalMode && !IntroControl.instance.active && !TitanSelectButtonsManager.instance.deployingTitan) {
			// pausar cuando fuera
			UIManager.instance.CreateFloatingUIElementInMousePosition(UIManager.instance.invalidDestinationPrefab,
			"tid_enter_pause");
			return;
		}
		// ommit when is chatting
		if (ChatManager.Instance != null && ChatManager.Instance.chatController.opened) {
			return;
		}

		// aqui ommit move target
		// aqui ommit compustos
		if (GridControl.instance.isDefenseEditor) {
			if (unwalkable) {
				return;
			}
			if (DefenseEditorManager.instance != null && DefenseEditorManager.instance.deployingDefense) {
				if (DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				}
			} else if (AllianceDefenseEditorManager.instance != null && AllianceDefenseEditorManager.instance.deployingDefense) {
				if (DefenseIconControl.CURRENT_DEFENSE_ICON != null) {
					DefenseIconControl.CURRENT_DEFENSE_ICON.CancelAction();
				}
			}
		}

		// si esta en el defense quemanager el popup de evoluciobes abierto solo minimizarlo y mover
		if (GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf) {
			// minimizar y mover
			return;
		}
		// si estta en el defense manager y el evo popup estaba abierto solo minimizar 
		if (GridControl.instance.isDefenseEditor && DefenseEditorManager.instance != null && DefenseEditorManager.instance.defensesEvoPopup.gameObject.activeSelf) {
			// minimizar y mover
			return;
		}

		_checkIfDraggingTitan = false;
		if (GridControl.instance.isDefenseEditor) {
			// Damaged defenses in the alliance editor (current armor below armor) get a repair
			// tooltip instead of a delete bubble. ID 7 gets neither.
			if (GridControl.instance.isAllianceEditor && _myStatsControl.getCurrentArmor() < _myStatsControl.armor) {
				_myStatsControl.CreateReapirTooltip();
			} else if (_myObjectID.myID != 7) {
				if (!GridControl.instance.isAllianceEditor || MegaManagerAllianceDefense.INITIAL_EDITING) {
					UIManager.instance.CreateDeleteBubbleForThisDefense(_rootGameObject, _myObjectID.defenseName);
				}
			}
		}
		// fin
		CameraControl.instance.tapedOnDefense = false;
		// si ya el juego acabo omitir
		if (GlobalVariables.GAME_FINISHED) {
			return;
		}
		// si estoy ommit the nexttap, este es para scrolls y cosas asi
		if (OMMIT_NEXT_TAP) {
			return;
		}
		// A release that ends an active drag is handled by Update, so this handler stops here.
		if (_dragging) {
			return;
		}

		GameObject gameObject = null;

		if (Input.touchCount == 1) {
			// With a single touch, EventBattleManager picks the closest object at the touch
			// position, with this.gameObject passed along.
			gameObject = EventBattleManager.instance.getTheClossetsObjectInThisScreenPosition(Input.GetTouch(0).position, this.gameObject);
		}

		// When another object was found, the tap is sent to MoveTargetControl at that object's
		// rounded tile instead of being handled here.
		if (gameObject != null && gameObject != this.gameObject && !GridControl.instance.isDefenseEditor && !GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
			int z = Mathf.RoundToInt(gameObject.transform.position.z);
			MoveTargetControl.instance.updateTap(Mathf.RoundToInt(gameObject.transform.position.x), z);
			return;
		}
		if (CameraControl.ZOOMING) {
			return;
		}
		if (CameraControl.DRAGGING) {
			// Small camera moves count as a tap. For example, a DELTA_MOVE of -15 (magnitude 15 ≤
			// 22) shows range and stats, while 30 stops the pending drag and returns.
			if (Mathf.Abs(CameraControl.DELTA_MOVE) <= 22) {
				// mostrar
				if (_myBattleComponent != null && !GridControl.instance.isDefenseEditor && !TitanSelectButtonsManager.instance.firstTitanDeployed) {
					// Only before the first titan is deployed: defender titans show range and
					// titan stats, and non-attackers show range and defense stats.
					if (_myObjectID.titanClass != null && _myObjectID.titanClass.defender) {
						_myBattleComponent.showRange();
						_myStatsControl.ShowTitanStats();
					} else if (!_myBattleComponent.attacker) {
						_myBattleComponent.showRange();
						_myStatsControl.showDefenseStats();
					}
				}
			} else {
				// basta, ocultar y esperar el tercer toque
				StopCoroutine("initDrag");
				return;
			}
		}
		// ommit after deploying to pause work only in subjects
		if (GlobalVariables.IN_PLAY_MODE) {
			// si esta muerto omitir
			if (_myStatsControl != null && _myStatsControl.isDead) {
				return;
			}
			// si esta desplegando omitir
			if (TitanSelectButtonsManager.instance.deployingTitan) {
				return;
			}

			// In play mode, a release always stops any name-started initDrag.
			StopCoroutine("initDrag");

			// esto es para que, cuando el ultimo hit de las recyclables sea una tile, no se mueva,
			// o cuando sea la unica tile (clocked move)
			if (_myObjectID != null && Tools.IsTheIdDefense(_myObjectID.myID, true)) {
				// chequear part the dragg
				if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.battleComponent.attacker) {
					if (GlobalVariables.CURRENT_BATTLE_MODE != 4 && GlobalVariables.CURRENT_BATTLE_MODE != 5 &&
					!GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
						GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
					}
				}
			} else // si no es de defensa ommit next tap tb pero teniendo en cuenta estos tres estados
			  if (!GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
				GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
			}
			// si se hizo un tap en un objeto, (titan) marcar el ignore tap on grid, a no ser q sea un subject y el mover no este activo
			if (_myBattleComponent != null && _myBattleComponent.attacker) {
				// In battle mode 4, tapping an attacker pauses through the pause button control
				// before the tap is forwarded.
				if (GlobalVariables.CURRENT_BATTLE_MODE == 4) {
					UIBattlePauseButtonControl.instance.startStopPause(true);
				}
				int x = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				int z = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				if (!GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
					MoveTargetControl.instance.updateTap(x, z, _rootGameObject);
				}
			} else

			  if (_myBattleComponent != null) {
				int x = Mathf.RoundToInt(_rootGameObject.transform.position.x);
				int z = Mathf.RoundToInt(_rootGameObject.transform.position.z);
				if (!GridControl.instance.isDefenseEditor && !SkillsManager.testIfSkillActive(4)) {
					MoveTargetControl.instance.updateTap(x, z, _rootGameObject);
				}
			}
			return;
		}

		if (slot && !GridControl.instance.isDefenseEditor) {
			// Sent without DontRequireReceiver, so Unity reports an error if no component on the
			// root handles OnMouseUp.
			_rootGameObject.SendMessage("OnMouseUp");
		}
		StopCoroutine("initDrag");
	}

	/// <summary>
	/// Clears the preview only when the globally selected object is this component's root, so other
	/// units' previews are untouched.
	/// </summary>
	public void clearDragObjects() {
		if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj == _rootGameObject) {
			clearDrag();
		}
	}
}
