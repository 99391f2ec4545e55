/*
 * Drives one perspective camera that follows a target Transform at the fixed offset cameraDelta.
 * The followed point is clamped to z and x bounds, and these bounds widen as the field of view
 * narrows. Update runs a chain of early returns for shake, focus, editor and UI gates. It then
 * handles tutorial moves, the end-of-game follow, panning while a defense is dragged, pinch zoom
 * and one-finger drag (both moving the helper object _manuallTarget), and finally eases toward the
 * target. LateUpdate runs the timed focus on a deployed titan and the decaying shake. The static
 * instance, DRAGGING, ZOOMING and DELTA_MOVE expose this state to other classes.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class CameraControl : MonoBehaviour
{
    //control variables
    public Vector3 cameraDelta=new Vector3(17.92553f,15f,0.06489896f);
    #region horizontal
    /// <summary>
    /// Current x bounds start equal to their initial values; they only spread apart once a field of
    /// view below 32 is applied in setLimitsToFreeCamera or during zoom.
    /// </summary>
    float _maxX=16.88956f;
    float _minX=16.88956f;
	float _initialMaxX=16.88956f;
	float _initialMinX=16.88956f;
	#endregion
	#region vertical
	private float _maxZ=200;
	private float _initialMaxZ=100f;
	private float _minZ=0;
    /// <summary>
    /// Stays 0 until setLimitsToFreeCamera stores the real lower z bound.
    /// </summary>
    float _initialMinZ;
	#endregion
	/// <summary>
	/// Field of view values: a smaller angle shows less, so _maxZoom (20) is the closest view and
	/// _minZoom (32) the widest; zoom is clamped between them.
	/// </summary>
	float _maxZoom=20f;
	float _minZoom=32;

	private Transform _target=null;
	public Transform manualCameraTarget;
	public bool tapedOnDefense=false;
	float _tutSpeed=1f;
	#region drag&drop
	/// <summary>
	/// True while a one-finger drag is moving _manuallTarget; zoom clears it.
	/// </summary>
	public static bool DRAGGING=false;
		/// <summary>
		/// Helper object created in Awake; drag, zoom and MoveToTarget move it, and the camera
		/// follows it whenever it is assigned as target.
		/// </summary>
		private GameObject _manuallTarget;
		/// <summary>
		/// Screen offsets of the touch from screen centre: the plain pair is updated each frame to
		/// give per-frame deltas, and the _veryInintial pair keeps the value from touch start for
		/// DELTA_MOVE.
		/// </summary>
		private float _inintialDifferenceZ,_veryInintialDifferenceZ,_inintialDifferenceX,_veryInintialDifferenceX;
	#region zoom
		public static bool ZOOMING=false;
		private float _initialZoomDifference;
	#endregion
	#region Move
		/// <summary>
		/// Finger displacement since the drag began, along whichever screen axis moved more.
		/// </summary>
		public static float DELTA_MOVE;
	#endregion
    #endregion

    #region Shake
    private bool _shaking=false;
        Vector3 originPosition;
        Quaternion originRotation;
        float shake_decay;
        float shake_intensity;
	#endregion

	#region focusOnDeployedTitan
		public static bool FOCUS_ON_DEPLOYED_TITAN=false;
			/// <summary>
			/// Countdown for the focus sequence in LateUpdate; focusInPosition sets it to 2.5.
			/// </summary>
			private float _countTimeOfFocusing=2f;
			private Vector3 _focusPoint;
			private bool _focusing=false;
			private bool _unFocusing=false;
			private bool _shakeDoneInThisTitan=false;
	#endregion

	#region tutorial
		private bool _tutMove=false;
			/// <summary>
			/// Callback for the doors-then-last-left-slot sweep; it runs only while
			/// _callBackWhenFinishedMoveToTarget is null.
			/// </summary>
			private System.Action _callbackTut;
			private bool _reachedDoors=false;
			private System.Action _callBackWhenFinishedMoveToTarget;
			private float _targetZ;
			/// <summary>
			/// When true, the shake also jitters the position, and Update stops moving the camera
			/// so the two do not fight.
			/// </summary>
			private bool _useShakePosition=false;
		#endregion

	#region getters setters
	public Transform target{
		get{
			return _target;
		}
		set{
			_target=value;
		}
	}
	#endregion

	#region public statics
	public static CameraControl instance;
	#endregion

	/// <summary>
	/// Clears instance only if it still points at this object, so a newer instance is not wiped.
	/// </summary>
	void OnDestroy ()
	{
		_manuallTarget=null;
		manualCameraTarget=null;
		_target=null;
		if(instance==this)
		instance=null;
	}

	void Awake(){
		instance=this;
		// The helper object is created once here; every later use of _manuallTarget assumes Awake
		// has run.
		_manuallTarget=new GameObject("__manuallTargetCamera");
		GetComponent<Camera>().fieldOfView=_minZoom;
		cameraDelta=new Vector3(17.92553f,15f,0.06489896f);
	}
    /// <summary>
    /// Clamps the target's z into [_minZ, _maxZ] and places the camera at the offset. LookAt aims
    /// the camera before x is overwritten with a fixed value, so the rotation comes from the offset
    /// position, not the final one.
    /// </summary>
    public void setTheCamaeraPositionAndRotation(){
        Vector3 _targetToReach;
        _targetToReach = new Vector3(target.position.x,target.position.y,target.position.z);
        if (target.position.z < _minZ) {
            _targetToReach = new Vector3 (target.position.x, target.position.y, _minZ);
		}else if(target.position.z>_maxZ){
            _targetToReach = new Vector3 (target.position.x, target.position.y, _maxZ);
        }
        transform.position = _targetToReach + cameraDelta;
        transform.LookAt (_targetToReach);
        transform.position = new Vector3 (35.44553f, transform.position.y, transform.position.z);
    }
    /// <summary>
    /// Jumps the camera to the new target at once, with no lerp. manualCameraTarget must be
    /// assigned, because it is moved to the same spot.
    /// </summary>
    public void setNewTarget(Transform targetNew){
        transform.position = targetNew.position + cameraDelta;
        target = targetNew;
        manualCameraTarget.position = target.position;
        transform.position=new Vector3(35.44553f,transform.position.y,transform.position.z);
    }
	/// <summary>
	/// Stores the z range as both initial and current bounds. On an iPhone-size screen outside the
	/// tutorial, it narrows the view and widens the bounds with the same formula used by zoom: at
	/// 24.5, 1-32/24.5 is about -0.306, so _minZ drops by 1.53, _maxZ rises by 1.53, _minX drops by
	/// 2.76 and _maxX rises by 1.22.
	/// </summary>
	public void setLimitsToFreeCamera(float min,float max){
		_initialMinZ=_minZ=min;
		_initialMaxZ=_maxZ=max;
		if(Tools.Is_iPhoneScreenSize() && !TutorialManager.instance.active){
			// Declared as a local, so the _minZoom field stays 32 and a later pinch-out can still
			// widen back to 32.
			float _minZoom=24.5f;
			GetComponent<Camera>().fieldOfView=_minZoom;
			_minZ=(_initialMinZ)+((1-32f/_minZoom)*5);
			_maxZ=(_initialMaxZ)-((1-32f/_minZoom)*5);
			_minX=_initialMinX+((1-32f/_minZoom)*9);
			_maxX=_initialMaxX-((1-32f/_minZoom)*4);
		}
		//black screen Fix
		transform.position=new Vector3(35.44553f,transform.position.y,transform.position.z);
	}
	/// <summary>
	/// During a tutorial move it tests the camera itself, otherwise the drag helper. The threshold
	/// is _maxZ-4 normally and _maxZ-0.5 when either tutorial flag is set; with _maxZ 100, that
	/// means z above 96 or above 99.5.
	/// </summary>
	public bool checkIfCameraAroundDoors(bool forcetutMove=false){
		Transform _target;
		if(_tutMove)
			_target=transform;
		else
			_target=_manuallTarget.transform;
		if(_target.position.z>_maxZ-((!_tutMove && !forcetutMove)?4f:.5f)){
			return true;
		}
		return false;
	}
	public bool checkIfCameraAroundLastLeftSlot(){
		if(transform.position.z<_minZ+1f){
			return true;
		}
		return false;
	}
	/// <summary>
	/// Starts the scripted sweep: Update first follows the door object until it is near the doors,
	/// then the last left slot until near _minZ. After that it resets speed to 1 and invokes
	/// callback.
	/// </summary>
	public void SetTutorialValues(float speed,System.Action callback){
		_callbackTut=callback;
		_reachedDoors=false;
			_tutSpeed=speed;
			_tutMove=true;
	}
	/// <summary>
	/// Replaces a null callback with an empty delegate, so Update takes the move-to-z branch and
	/// not the doors sweep. Update finishes the move when the camera z is within 0.9 of z.
	/// </summary>
	public void MoveToTarget(float z,System.Action callbackWhenFinished=null){
		target=_manuallTarget.transform;
		_manuallTarget.transform.position=new Vector3 (_manuallTarget.transform.position.x, 0, z);
		_callBackWhenFinishedMoveToTarget=callbackWhenFinished ?? delegate{};
		_targetZ=z;
		_tutMove=true;
	}
	#region Update
	/// <summary>
	/// Guards run in order, and any one of them skips all camera movement for the frame. The camera
	/// is left alone during a positional shake, a titan focus (LateUpdate drives it then), an
	/// editor scenario not yet initiated, a finished tutorial game, a pending tap block, a touch
	/// over UI, or the editor popups.
	/// </summary>
	void Update(){
		if(_shaking && _useShakePosition){
			return;	
		}
        if(_focusing){
            return;
        }

        if (GridControl.instance.isDefenseEditor && !DefenseEditorManager.SCENARIO_INITIATED) {
			return;
		}
		if(TutorialManager.instance.active && GlobalVariables.GAME_FINISHED){
			return;
		}
        
		// In the editor, the frame after a pinch ends is swallowed. The ALREADY flag keeps only
		// one clearing coroutine running at a time.
		if(GridControl.instance.isDefenseEditor && GlobalVariables.IGNORE_NEXT_TAP_ON_GRID){
			if(!GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK){
				GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK=true;
				StartCoroutine("waitBeforeTurnOffBlockGridTap");

			}

			return;
		}
		// UI hits are only filtered outside the battle tutorial, so in it a touch over UI can
		// still move the camera.
		if(TutorialManager.instance.activeBattleTutorial==0 && Input.touchCount>0){
			if(UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject (Input.GetTouch (0).fingerId)) {
				return;
			}
		}
		if(GridControl.instance.isDefenseEditor && DefenseEditorManager.instance!=null && DefenseEditorManager.instance.newDefensesPopupControl.gameObject.activeSelf){
			return;
		}
		//block when open popup of titan evolutions
		if(GridControl.instance.isDefenseEditor && DefenseEditorManager.instance!=null && DefenseEditorManager.instance.defensesEvoPopup.gameObject.activeSelf){
			return;
		}


		// Both tutorial modes change only the target and completion state; the camera itself still
		// moves through the lerp at the end of Update.
		if(_tutMove){
			if( _callBackWhenFinishedMoveToTarget==null){
				if(!_reachedDoors){
					target=GridControl.instance.doorObject.transform;
					if(checkIfCameraAroundDoors()){
						_reachedDoors=true;
					}
				}else{
					target=Tools.GetLastLeftSlot();
					if(GlobalVariables.AUTOBATTLE || checkIfCameraAroundLastLeftSlot()){
						_tutMove=false;
						_tutSpeed=1f;
						_reachedDoors=false;
                        _callbackTut();
					}
				}
			}else{	
				// Only z is compared, by zeroing x and y on both points. Autobattle completes the
				// move at once.
				if(GlobalVariables.AUTOBATTLE || Vector3.Distance(new Vector3(0,0,transform.position.z),new Vector3(0,0,_targetZ))<.9f){
					_tutMove=false;
					_callBackWhenFinishedMoveToTarget();
					_callBackWhenFinishedMoveToTarget=null;
				}
			}
		}
		// After the game ends, the camera eases 15% of the remaining distance per frame toward the
		// target. Here only the upper z bound is applied, and this branch returns before any input
		// handling.
		if(GlobalVariables.GAME_FINISHED && !GlobalVariables.AUTOBATTLE){
			Vector3 _targetToReach;
			_targetToReach = target.position;
			if (target.position.z>_maxZ) {
				_targetToReach = new Vector3 (target.position.x, 0, _maxZ);
			}
			transform.position=Vector3.Lerp(transform.position,_targetToReach+cameraDelta,.15f);
			return;
		}

		#region if is tapped the defenses 
		//Critical Bug Fix
		if(tapedOnDefense && DragControl.DEFENSE_DRAGING_T==null){
			return;
		}
		// While a defense is dragged in the editor, the camera pans only when
		// Tools.CheckIfPointIsOnScreen rejects the defense's screen point with a margin of an
		// eighth of the screen width. It then lerps 25% toward that point clamped into the x and z
		// bounds, and it always returns, so drag and zoom are ignored meanwhile.
		if(GridControl.instance.isDefenseEditor && DragControl.DEFENSE_DRAGING_T!=null){
			if(!Tools.CheckIfPointIsOnScreen(Tools.GetScreenPositionFromWorldPosition(DragControl.DEFENSE_DRAGING_T.position),Screen.width/8f)){

				Vector3 _targetToReach;
				_targetToReach = new Vector3(DragControl.DEFENSE_DRAGING_T.position.x,0,DragControl.DEFENSE_DRAGING_T.position.z);

				if(_targetToReach.z<_minZ){
					if(_targetToReach.x<_minX){
						_targetToReach=new Vector3(_minX,_targetToReach.y,_minZ);
					}else if(_targetToReach.x>_maxX){
						_targetToReach=new Vector3(_maxX,_targetToReach.y,_minZ);
					}else{
						_targetToReach=new Vector3(_targetToReach.x,_targetToReach.y,_minZ);
					}
				}else if(_targetToReach.z>_maxZ){
					if(_targetToReach.x<_minX){
						_targetToReach=new Vector3(_minX,_targetToReach.y,_maxZ);
					}else if(_targetToReach.x>_maxX){
						_targetToReach=new Vector3(_maxX,_targetToReach.y,_maxZ);
					}else{
						_targetToReach=new Vector3(_targetToReach.x,_targetToReach.y,_maxZ);
					}
				}else{
					if(_targetToReach.x<_minX){
						_targetToReach=new Vector3(_minX,_targetToReach.y,_targetToReach.z);
					}else if(_targetToReach.x>_maxX){
						_targetToReach=new Vector3(_maxX,_targetToReach.y,_targetToReach.z);
					}else{
						_targetToReach=new Vector3(_targetToReach.x,_targetToReach.y,_targetToReach.z);
					}
				}
				transform.position=Vector3.Lerp(transform.position,_targetToReach+cameraDelta,.25f);  
			}
		return;
		}
			#endregion
			// Zoom starts only when two touches are present and one of them has just begun. When
			// fewer than two remain, zoom ends, and the next grid tap is flagged to be ignored, so
			// lifting a finger is not read as a tap.
			if(!TutorialManager.instance.active){
			if((GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor) && Input.touchCount==2){
				if(Input.GetTouch(0).phase==TouchPhase.Began || Input.touches[1].phase==TouchPhase.Began){
					ZOOMING=true;
					_initialZoomDifference=Vector2.Distance(Input.GetTouch(0).position,Input.touches[1].position);
				}
			}else{
				if(ZOOMING){
					if(GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor){
					if(Input.touchCount<2){
							GlobalVariables.IGNORE_NEXT_TAP_ON_GRID=true;
							ZOOMING=false;
						}
					}
				}
			}
			}
		// Each frame the change in finger spread since the last frame changes the field of view.
		// On a 1080-pixel-wide screen, spreading by 108 pixels lowers it by 108/1080*60 = 6,
		// zooming in, before the clamp to 20..32.
		if(ZOOMING ){
			Canvas.ForceUpdateCanvases(); 
			DRAGGING=false;
			float _currentZoomDifference=Vector2.Distance(Input.GetTouch(0).position,Input.touches[1].position);
			float _factorDiffrentZoom=_currentZoomDifference-_initialZoomDifference;
			_initialZoomDifference=_currentZoomDifference;
			float _newZoom= GetComponent<Camera>().fieldOfView - (_factorDiffrentZoom / Screen.width*(60));
            if (_newZoom > _minZoom)
            {
                _newZoom = _minZoom;
            }
            else if(_newZoom < _maxZoom)
            {
                _newZoom = _maxZoom;
            }
            GetComponent<Camera>().fieldOfView = _newZoom;
			// Bounds are recomputed from the new view; at the widest view of 32 the offsets are
			// zero, and at 20 _minZ and _maxZ move out by 3. The drag helper is then clamped into
			// the new bounds.
			_minZ=_initialMinZ+((1-32f/_newZoom)*5);
			_maxZ=_initialMaxZ-((1-32f/_newZoom)*5);
			_minX=_initialMinX+((1-32f/_newZoom)*9);
			_maxX=_initialMaxX-((1-32f/_newZoom)*4);
			if(_manuallTarget.transform.position.z<_minZ){
				if(_manuallTarget.transform.position.x<_minX){
					_manuallTarget.transform.position=new Vector3(_minX,_manuallTarget.transform.position.y,_minZ);
				}
				else if(_manuallTarget.transform.position.x>_maxX){
					_manuallTarget.transform.position=new Vector3(_maxX,_manuallTarget.transform.position.y,_minZ);
				}else{
					_manuallTarget.transform.position=new Vector3(_manuallTarget.transform.position.x,_manuallTarget.transform.position.y,_minZ);
				}
			}else if(_manuallTarget.transform.position.z>_maxZ){
				if(_manuallTarget.transform.position.x<_minX){
					_manuallTarget.transform.position=new Vector3(_minX,_manuallTarget.transform.position.y,_maxZ);
				}
				else if(_manuallTarget.transform.position.x>_maxX){
					_manuallTarget.transform.position=new Vector3(_maxX,_manuallTarget.transform.position.y,_maxZ);
				}
				else{
					_manuallTarget.transform.position=new Vector3(_manuallTarget.transform.position.x,_manuallTarget.transform.position.y,_maxZ);
				}
			}else{
				if(_manuallTarget.transform.position.x<_minX){
					_manuallTarget.transform.position=new Vector3(_minX,_manuallTarget.transform.position.y,_manuallTarget.transform.position.z);
				}
				else if(_manuallTarget.transform.position.x>_maxX){
					_manuallTarget.transform.position=new Vector3(_maxX,_manuallTarget.transform.position.y,_manuallTarget.transform.position.z);
				}else{
					_manuallTarget.transform.position=new Vector3(_manuallTarget.transform.position.x,_manuallTarget.transform.position.y,_manuallTarget.transform.position.z);
				}
			}
		}
		if(!TutorialManager.instance.blockCameraDrag && !ZOOMING ){
			if((GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)){
					// When a one-finger touch ends, the helper is snapped to the current target
					// and clamped strictly into bounds, then becomes the target. This removes the
					// one-unit overshoot that dragging allows, and the method returns for that
					// frame.
					if (Input.touchCount==1)
				if (Input.GetTouch (0).phase == TouchPhase.Ended) {
					DRAGGING = false;
					ZOOMING=false;
					if (_manuallTarget != null) {
						_manuallTarget.transform.position = target.position;
						if (_manuallTarget.transform.position.z < _minZ) {
							if (_manuallTarget.transform.position.x < _minX) {
								_manuallTarget.transform.position = new Vector3 (_minX, _manuallTarget.transform.position.y, _minZ);
							} else if (_manuallTarget.transform.position.x > _maxX) {
								_manuallTarget.transform.position = new Vector3 (_maxX, _manuallTarget.transform.position.y, _minZ);
							} else {
								_manuallTarget.transform.position = new Vector3 (_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _minZ);
							}
						} else if (_manuallTarget.transform.position.z > _maxZ) {
							if (_manuallTarget.transform.position.x < _minX) {
								_manuallTarget.transform.position = new Vector3 (_minX, _manuallTarget.transform.position.y, _maxZ);
							} else if (_manuallTarget.transform.position.x > _maxX) {
								_manuallTarget.transform.position = new Vector3 (_maxX, _manuallTarget.transform.position.y, _maxZ);
							} else {
								_manuallTarget.transform.position = new Vector3 (_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _maxZ);
							}
						} else {
							if (_manuallTarget.transform.position.x < _minX) {
								_manuallTarget.transform.position = new Vector3 (_minX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
							} else if (_manuallTarget.transform.position.x > _maxX) {
								_manuallTarget.transform.position = new Vector3 (_maxX, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
							} else {
								_manuallTarget.transform.position = new Vector3 (_manuallTarget.transform.position.x, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z);
							}
						}
						target=_manuallTarget.transform;
						return;
					}

                }

		}
		}
		if(!TutorialManager.instance.blockCameraDrag && !ZOOMING){
			if((GlobalVariables.IN_PLAY_MODE || GridControl.instance.isDefenseEditor)){
				if (Input.touchCount==1)
				if(Input.GetTouch(0).phase==TouchPhase.Began){
					Ray ray = UnityEngine.Camera.main.ScreenPointToRay (Input.GetTouch (0).position);
					RaycastHit[] hits = Physics.RaycastAll (ray, 100);
					foreach (RaycastHit hit in hits){
						if(hit.collider.gameObject.layer==9){
							int _x=Mathf.RoundToInt(hit.point.x);
							int _z=Mathf.RoundToInt(hit.point.z);
							GameObject _object=null;
							if(Tools.CheckIfTileInRange(_x,_z)){
								_object=GridControl.instance.gridGameObjects[0,_x,_z];
							}
							if(_object==null || Tools.IsTheIdDefense(GridControl.instance.gridIDs[0,_x,_z]) || _object.name.Contains("Grid")){
								_veryInintialDifferenceZ=_inintialDifferenceZ=(Screen.width/2f)-Input.GetTouch(0).position.x;
								_veryInintialDifferenceX=_inintialDifferenceX=(Screen.height/2f)-Input.GetTouch(0).position.y;
								DRAGGING=true;
								target=_manuallTarget.transform;

                                // The helper is moved to the ground point under screen centre, so
                                // the drag continues from the current view and does not jump to
                                // the touched spot.
                                Ray _ray = UnityEngine.Camera.main.ScreenPointToRay(new Vector2(Screen.width / 2f, Screen.height / 2f));
                                RaycastHit[] _hits = Physics.RaycastAll(_ray, 100);
                                foreach (RaycastHit _hit in _hits)
                                {
                                    if (_hit.collider.gameObject.layer == 9)
                                    {
                                        _manuallTarget.transform.position=_hit.point;
                                        break;
                                    }
                                }
							}
						}
					}
								}
					}
		}

			// While a titan is dragged within a ninth of the screen width of either side, the
			// helper creeps 2% per frame toward the ground point under the finger, panning the
			// camera slowly.
			if (!ZOOMING && DragControl.TITAN_DRAGING){
				if (Input.GetTouch (0).position.x <= Screen.width / 9f || Input.GetTouch (0).position.x >= Screen.width - Screen.width / 9f) {
					Vector2 _position = Input.GetTouch (0).position;
					Ray _ray = UnityEngine.Camera.main.ScreenPointToRay (_position);
					RaycastHit[] _hits = Physics.RaycastAll (_ray, 100);
					foreach (RaycastHit _hit in _hits) {
						if (_hit.collider.gameObject.layer == 9) {
							target=_manuallTarget.transform;
							_manuallTarget.transform.position=Vector3.Lerp(_manuallTarget.transform.position,_hit.point,.02f);
							break;
						}
					}
				}
			}
				if(!TutorialManager.instance.blockCameraDrag && !ZOOMING && !DragControl.TITAN_DRAGING && DRAGGING && Input.touchCount==1){
			// Horizontal finger motion moves world z and vertical motion moves world x. A full
			// screen width is 30 units, so moving 54 pixels left on a 1080-pixel screen gives
			// _auxX 54 and adds 1.5 to z.
			float _auxX=((Screen.width/2f) - Input.GetTouch(0).position.x)-_inintialDifferenceZ;
			_inintialDifferenceZ=(Screen.width/2f)-Input.GetTouch(0).position.x;
					float _auxY=((Screen.height/2f) - Input.GetTouch(0).position.y)-_inintialDifferenceX;
			_inintialDifferenceX=(Screen.height/2f)-Input.GetTouch(0).position.y;
					if(Mathf.Abs((Screen.width/2f) - Input.GetTouch(0).position.x-_veryInintialDifferenceZ)>Mathf.Abs((Screen.height/2f) - Input.GetTouch(0).position.y-_veryInintialDifferenceX)){
						DELTA_MOVE=(Screen.width/2f) - Input.GetTouch(0).position.x-_veryInintialDifferenceZ;
					}else{
						DELTA_MOVE=(Screen.height/2f) - Input.GetTouch(0).position.y-_veryInintialDifferenceX;
					}
					// In the tutorial, a backward drag only resets the horizontal baseline and
					// returns. A drag of more than 10 pixels throws the helper to one unit beyond
					// _maxZ.
					if(TutorialManager.instance.active){
						if(DELTA_MOVE<0){
							_inintialDifferenceZ=(Screen.width/2f)-Input.GetTouch(0).position.x;
							return;
						}else if(DELTA_MOVE>10){
							_manuallTarget.transform.position=new Vector3 (_manuallTarget.transform.position.x-_auxY /Screen.height*30, _manuallTarget.transform.position.y, _maxZ+1);
						}

					}
					// Dragging may overshoot by one unit in z, one unit below _minX and half a
					// unit above _maxX. Past a z bound only x keeps following the finger, and past
					// an x bound only z does.
					if(_manuallTarget.transform.position.z<_minZ-1f){
						if(_manuallTarget.transform.position.x<_minX-1f){
							_manuallTarget.transform.position=new Vector3(_minX-1f,_manuallTarget.transform.position.y,_minZ-1f);
						}else if(_manuallTarget.transform.position.x>(_maxX+.5f)){
							_manuallTarget.transform.position=new Vector3((_maxX+.5f),_manuallTarget.transform.position.y,_minZ-1f);
						}else{
							_manuallTarget.transform.position=new Vector3 (_manuallTarget.transform.position.x-_auxY/Screen.height*30, _manuallTarget.transform.position.y, _minZ-1);
						}

					}else if(_manuallTarget.transform.position.z>_maxZ+1f){
						if(_manuallTarget.transform.position.x<_minX-1f){
							_manuallTarget.transform.position=new Vector3(_minX-1f,_manuallTarget.transform.position.y,_maxZ+1f);
						}else if(_manuallTarget.transform.position.x>_maxX+.5f){
							_manuallTarget.transform.position=new Vector3(_maxX+.5f,_manuallTarget.transform.position.y,_maxZ+1f);
						}else{
							_manuallTarget.transform.position=new Vector3 (_manuallTarget.transform.position.x-_auxY/Screen.height*30, _manuallTarget.transform.position.y, _maxZ+1);
						}
					}else{
						if(_manuallTarget.transform.position.x<_minX-1f){
							_manuallTarget.transform.position=new Vector3(_minX-1f,_manuallTarget.transform.position.y,_manuallTarget.transform.position.z+_auxX/Screen.width*30);
						}else if(_manuallTarget.transform.position.x>_maxX+.5f){
							_manuallTarget.transform.position=new Vector3(_maxX+.5f,_manuallTarget.transform.position.y,_manuallTarget.transform.position.z+_auxX/Screen.width*30);
						}else{
							_manuallTarget.transform.position=new Vector3 (_manuallTarget.transform.position.x-_auxY /Screen.height*30, _manuallTarget.transform.position.y, _manuallTarget.transform.position.z+_auxX/Screen.width*30);
						}

					}
		}
			// Outside play mode and the editor, with manual movement switched on, arrow keys move
			// manualCameraTarget at 10 units per second and the camera follows it.
			if(!GlobalVariables.IN_PLAY_MODE && !GridControl.instance.isDefenseEditor && UIAndCreationControl.instance.manuallyMoveCamera){
				target = manualCameraTarget;

				if (Input.GetKey (KeyCode.RightArrow)) {
					manualCameraTarget.Translate (Vector3.right * Time.deltaTime * 10f);
				} else if (Input.GetKey (KeyCode.LeftArrow)) {
					manualCameraTarget.Translate (Vector3.left * Time.deltaTime * 10f);
				}
				if (Input.GetKey (KeyCode.UpArrow)) {
					manualCameraTarget.Translate (Vector3.forward * Time.deltaTime * 10f);
				} else if (Input.GetKey (KeyCode.DownArrow)) {
					manualCameraTarget.Translate (Vector3.back * Time.deltaTime * 10f);
				}
			}
			
        // Nothing is followed until slot objects exist. A missing target then falls back to the
        // "mesh" child of the last right slot.
        if(ObjectCreationManager.instance.slotsObjects.Count<=0){
			return;	
		}
		if(target==null){
			target=Tools.GetLastRightSlot().Find("mesh");;	
		}

		Vector3 targetToReach;

            // The followed point has y forced to 0; in the tutorial it is shifted 6 units forward
            // in z.
            targetToReach = new Vector3(target.position.x,0,target.position.z+((TutorialManager.instance.active?6f:0)));
	
		// While dragging, the follow clamp is loosened by one unit (half a unit on the upper x
		// side), matching the overshoot allowed to the helper.
		float startZoomOut=DRAGGING?1 : 0;

		if (targetToReach.z<_minZ-startZoomOut) {
			targetToReach=new Vector3(target.position.x,0,_minZ-startZoomOut);
		}else if(targetToReach.z>_maxZ+startZoomOut){
			targetToReach=new Vector3(target.position.x,0,_maxZ+startZoomOut);
		}

		if (targetToReach.x<_minX-startZoomOut) {
			targetToReach=new Vector3(_minX-startZoomOut,0,targetToReach.z);
		}else if(targetToReach.x>_maxX+startZoomOut *.5f){
			targetToReach=new Vector3(_maxX+startZoomOut*.5f,0,targetToReach.z);
		}

		// Each frame covers 15% of the remaining distance times _tutSpeed, so a tutorial speed of
		// 2 eases twice as fast.
		transform.position=Vector3.Lerp(transform.position,targetToReach+cameraDelta,.15f*_tutSpeed);
	}
	#endregion
	#region LateUpdate
	/// <summary>
	/// The focus sequence lasts 2.5 seconds of approach, in which the camera eases toward the focus
	/// point and the view narrows to 20. Then 1.2 seconds of return follow, heading to the target's
	/// x at _minZ and widening to 32. At 1.5 seconds in, a single shake with position is triggered.
	/// </summary>
	void LateUpdate(){
        if(_focusing){
            _countTimeOfFocusing -= Time.deltaTime;
            if(_countTimeOfFocusing <= 0){
                _unFocusing=true;
            }
            if(!_unFocusing){
                if(!_shaking)
                transform.position=Vector3.Lerp(transform.position,_focusPoint+cameraDelta,.1f);
                GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, _maxZoom, .1f);
            }else{
                if(!_shaking)
                {
                    Vector3 targetToReach = new Vector3(target.position.x, 0, _minZ);
                    transform.position = Vector3.Lerp(transform.position, targetToReach + cameraDelta, .1f);
                    GetComponent<Camera>().fieldOfView = Mathf.Lerp(GetComponent<Camera>().fieldOfView, _minZoom, .1f);
                }
            }
            if(_countTimeOfFocusing <= 1f && !_shakeDoneInThisTitan){
                _shakeDoneInThisTitan = true;
                Shake(0.001f, 0.03f, true);
            }
            if(_countTimeOfFocusing <= -1.2f){
                FOCUS_ON_DEPLOYED_TITAN=false;
                _focusing=false;
            }
		
        }

		#region Shake
        // Each frame jitters the rotation around the saved origin by up to a tenth of the
        // intensity, then lowers the intensity by the decay. With the defaults, 0.1 falls below
        // zero after 17 frames, and then the original rotation is restored.
        if (_shaking)
        {
            if (shake_intensity > 0)
            {
            	if(_useShakePosition)
					transform.position = originPosition + UnityEngine.Random.insideUnitSphere * shake_intensity;
                transform.rotation = new Quaternion(
                originRotation.x + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.y + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.z + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f,
                originRotation.w + UnityEngine.Random.Range(-shake_intensity, shake_intensity) * .1f);
				shake_intensity -= shake_decay;
            }
            else
            {
                transform.rotation = originRotation;
				_shaking=false;
            }
        }
		#endregion

	}

	#endregion
	#region Functions

		/// <summary>
		/// A shake requested while another runs is ignored; the starting position and rotation are
		/// saved so LateUpdate can jitter around them.
		/// </summary>
		public void Shake(float decay = 0.006f , float intensity = .1f, bool withPosition=true)
		{
			if(_shaking)
				return;
			_shaking=true;
			_useShakePosition=withPosition;
		    originPosition = transform.position;
		    originRotation = transform.rotation;
		    shake_intensity = intensity;
		    shake_decay = decay;
		}

	/// <summary>
	/// Meant to run as a coroutine. The static flag is raised at once, but the focus only begins
	/// after delay seconds, with the countdown set to 2.5 and the shake re-armed for this focus.
	/// </summary>
	public IEnumerator focusInPosition(Vector3 position,float delay){
		FOCUS_ON_DEPLOYED_TITAN=true;
		yield return new WaitForSeconds(delay);
		_shakeDoneInThisTitan=false;
		_countTimeOfFocusing=2.5f;
		_unFocusing=false;
		_focusing = true;
		_focusPoint = position;
	}
	/// <summary>
	/// Clears both tap-block flags after 0.1 seconds waited through Tools.WaitForRealSeconds,
	/// ending the early return in Update that swallows editor taps.
	/// </summary>
	private IEnumerator waitBeforeTurnOffBlockGridTap()
	{
		yield return StartCoroutine(Tools.WaitForRealSeconds(.1f));
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID=false;
		GlobalVariables.ALREADY_UNBLOCKING_TAP_BLOCK=false;
	}
	#endregion
}
