/*
 * Runs the battle's lose timer and loss handling, with one static instance set in Awake and
 * cleared in OnDestroy. Each frame in play mode, once a unit is deployed and no tutorial is
 * active, Update loses the game if no titans remain on the grid. Otherwise, outside tactical mode,
 * it counts down the shared global TIME_TO_LOOSE unless the timer is frozen, and redraws the label
 * about once a second. At 30 seconds it starts a looping alarm; at zero it assigns retreat armor
 * and loses. LoseGame marks the game finished before the end sequence starts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class PlayModeUIControl : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between timer label refreshes in Update.
    /// </summary>
    private const float DelayToUpdate = 1f;

    public bool firstUnitDeployed = false;
    public bool timePassed = false;

    public RectTransform timerTextRectTransform;

    private Text _timerText;
    
    private bool _timerAlarmOn;
    private bool _loose;

    private GameObject _countDownAudioObj;

    /// <summary>
    /// When true, Update still shows the timer and can still end the game, but never lowers
    /// TIME_TO_LOOSE; only Start sets it.
    /// </summary>
    private bool _setTimeToZero;

    /// <summary>
    /// The last object to run Awake owns this; OnDestroy clears it only if it still points here.
    /// </summary>
    public static PlayModeUIControl instance;

    private float _lastTimeUpdate;

    void OnDestroy()
    {
        _countDownAudioObj = null;
        _timerText = null;
        timerTextRectTransform = null;

        if (instance == this)
            instance = null;
    }

    void Awake()
    {
        instance = this;

        // timerTextRectTransform must be assigned and carry a Text, or every later text update
        // fails.
        _timerText = timerTextRectTransform.GetComponent<Text>();
    }

    // Use this for initialization
    void Start()
    {
        // In PvE, levels 1 to 5 freeze the timer while the player's normal-mode map dictionary
        // lacks that level's id; for example levelId 3 with no key 3 freezes it, and levelId 6
        // never does here.
        if (!MegaManagerBattle.instance.isPvP)
        {
            if (GlobalVariables.ruinLevelGenerationData.levelId == 1 &&
                !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(1))
                _setTimeToZero = true;
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 2 &&
                     !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(2))
                _setTimeToZero = true;
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 3 &&
                     !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(3))
                _setTimeToZero = true;
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 4 &&
                     !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(4))
                _setTimeToZero = true;
            else if (GlobalVariables.ruinLevelGenerationData.levelId == 5 &&
                     !PlayerManager.Instance.player.availablePveMaps[PVEMode.NORMAL].ContainsKey(5))
                _setTimeToZero = true;
        }

        // Any active context tutorial other than COUNT also freezes the timer.
        if (TutorialManager.instance.activeContextTutorial != ContextTutorials.COUNT)
        {
            _setTimeToZero = true;
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (GlobalVariables.GAME_FINISHED || _loose)
            return;
        if (!GlobalVariables.IN_PLAY_MODE)
            return;
        if (!firstUnitDeployed)
            return;
        if (TutorialManager.instance.active)
            return;
        // This frame keeps running after LoseGame(true), but _loose is then true, so the timeout
        // branch below cannot lose a second time.
        if (!_loose && ObjectCreationManager.ALL_TITANS_ON_GRID.Count == 0)
            LoseGame(true);

        // Tactical mode skips the countdown, the label refresh and the alarm check.
        if (MegaManagerBattle.instance.tacticalMode)
            return;

        if (!_setTimeToZero)
        {
            GlobalVariables.TIME_TO_LOOSE -= Time.deltaTime;
        }
        
        float now = Time.time;
        // _lastTimeUpdate starts at 0, so the first refresh comes once Time.time passes 1 second,
        // and the label can trail the real value by up to a second.
        if (now-_lastTimeUpdate > DelayToUpdate)
        {
            _lastTimeUpdate = now;

            _timerText.text = Tools.GetParsedTimeString((int)GlobalVariables.TIME_TO_LOOSE);
        }


        // Clamped to zero; armor is assigned only on this timeout path, not when the titans are
        // gone.
        if (GlobalVariables.TIME_TO_LOOSE <= 0) 
        {
            GlobalVariables.TIME_TO_LOOSE = 0;
            if (!_loose)
            {
                timePassed = true;
                EndSequenceManager.instance.AssignArmor(MegaManagerBattle.instance.armorRetreatMultiplier);

                LoseGame();
            }
        }
        else if (GlobalVariables.TIME_TO_LOOSE <= 30 && !_timerAlarmOn) 
        {
            // The _timerAlarmOn flag limits this to one call per battle.
            turnAlarmOnTimer();
        }
    }

    public void UpdateTimerText()
    {
        if (MegaManagerBattle.instance.tacticalMode)
        {
            _timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
        }
        else
        {
            _timerText.text = Tools.GetParsedTimeString((int)GlobalVariables.TIME_TO_LOOSE);
        }
    }

    /// <summary>
    /// In tactical mode the time argument is ignored and the move count is shown.
    /// </summary>
    public void SetTimer(float time)
    {
        if (MegaManagerBattle.instance.tacticalMode)
        {
            _timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
        }
        else
        {
            GlobalVariables.TIME_TO_LOOSE = time;
            _timerText.text = Tools.GetParsedTimeString((int)GlobalVariables.TIME_TO_LOOSE);
        }
    }

    public void SetMovesText()
    {
        _timerText.text = MegaManagerBattle.instance.tactiaclMoves.ToString();
    }

    public void LoseGame(bool wait = false)
    {
        if (MegaManagerBattle.instance.isPvP)
        {
            MegaManager.Instance.topBar.HidePVP();
        }

        _loose = true;
        GlobalVariables.GAME_FINISHED = true;
        // The flags are set first, so Update returns early from the next frame on.
        StartCoroutine(LoseGameCourutine(wait));
    }

    IEnumerator LoseGameCourutine(bool wait = false)
    {
        // Time scale is reset to 1 so the scaled two-second wait finishes even if time was slowed
        // or paused.
        Time.timeScale = 1;
        if (wait)
            yield return new WaitForSeconds(2f);

        EndSequenceManager.instance.StartEndSequence(false);
    }

    public void LoseGameEndSequence(bool immediately)
    {
        EndSequenceManager.instance.StartEndSequence(false, immediately);
    }

    public void DestroyCountDownAudio()
    {
        Destroy(_countDownAudioObj);
    }

    /// <summary>
    /// Holds the volume saved by the last SilienceCountDownAudio; before any such call it is 0.
    /// </summary>
    private float volumeInitial;
    public void SilienceCountDownAudio()
    {
        if (_countDownAudioObj == null)
            return;

        volumeInitial = _countDownAudioObj.GetComponent<AudioSource>().volume;
        _countDownAudioObj.GetComponent<AudioSource>().volume = 0;
    }

    public void BringBackCountDownAudio()
    {
        if (_countDownAudioObj == null)
            return;

        _countDownAudioObj.GetComponent<AudioSource>().volume = volumeInitial;
    }

    public void CreateCountDownAudio()
    {
        // Kept so the alarm can later be silenced, restored or destroyed.
        _countDownAudioObj = SoundManager.instance.playSound(Sounds.SID_COUNTDOWN, true);
    }

    private void turnAlarmOnTimer()
    {
        if (_timerAlarmOn)
            return;

        _timerAlarmOn = true;
        CreateCountDownAudio();
        _timerText.color = Color.red;

        scaleUpTimerRect();

    }

    private void scaleUpTimerRect()
    {
        // scaleUpTimerRect and scaleDownTimerRect set each other as the completion callback, so
        // the label pulses between scale 1 and 1.3, 0.3 seconds each way, with nothing here to
        // stop it.
        LeanTween.scale(timerTextRectTransform, Vector3.one*1.3f, 0.3f).setEase(LeanTweenType.easeInOutQuad).
            onComplete = scaleDownTimerRect;
    }

    private void scaleDownTimerRect()
    {
        LeanTween.scale(timerTextRectTransform, Vector3.one, 0.3f).setEase(LeanTweenType.easeInOutQuad).
            onComplete = scaleUpTimerRect;
    }
}
