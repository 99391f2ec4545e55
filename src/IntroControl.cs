/*
 * Runs the opening flight of a battle. This object's camera is placed at the doors with the main
 * camera's height, rotation and field of view, then flies back to the main camera's saved
 * position. initIntro arms it, and after 0.6 s LateUpdate moves it each frame and plays each
 * defense's animation the first time it comes near the screen. Releasing a single touch ends the
 * flight early. onComplete restores shaders and the main camera, sets introFinished, shows any
 * panel deferred by InfoBattlePanelManager, and then removes this component. On boss levels the
 * flight waits until a tap hides the boss speech.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class IntroControl : MonoBehaviour
{
    public static IntroControl instance;

    /// <summary>
    /// Invoked from onComplete, only while a tutorial is active.
    /// </summary>
    public Action callWhenFinishedForTutorial;

    public bool active = false;

    public GameObject pauseButton;

    /// <summary>
    /// True while the fly-back runs; set by wait or initIntroNoWait and cleared in onComplete.
    /// </summary>
    private bool _initIntro;

    /// <summary>
    /// Target of the fly-back, and the position the main camera is put back to in onComplete.
    /// </summary>
    private Vector3 _initialPosition;

    /// <summary>
    /// Defenses whose intro animation has already played, so each one plays once.
    /// </summary>
    private List<GameObject> _defensesPlayedIntroAnim;

    private List<GameObject> _peaopleRunning;

    /// <summary>
    /// Keeps the first captured position when setTheCameraPositionToDoors runs more than once, as
    /// it does when a before-intro panel comes before initIntro.
    /// </summary>
    private bool _initialPositionSet;

    private bool _isBoss;

    /// <summary>
    /// While true, LateUpdate does nothing but wait for a single touch to be released.
    /// </summary>
    private bool _waitForTapBecaouseBoosbsAreTalkinggg;

    /// <summary>
    /// InfoBattlePanelManager reads this to choose between showing a panel now and deferring it.
    /// </summary>
    public bool introFinished = false;

    public GameObject panelToShowOnFinish;

    /// <summary>
    /// Set by InfoBattlePanelManager.finishThisPanel so the tap that closed a popup does not also
    /// end the intro; cleared at the end of each LateUpdate while the flight runs.
    /// </summary>
    public bool skipNextTouch;

    private float stopForSomeTime;

    private void OnDestroy()
    {
        callWhenFinishedForTutorial = null;

        pauseButton = null;

        CleanUpUtils.CleanUp<GameObject>(ref _defensesPlayedIntroAnim);
        CleanUpUtils.CleanUp<GameObject>(ref _peaopleRunning);

        if (instance == this)
        {
            instance = null;
        }
    }

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Does nothing during tutorials. It turns off CameraControl so the player cannot move the view
    /// during the intro.
    /// </summary>
    public void setTheCameraPositionToDoors()
    {
        if (TutorialManager.instance.active)
        {
            return;
        }

        Camera.main.gameObject.GetComponent<CameraControl>().enabled = false;

        if (!_initialPositionSet)
            _initialPosition = Camera.main.transform.position;

        _initialPositionSet = true;

        Transform lastRightSlot = Tools.GetLastRightSlot();

        // Keeps the main camera's x and y but takes z from the last right slot, which puts the
        // view at the doors.
        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, lastRightSlot.transform.position.z);
        transform.rotation = Camera.main.transform.rotation;
        GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;
    }

    /// <summary>
    /// Switches defense renderers to the mobile diffuse shader, skipping generators, id 8 and any
    /// renderer named Tank_Skill_Shield; laser walls also receive disableLaserWallForSeconds.
    /// </summary>
    public void initDefesnesIntro()
    {
        _defensesPlayedIntroAnim = new List<GameObject>();

        foreach (BattleObject bObj in ObjectCreationManager.ALL_DEFENSES)
        {
            if (bObj.objectId.myID == ConstantsGame.MY_ID_GENERATOR)
            {
                continue;
            }

            if(bObj.objectId.myID == 8)
            {
                continue;
            }

            MeshRenderer[] renderers = bObj.obj.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer renderer in renderers)
            {
                if (renderer.gameObject.name.Contains("Tank_Skill_Shield"))
                {
                    continue;
                }

                renderer.material.shader = EffectsManager.instance.mobileDiffuseShader;
            }

            if (bObj.objectId.myID == ConstantsGame.MY_ID_LASER_WALL)
            {
                bObj.obj.SendMessage("disableLaserWallForSeconds", 777f);
            }
        }
    }

    /// <summary>
    /// Does nothing in autobattle or tutorials. The coroutine is started by its name string, so
    /// renaming wait would break it silently.
    /// </summary>
    public void initIntro()
    {
        if (GlobalVariables.AUTOBATTLE || TutorialManager.instance.active)
        {
            return;
        }

        pauseButton.SetActive(false);

        active = true;

        setTheCameraPositionToDoors();


        _isBoss = !MegaManagerBattle.instance.isPvP && GlobalVariables.ruinLevelGenerationData.isBoss;

        if (_isBoss)
        {
            BoobsSpeachControl.instance.Init(GlobalVariables.ruinLevelGenerationData.bossId);

            _waitForTapBecaouseBoosbsAreTalkinggg = true;
        }

        StartCoroutine("wait");

        // The main canvas stays hidden in both check-defenses PvP modes.
        if(GlobalVariables.PvP.PVP_MODE != PvPMode.CHECK_DEFENSES && GlobalVariables.PvP.PVP_MODE != PvPMode.CHECK_DEFENSES_ALLIANCE)
            UIManager.instance.canvas.SetActive(true);

    }

    /// <summary>
    /// Waits 0.6 s before the fly-back starts.
    /// </summary>
    private IEnumerator wait()
    {
        yield return new WaitForSeconds(0.6f);
        _initIntro = true;
    }

    /// <summary>
    /// Combines the shader switch and the door placement, but always recaptures _initialPosition
    /// and starts the flight with no delay.
    /// </summary>
    private void initIntroNoWait()
    {
        _defensesPlayedIntroAnim = new List<GameObject>();

        foreach (BattleObject bObj in ObjectCreationManager.ALL_DEFENSES)
        {
            if (bObj.objectId.myID == ConstantsGame.MY_ID_GENERATOR)
            {
                continue;
            }

            if (bObj.objectId.myID == 8)
            {
                continue;
            }

            MeshRenderer[] renderers = bObj.obj.GetComponentsInChildren<MeshRenderer>();

            foreach (MeshRenderer renderer in renderers)
            {
                if (renderer.gameObject.name.Contains("Tank_Skill_Shield"))
                {
                    continue;
                }

                renderer.material.shader = EffectsManager.instance.mobileDiffuseShader;
            }
        }

        Camera.main.gameObject.GetComponent<CameraControl>().enabled = false;

        _initialPosition = Camera.main.transform.position;

        Transform lastRightSlot = Tools.GetLastRightSlot();

        transform.position = new Vector3(Camera.main.transform.position.x, Camera.main.transform.position.y, lastRightSlot.transform.position.z);
        transform.rotation = Camera.main.transform.rotation;
        GetComponent<Camera>().fieldOfView = Camera.main.fieldOfView;

        _initIntro = true;
    }

    private void createPeaopleRunning()
    {
        _peaopleRunning = new List<GameObject>();

        Transform lastRightSlot = Tools.GetLastRightSlot();

        // Random.Range with int arguments excludes the maximum, so 7 to 24 runners are spawned,
        // each facing the door.
        int people = UnityEngine.Random.Range(7, 25);

        for (int i = 0; i < people; ++i)
        {
            GameObject pPeople = ObjectsInstantiator.LoadObject(EffectsManager.instance.peopleRunning, new Vector3(UnityEngine.Random.Range(8f, 23f), 0.25f, UnityEngine.Random.Range(lastRightSlot.position.z - 20f, lastRightSlot.position.z - 4f)), Quaternion.identity);
            pPeople.transform.LookAt(GridControl.instance.doorObject.transform);

            _peaopleRunning.Add(pPeople);
        }

        SoundManager.instance.playSound(Sounds.SID_CROWD_RUNNING);
    }

    /// <summary>
    /// Restores the main camera and its controls. Ids 5, 11 and 12 get setTheTitanShader, other
    /// defenses go back to the defenses shader and play their animation, and laser walls are
    /// unblocked.
    /// </summary>
    private void onComplete()
    {
        if (!MegaManagerBattle.instance.isPvP)
        {
            pauseButton.SetActive(true);
        }

        active = false;
        _initIntro = false;
        _defensesPlayedIntroAnim = null;

        foreach (BattleObject bObj in ObjectCreationManager.ALL_DEFENSES)
        {
            if (bObj == null || bObj.obj == null)
            {
                continue;
            }

            if(bObj.objectId.myID == ConstantsGame.MY_ID_GENERATOR)
            {
                continue;
            }

            if (bObj.objectId.myID == 5)
            {
                bObj.obj.GetComponent<BattleComponent>().setTheTitanShader();
                continue;
            }

            if (bObj.objectId.myID == 11)
            {
                bObj.obj.GetComponent<BattleComponent>().setTheTitanShader();
                continue;
            }

            if (bObj.objectId.myID == 12)
            {
                bObj.obj.GetComponent<BattleComponent>().setTheTitanShader();
                continue;
            }


            if (bObj.obj.GetComponent<DefensesAnimationControl>() != null)
            {
                bObj.obj.GetComponent<DefensesAnimationControl>().playAnimation();
            }

            if (bObj.objectId.myID != 8)
            {
                MeshRenderer[] renderers = bObj.obj.GetComponentsInChildren<MeshRenderer>();

                foreach (MeshRenderer renderer in renderers)
                {
                    if (renderer.gameObject.name.Contains("Tank_Skill_Shield"))
                    {
                        continue;
                    }

                    renderer.material.shader = EffectsManager.instance.defensesShader;
                }
            }

            if (bObj.objectId.myID == ConstantsGame.MY_ID_LASER_WALL)
            {
                bObj.objectId.blocked = false;
            }
        }

        Camera.main.transform.position = _initialPosition;
        Camera.main.gameObject.GetComponent<CameraControl>().enabled = true;

        

        introFinished = true;

        // In PvP it returns here, before showing panels or destroying itself, so the component
        // stays on the object.
        if (MegaManagerBattle.instance.isPvP)
            return;

        if (panelToShowOnFinish != null)
        {
            InfoBattlePanelManager.instance.hideShowPanel(panelToShowOnFinish, true);
        }

        TitanSelectButtonsManager.instance.SetSelectedFirstTitanButton();

        if (TutorialManager.instance.active && callWhenFinishedForTutorial != null)
        {
            callWhenFinishedForTutorial();
        }
        // Removes only this component, not the GameObject; OnDestroy then clears instance.
        Destroy(this);
    }

    void LateUpdate()
    {
        // While the boss is talking, a released single touch hides the speech unless skipNextTouch
        // is set; the flight does not advance until then.
        if(_waitForTapBecaouseBoosbsAreTalkinggg)
        {
            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Ended)
                {
                    if (!skipNextTouch)
                    {
                        BoobsSpeachControl.instance.Hide();

                        _waitForTapBecaouseBoosbsAreTalkinggg = false;
                    }
                }
            }
            return;
        }

        if (_initIntro)
        {
            stopForSomeTime -= Time.deltaTime;

            if(stopForSomeTime <= 0f)
            {
                // Moves 0.07 units per frame, so speed depends on frame rate; a 7-unit gap takes
                // about 100 frames before the 0.1 threshold ends the flight.
                transform.position = Vector3.MoveTowards(transform.position, _initialPosition, 0.07f);

                if (Vector3.Distance(transform.position, _initialPosition) <= 0.1f)
                {
                    onComplete();
                    _initIntro = false;
                    return;
                }
            }

            foreach (BattleObject bObj in ObjectCreationManager.ALL_DEFENSES)
            {
                if (bObj == null || bObj.obj == null)
                {
                    continue;
                }

                int objType = bObj.objectId.myID;

                if (objType == ConstantsGame.MY_ID_GENERATOR)
                {
                    continue;
                }

                if (!_defensesPlayedIntroAnim.Contains(bObj.obj))
                {
                    Vector2 defensePosition = Camera.main.WorldToScreenPoint(bObj.transform.position);

                    // A quarter of the screen width is passed as a margin, so defenses near the
                    // screen start their animation too.
                    if (Tools.CheckIfPointIsOnScreen(defensePosition, Screen.width / 4f))
                    {
                        if (bObj.obj.GetComponent<DefensesAnimationControl>() != null)
                        {
                            bObj.obj.GetComponent<DefensesAnimationControl>().playAnimation();
                        }

                        if (objType == ConstantsGame.MY_ID_LASER_WALL)
                        {
                            // Disables the laser wall for 0.6 s as its intro animation plays.
                            bObj.obj.SendMessage("disableLaserWallForSeconds", 0.6f);
                        }

                        _defensesPlayedIntroAnim.Add(bObj.obj);
                    }
                }

            }

            if (Input.touchCount == 1)
            {
                Touch touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Ended)
                {
                    // A released single touch skips the rest of the flight, except on the frame
                    // right after a popup was closed or during a tutorial.
                    if(!skipNextTouch && !TutorialManager.instance.active)
                        onComplete();
                }
            }

            // Cleared every frame, so it only swallows the next touch release.
            skipNextTouch = false;
        }
    }
}
