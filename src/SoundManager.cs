/*
 * Plays music, ambient loops and one-shot sound effects through the main camera's AudioSource and
 * child objects created under it. Volumes come from per-clip tables, scaled by music and effects
 * multipliers read from the saved "options" JSON. Awake registers the static instance and prepares
 * the camera source. Start and OnLevelWasLoaded pick default music and ambient by scene name.
 * Button clicks pass through a short unscaled-time throttle before reaching playSound.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public enum ButtonClicks {
	NORMAL,
	BACK,
	CONFIRM,
	ERROR
}

public class SoundManager : MonoBehaviour {

	/// <summary>
	/// Clips indexed by (int)Music, with each clip's base volume at the same index of musicsVolume,
	/// so both arrays must cover every Music value passed in.
	/// </summary>
	public AudioClip[] musics;
    public float[] musicsVolume;

	/// <summary>
	/// Clips indexed by (int)Sounds, with the pitch span (x lowest, y highest) and base volume at
	/// the same index of the next two arrays; a pair of (1, 1) plays at normal speed.
	/// </summary>
	public AudioClip[] sounds;
    public Vector2[] soundsRandomPitch;
    public float[] soundsVolume;

	AudioSource _audioSource;
	GameObject _currentMusicObject;
    static SoundManager _instance;

	/// <summary>
	/// Seconds left before another click may sound; Update keeps lowering it, so it goes negative
	/// while idle.
	/// </summary>
	float _countTimeTonextClick;

    public GameObject _currentAmbient;


    float _musicMultiplier = 1f;
    float _sfxMultiplier = 1f;
    float _ambientVolume = 1f;

    /// <summary>
    /// Base volume of the clip from the latest PlayMusic call, before the multiplier;
    /// PlayAgainMusic and ChangeMusicVolume rebuild the live volume from it.
    /// </summary>
    float initialMusicVolume = 0;

    public static SoundManager instance
    {
        get {
            return _instance;
        }
    }

    void OnDestroy() {
        _audioSource = null;
        _currentMusicObject = null;
        musicsVolume = null;
        soundsRandomPitch = null;
        soundsVolume = null;

        CleanUpUtils.CleanUp(ref musics);
        CleanUpUtils.CleanUp(ref sounds);

        // The static reference is cleared only while it still points here, so a manager whose
        // Awake ran later keeps its registration.
        if(_instance == this) {
            _instance = null;
        }
    }

	void Awake () {
        _instance = this;

		// The camera's source is the parent and position anchor for every audio object created
		// below; one is added when the camera has none.
		_audioSource = Camera.main.GetComponent<AudioSource>();
		if(_audioSource == null) {
			_audioSource = Camera.main.gameObject.AddComponent<AudioSource>();
		}
		_audioSource.playOnAwake = false;
		_audioSource.Stop();

        if (PlayerPrefs.HasKey("options"))
        {
            var generalNode = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("options")).AsObject;

            _musicMultiplier = generalNode["music"].AsFloat;
            _sfxMultiplier = generalNode["sfx"].AsFloat;
        }
    }

    void Start()
    {
        var sceneName = SceneManager.GetActiveScene().name;

        if (sceneName != "LoginScene" && sceneName != "Collections" && sceneName != "BattleEditor" && sceneName != "RadarScene" &&
            sceneName != "DefenseEditor")
        {
            if(_currentMusicObject == null) {
                PlayMusic(Music.MID_MAIN_THEME, true, true, Music.MID_MAIN_THEME_LOOP);
            }
        }
    }

    public void PlayMusic(Music mid, bool loop, bool createNewAudioSource = false, Music midAfter = Music.MID_MAIN_THEME_LOOP)
	{
        // Example: base volume 0.8 with a multiplier of 0.5 puts 0.4 on the source, while
        // initialMusicVolume keeps 0.8.
        initialMusicVolume = musicsVolume[(int)mid];
        if (createNewAudioSource)
        {
            GameObject go = new GameObject("_audioObject_" + mid.ToString());
            go.transform.position = _audioSource.transform.position;
            go.transform.parent = _audioSource.transform;
            AudioSource asource = go.AddComponent<AudioSource>();
            asource.clip = musics[(int)mid];
            asource.volume = musicsVolume[(int)mid] * _musicMultiplier;
            asource.loop = loop;
            DestroyAfterSeconds dAS = asource.gameObject.AddComponent<DestroyAfterSeconds>();
            dAS.playMusicAfter = true;
            dAS.loop = loop;
            dAS.musicAfter = midAfter;
            asource.Play();
            asource.priority = 0;

            this._currentMusicObject = go;
        }
        else
        {
            _audioSource.clip = musics[(int)mid];
            _audioSource.volume = musicsVolume[(int)mid] * _musicMultiplier;
            _audioSource.loop = loop;
            _audioSource.Play();
            _audioSource.priority = 0;
        }
		
	}

    public void StopMusic()
    {
        if(this._currentMusicObject != null)
        {
            Destroy(_currentMusicObject);
        }
        _audioSource.Stop();
    }

    /// <summary>
    /// Only the camera source is ducked, to 30% of its current volume on each call; PlayAgainMusic
    /// sets it back to 0.4 from 0.12 in the example above.
    /// </summary>
    public void PauseMusic() {
        _audioSource.volume *= 0.3f;
    }

    public void PlayAgainMusic() { 
        _audioSource.volume = initialMusicVolume * _musicMultiplier;
    }

    public void PlayMusic(AudioSource aSource, Music mid, bool loop)
    {
        initialMusicVolume = musicsVolume[(int)mid];
        aSource.clip = musics[(int)mid];
        aSource.volume = musicsVolume[(int)mid] * _musicMultiplier;
        aSource.loop = loop;
        aSource.Play();
        aSource.priority = 0;

    }

    public GameObject PlayAmbient(Sounds sid, bool loop = true)
    {
        // A single ambient is kept: the old one is destroyed first, and the new base volume is
        // stored for ChangeSFXVolume.
        if(_currentAmbient)
        {
            Destroy(_currentAmbient.gameObject);
        }

        _ambientVolume = soundsVolume[(int)sid];

        _currentAmbient = createNewAudioSourceAndPlay(sid, soundsVolume[(int)sid], loop);

        return _currentAmbient;
    }

    void Update() {
		_countTimeTonextClick -= Time.unscaledDeltaTime;
	}

    public void PlayClick(ButtonClicks bc = ButtonClicks.NORMAL)
    {
        // Clicks within 0.05 s of the last accepted one are dropped; a second click 0.02 s later
        // is silent.
        if(_countTimeTonextClick > 0) {
            return;
        }
        _countTimeTonextClick = 0.05f;

        switch (bc)
        {
            case ButtonClicks.NORMAL:
                playSound(Sounds.SID_BUTTON_CLICK, false);
                break;
            case ButtonClicks.BACK:
                playSound(Sounds.SID_BUTTON_BACK, false);
                break;
            case ButtonClicks.CONFIRM:
                playSound(Sounds.SID_BUTTON_CONFIRM, false);
                break;
            case ButtonClicks.ERROR:
                playSound(Sounds.SID_ERROR, false);
                break;
            default:
                Debug.LogError("Button click type not found...");
                break;
        }
    }

    public GameObject playSound(Sounds sid, bool loop = false)
    {
        float volume = soundsVolume[(int)sid];
        if (soundsRandomPitch[(int)sid].x != 1 || soundsRandomPitch[(int)sid].y != 1)
        {
            return createNewAudioSourceAndPlay(sid, volume, loop);
        }
        else
        {
            return createNewAudioSourceAndPlay(sid, volume, loop);
        }
    }

    public GameObject playSound(Sounds[] sids, bool loop = false)
    {
        // The int overload of Random.Range excludes its upper bound, so every element can be
        // picked, but sids must not be empty.
        Sounds sid = sids[Random.Range(0, sids.Length)];

        float volume = soundsVolume[(int)sid];
        if (soundsRandomPitch[(int)sid].x != 1 || soundsRandomPitch[(int)sid].y != 1)
        {
            return createNewAudioSourceAndPlay(sid, volume, loop);
        }
        else
        {
            return createNewAudioSourceAndPlay(sid, volume, loop);
        }
    }

    GameObject createNewAudioSourceAndPlay(Sounds sid, float volume, bool loop)
    {
		if(_audioSource == null){
			return null;
		}
        GameObject go = new GameObject("_audioObject_" + sid.ToString());
        go.transform.position = _audioSource.transform.position;
        go.transform.parent = _audioSource.transform;
        
        Vector2 v2 = soundsRandomPitch[(int)sid];
        // The float overload includes both bounds, so a span of (0.9, 1.1) can give any pitch
        // within it.
        float r = Random.Range(v2.x, v2.y);

        AudioSource asource = go.AddComponent<AudioSource>();
        asource.clip = sounds[(int)sid];
        asource.volume = volume * _sfxMultiplier;
        asource.pitch = r;
        asource.loop = loop;
        asource.Play();
        asource.priority = 100;
        // A one-shot lasts its clip length over the pitch, since lower pitch plays slower: a 2 s
        // clip at 0.5 lasts 4 s. Loops get no timer, and a missing clip destroys the object, which
        // is still returned.
        if (!loop && sounds[(int)sid] != null)
        {
            DestroyAfterSeconds dAS = asource.gameObject.AddComponent<DestroyAfterSeconds>();
            dAS.destroyAfterSeconds = sounds[(int)sid].length / r;
            dAS.useRealSeconds = true;
        }
        else if(sounds[(int)sid] == null)
        {
            Destroy(go);
        }

        return go;
    }
    

    public void SetCurrentMusicObject(GameObject obj) {
        _currentMusicObject = obj;
    }

    /// <summary>
    /// Detaches the music object from the camera transform that PlayMusic parented it to.
    /// </summary>
    public void CallBeforeLoadLevel() {
        if(_currentMusicObject == null) {
            return;
        }
        _currentMusicObject.transform.parent = null;
    }

    void OnLevelWasLoaded(int level)
    {
        var levelName = SceneManager.GetActiveScene().name;
        
       
        // RadarScene and MainMenuScene start their own ambient; the editor scenes and any other
        // scene leave the current one as it is.
        if(levelName == "RadarScene")
        {
            PlayAmbient(Sounds.SID_AMBIENT_MAP, true);
        }
            
        
        else 
            if(levelName == "BattleEditor" || levelName == "DefenseEditor")
        {
        }
        else if(levelName == "MainMenuScene")
        {
            PlayAmbient(Sounds.SID_AMBIENT_MAIN_MENU, true);
        }
    }

    public void ChangeMusicVolume(float aMusic)
    {
        _musicMultiplier = aMusic;
        if(_currentMusicObject != null)
        {
            _currentMusicObject.GetComponent<AudioSource>().volume = initialMusicVolume * _musicMultiplier;
        }
        // The camera source is only rescaled while it is playing.
        if(_audioSource != null && _audioSource.isPlaying)
        {
            _audioSource.volume = initialMusicVolume * _musicMultiplier;
        }
    }

    /// <summary>
    /// Only the ambient object is updated; one-shot sounds already playing keep their volume.
    /// </summary>
    public void ChangeSFXVolume(float aSFX)
    {
        _sfxMultiplier = aSFX;
        if(_currentAmbient != null)
        {
            _currentAmbient.GetComponent<AudioSource>().volume = _ambientVolume * _sfxMultiplier;
        }
    }
}
