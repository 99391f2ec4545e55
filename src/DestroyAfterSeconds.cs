/*
 * Removes its object after a timer or, when playMusicAfter is set, carries music across scenes.
 * Timer mode counts from the first Update in game or real time, then returns the object to
 * PrefabsToGameObjectsPool or destroys it. Music mode follows the main camera, survives loads, and
 * hands over to musicAfter when the clip's length has passed. After a load it is destroyed in
 * BattleEditor, otherwise re-registered with SoundManager.
 */
using UnityEngine;

public class DestroyAfterSeconds : MonoBehaviour {
	private const string LevelName = "BattleEditor";
	public float destroyAfterSeconds;
	public bool useRealSeconds;
	public bool loop;
	public bool playMusicAfter;
	public Music musicAfter;
	public bool isInPool;
	GameObject _go;
	AudioSource _source;
	AudioClip _clip;
	bool _timeInited = false;
	float _startTime;
	float _duration;
	
	/// <summary>
	/// Parenting keeps the audio at the camera; reparenting is needed after a load, when
	/// Camera.main is a new camera.
	/// </summary>
	void UpdateTransforms() {
		transform.position = Camera.main.transform.position;
		if (transform.parent == null || transform.parent != Camera.main.transform) {
			transform.parent = Camera.main.transform;
		}
	}

	void Awake() {
		_go = gameObject;
		_source = GetComponent<AudioSource>();
	}

	void Start(){
		if (playMusicAfter) {
			UpdateTransforms ();
			DontDestroyOnLoad (_go);
			_clip = _source.clip;
		}
	}

	void Update () {
		if (playMusicAfter) {
			UpdateMusic ();
		} else {
			UpdateDestroyTimer();
		}
	}

	private   void UpdateMusic() {
		if (_clip != null) {
			float currentTime = Time.time;
			if (!_timeInited) {
				_startTime = currentTime;
				_duration = _clip.length;
				_timeInited = true;
			}
			if (currentTime - _startTime >= _duration) {
				SoundManager.instance.PlayMusic(_source, musicAfter, loop);
				// Without looping, the source's clip after PlayMusic is timed again so the
				// hand-off repeats; with looping, a null _clip ends the checks.
				if (!loop) {
					_clip = _source.clip;
					_timeInited = false;
				} else {
					_clip = null;
				}
			}
		}
	}


	private void UpdateDestroyTimer () {
		float currentTime = !useRealSeconds ? Time.time : Time.realtimeSinceStartup;
		if (!_timeInited) {
			_startTime = currentTime;
			_timeInited = true;
		}
		if (currentTime - _startTime >= destroyAfterSeconds) {
			if(isInPool){
				// Reset so the pooled object starts a fresh timer when reused.
				_timeInited = false;
				PrefabsToGameObjectsPool.ReleaseObject(_go);
			}
			else{
				Destroy (_go);
			}
		}
	}

	private void OnLevelWasLoaded(int level)
	{
		if (!playMusicAfter) {
			return;
		}
		if (Application.loadedLevelName == LevelName) {
			Destroy(_go);
		} else {
			SoundManager.instance.SetCurrentMusicObject(_go);
			UpdateTransforms();
		}
	}
}
