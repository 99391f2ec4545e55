/*
 * Stands in for a real titan visualizer until it enters the camera viewport. Calls to PreInit and
 * the other entry points are only recorded. After PostInit, Update waits for a later frame and
 * then checks the viewport. Once the dummy is visible, it loads the held prefab through
 * CachingLoader, parents it, replays the stored PreInit arguments and any pending mini-tutorial
 * preparation, and passes the real visualizer and index to the OnSwitch callback. Reset hides the
 * loaded object and re-arms the check.
 */
using System;
using UnityEngine;

/// <summary>
/// This component represent a titanvisualizer just a second before
/// the real visualizer is loaded
/// </summary>
public class DummyHangarTitanVisualizer : MonoBehaviour, ITitanVisualizable
{
	/// <summary>
	/// Bit flags for calls received before loading. Only PrepareForMiniTutorialTriggered is read
	/// back, and it is cleared once replayed.
	/// </summary>
	[Flags]
	private enum EInnerState
	{
		None = 0,
		PreInitTriggered = 1 << 0,
		PostInitTriggered = 1 << 1, 
		ReInitTriggered = 1 << 2,
		RefreshTriggered = 1 << 3,
		RepairTriggered = 1 << 4,
		PrepareForMiniTutorialTriggered = 1 << 5,
	}

	public bool isInCommonHangar = true;
	public GameObjectHolder titan;

	private Transform _transform;
	private int _index;
	private TitanCollectionData _collectionData;
	private IHangarController _hangarController;
	private bool _delayedShow;
	private Titan _titan;
	private bool _active = true;

	private EInnerState _state;

	private GameObject _go;
	private ITitanVisualizable _titanVisualizable;
	private Action<ITitanVisualizable, int> OnSwitch;
	private int _lastFrameCount;
	private string _loadTag;

	private void OnDestroy()
	{
		OnSwitch = null;

		_go = null;
		_titan = null;
		_hangarController = null;
		_collectionData = null;
		_transform = null;
	}

	private void Awake()
	{
		_go = null;
		_state = EInnerState.None;
		_transform = transform;
	}

	private void Update()
	{
		// Nothing happens until PostInit records a frame and a later frame arrives. After a load,
		// _active stays false until Reset.
		if (!_active || _lastFrameCount <= 0 || _lastFrameCount == Time.frameCount)
			return;

		CheckAndLoadHelddObject();
	}

	private void CheckAndLoadHelddObject() 
	{
		if (MathHelper.IsInViewport(_transform.position))
		{
			if (_go == null)
			{
				Debug.Log(_transform.position);
				Debug.Log(Camera.main.WorldToViewportPoint(_transform.position));

				// OnPreInstantiate is handed to the loader and copies this dummy's
				// isInCommonHangar onto the loaded visualizer.
				_go = GenericSingleton<CachingLoader>.Instance.Load(titan, false, true, false, OnPreInstantiate);
				var inst = _titanVisualizable = _go.GetComponent<ITitanVisualizable>();

				var instTransform = inst.GetTransform();
				instTransform.localRotation = Quaternion.identity;
				// Scale and position are set after parenting, so they are local to this dummy.
				instTransform.SetParent(_transform);

				instTransform.localScale = _transform.localScale;
				instTransform.localPosition = Vector3.zero;

				// Replays the arguments stored by PreInit, then PostInit.
				inst.PreInit(_collectionData, _hangarController, _delayedShow, _loadTag);
				inst.PostInit();

				if ((_state & EInnerState.PrepareForMiniTutorialTriggered) != 0)
				{
					inst.PrepareForMiniTutorial();

					_state &= ~EInnerState.PrepareForMiniTutorialTriggered;
				}
			}
			else
			{
				// Already loaded: the object is reactivated and PostInit and ReInit are rerun
				// instead of loading again.
				if (!_go.activeSelf)
				{
					_go.SetActive(true);
				}

				_titanVisualizable.PostInit();
				_titanVisualizable.ReInit();
			}

			if (OnSwitch != null)
			{
				OnSwitch(_titanVisualizable, _index);
			}

			// Stops Update from checking again until Reset.
			_active = false;
		}
		
	}

	private void OnPreInstantiate(UnityEngine.Object obj)
	{
		((GameObject)obj).GetComponent<ITitanVisualizable>().SetIsInCommonHangar(isInCommonHangar);
	}

	public void SetOnSwitchCallback(Action<ITitanVisualizable, int> onSwitch)
	{
		OnSwitch = onSwitch;
	}

	public bool IsInViewport()
	{
		return MathHelper.IsInViewport(_transform.position);
	}

	public bool IsInCommonHangar()
	{
		return isInCommonHangar;
	}

	public void SetIsInCommonHangar(bool isInCommonHangar)
	{
		this.isInCommonHangar = isInCommonHangar;
	}

	public int GetIndex()
	{
		return _index;
	}

	public void SetIndex(int i)
	{
		_index = i;
	}

	public void SetLoadTag(string loadTag)
	{
		_loadTag = loadTag;
	}

	public TitanCollectionData GetCollectionData()
	{
		return _collectionData;
	}

	public Titan GetTitan()
	{
		return _titan;
	}

	public GameObject GetPilotInfo()
	{
		return gameObject;
	}

	public void PreInit(
		TitanCollectionData collectionData, 
		IHangarController controller, 
		bool delayedShow = false, 
		string loadTag = null
	)
	{
		_collectionData = collectionData;
		_hangarController = controller;
		_delayedShow = delayedShow;
		_state |= EInnerState.PreInitTriggered;
		_loadTag = loadTag;

		// Once the real visualizer exists, the new load tag is forwarded to it.
		if (_titanVisualizable != null)
		{
			_titanVisualizable.SetLoadTag(_loadTag);
		}
	}
	
	public void Reset()
	{
		// With _lastFrameCount at zero, Update stays idle until the next PostInit.
		_lastFrameCount = 0;

		if (_go == null)
			return;

		if (_go.activeSelf)
		{
			_go.SetActive(false);
		}

		// Re-arms the viewport check only after an object has been loaded.
		if (!_active)
			_active = true;
	}

	public void PostInit()
	{
		_state |= EInnerState.PostInitTriggered;

		// wait for the next fram to create the real Hangar visualizer
		_lastFrameCount = Time.frameCount;	
	}

	public void ReInit()
	{
		_state |= EInnerState.ReInitTriggered;
	}

	public void RefreshData()
	{
		_state |= EInnerState.RefreshTriggered;
	}

	public void RepairPressed()
	{
		_state |= EInnerState.RepairTriggered;
	}

	public void PrepareForMiniTutorial()
	{
		_state |= EInnerState.PrepareForMiniTutorialTriggered;
	}

	public GameObject GetGameObject()
	{
		return gameObject;
	}

	public Transform GetTransform()
	{
		return _transform;
	}
}
