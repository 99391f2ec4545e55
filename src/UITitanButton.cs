/*
 * A roster button for one titan. init builds an inert 3D preview of the titan under titanPlace.
 * OnClick either focuses an already deployed titan or hands it to the select-buttons manager for
 * deployment. Update greys the button out once the titan's stats report death. Each instance adds
 * itself to the static ALL_TITAN_BUTTONS on Awake and removes itself on destroy, so
 * resetAllTitanSelectButtons can clear the initiated, deployed and hidden flags of every live
 * button at once. CURRENT_CLICKED_TITAN_BUTTON holds the last clicked button so its highlight can
 * be switched off on the next click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UITitanButton : MonoBehaviour
{
    public static List<UITitanButton> ALL_TITAN_BUTTONS;
    public static UITitanButton CURRENT_CLICKED_TITAN_BUTTON;

    public GameObject tankPrefab;
    public GameObject rangedPrefab;
    public GameObject supportPrefab;

    public GameObject myTitan;
    public StatsControl myTitanStatsControl;

    public bool titanDeployed;
    public bool initiated;
    public bool hidden;
    public bool big;

    public Slider armorSlider;
    public Image pilotImage;
    public Image titanImage;
    public GameObject xImageObj;
    public GameObject sellectImageObject;
    public Transform titanPlace;
    public GameObject titanObj;

    public Image pilotFrame;
    public GameObject[] mySmallSkillsIcons;

    private Titan _t;
    /// <summary>
    /// instantiadedUri and iKey are the pair passed back to CachingLoader.Destroy when the preview
    /// is released.
    /// </summary>
    string instantiadedUri;
    string iKey = "UITitanButton";
    
    /// <summary>
    /// This method is called upon changing tactical mode, or ending WaveScript, 
    /// or winning/losing game, so that the user doesn't enter tactical mode with the same roster of titans
    /// </summary>
    public static void resetAllTitanSelectButtons(){
        // Creating the list here lets the reset run before any button has woken; with an empty
        // list the loop does nothing.
        if (ALL_TITAN_BUTTONS == null){
            ALL_TITAN_BUTTONS = new List<UITitanButton>();
        }
        foreach (UITitanButton b in ALL_TITAN_BUTTONS) {
                b.initiated = false;
                b.titanDeployed = false;
                b.hidden = false;
        }
    }

    void OnDestroy(){
        if (ALL_TITAN_BUTTONS != null){
            ALL_TITAN_BUTTONS.Remove(this);
        }
        if (titanObj != null){
            if (GenericSingleton<CachingLoader>.Instance != null){
                // The preview is released with the same uri and key it was created with; the last
                // argument is true because iKey is non-empty.
                GenericSingleton<CachingLoader>.Instance.Destroy(instantiadedUri, iKey, null, false, false, !string.IsNullOrEmpty(iKey));
            }
            // The reference is cleared even when no loader instance exists, so a later call skips
            // the release.
            titanObj = null;
            instantiadedUri = string.Empty;
        }
    }

    void Awake(){
        if (ALL_TITAN_BUTTONS == null){
            ALL_TITAN_BUTTONS = new List<UITitanButton>();
        }
        ALL_TITAN_BUTTONS.Add(this);
    }

    #region Titan button to skill control
    public void CreatTitanObj(Titan t)
    {
        // InstantiateTitan fills titanObj and instantiadedUri through out parameters, and
        // OnDestroy needs both later.
        Utils.InstantiateTitan(null, t.titanData, out titanObj, out instantiadedUri, iKey);

        PlayerPilot tempPilot = t.pilot;

        Mech tempMechClass = titanObj.GetComponent<Mech>();
        tempMechClass.Generate_Mech_Structure(t.titanClass);

        MegaManagerBattle.instance.titansOnButtons.Add(titanObj);
        // Scale, rotation and position are reset after parenting so the model sits at the origin
        // of titanPlace.
        titanObj.transform.SetParent(titanPlace);
        titanObj.transform.localScale = Vector3.one;
        titanObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        titanObj.transform.localPosition = Vector3.zero;

        // Disabling every script and both colliders, and destroying the particle objects, leaves
        // the preview as a static model that does not run game logic or react to taps.
        MonoBehaviour[] components = titanObj.GetComponentsInChildren<MonoBehaviour>();
        foreach (MonoBehaviour component in components)
        {
            component.enabled = false;
        }

        // The prefab must have children named mesh and GameObject, each with a Collider; otherwise
        // Find or GetComponent yields null and these lines throw.
        titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;

        ParticleSystem[] particles = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem part in particles)
        {
            part.enableEmission = false;
            Destroy(part.gameObject);
        }

        SetTheShader(titanObj.transform);
    }

    void SetTheShader(Transform t)
    {
        // Renderers whose first material uses Unlit/Transparent, and the shield and range-plane
        // clones, keep their look. Every material on the other renderers gets the shared defenses
        // shader and a white tint.
        MeshRenderer[] meshes = t.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes)
        {
            if (mesh.material.shader.name == "Unlit/Transparent")
            {
                continue;
            }
            if (mesh.gameObject.name == "Tank_Skill_Shield(Clone)")
            {
                continue;
            }
            if (mesh.gameObject.name == "RangePlane(Clone)")
            {
                continue;
            }

            for (int i = 0; i < mesh.materials.Length; i++)
            {
                mesh.materials[i].shader = SharedImagesManagerEx.Instance.defensesShader;
                mesh.materials[i].color = Color.white;
            }            
        }
    }
    #endregion 

    public void OnClick()
    {
        // The click is ignored when the game has finished, when no titan is attached, or while an
        // info popup is open.
        if (GlobalVariables.GAME_FINISHED)
            return;

        if (myTitan == null)
            return;

        if (InfoBattlePanelManager.INFO_POPUP_ON)
            return;
        GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;
        // This moves the highlight: the previous button's select image is turned off and this
        // one's on. The static reference is updated at the end.
        if (CURRENT_CLICKED_TITAN_BUTTON)
            UITitanButton.CURRENT_CLICKED_TITAN_BUTTON.sellectImageObject.SetActive(false);
        sellectImageObject.SetActive(true);

        SkillsManager.instance.clearAllSkillsInits(false);

        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
        
        // Deployed titan: any pending deployment and its slot flashing are cancelled, and the
        // skills panel opens if it is hidden. The camera moves only when the titan is off screen,
        // then OnMouseUp is sent to the titan's components as if it had been clicked directly.
        if (titanDeployed){
            if (TitanSelectButtonsManager.instance.deployingTitan)
            {
                EffectsManager.instance.turnOnOffFlashingLastLeftSlot(false);
                TitanSelectButtonsManager.instance.deployingTitan = false;
            }
            
            if (!TitanSelectButtonsManager.instance.skillPanelShown)
            {
                TitanSelectButtonsManager.instance.initPanelSkills();
            }

            if (!Tools.CheckIfPointIsOnScreen((Vector2)Tools.GetScreenPositionFromWorldPosition(myTitan.transform.position), 0f, 0f))
            {
                CameraControl.instance.target = myTitan.transform;
            }
            
            myTitan.SendMessage("OnMouseUp");

        }
        else{
            // Undeployed titan, only when its object ID is not blocked: the current selection is
            // cleared and the skills panel hidden. The camera then targets the last left slot's
            // mesh, and the titan's battle object goes to deployThisTitan.
            if (!myTitanStatsControl.myBattleComponent._myObjectID.blocked)
            {
                if (MoveAndSelectComponent.SELECTED_OBJECT != null && MoveAndSelectComponent.SELECTED_OBJECT.obj != null)
                {
                    MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.destroySelectionPlane();
                    MoveAndSelectComponent.SELECTED_OBJECT.moveAndSelectComponent.myCollider.enabled = true;
                    MoveAndSelectComponent.SELECTED_OBJECT = null;
                    SkillsManager.instance.clearAllSkillsInits(false);
                }
                if (TitanSelectButtonsManager.instance.skillPanelShown)
                {
                    TitanSelectButtonsManager.instance.hidePanelSkills();
                }
                CameraControl.instance.target = Tools.GetLastLeftSlot().Find("mesh");
                TitanSelectButtonsManager.instance.deployThisTitan(myTitan.GetComponent<ObjectID>().myBattleObject);
            }
        }
        // This is set even when the blocked check skipped deployment.
        CURRENT_CLICKED_TITAN_BUTTON = this;
    }

    #region INIT
    public void init(Titan t)
    {
        // initiated is set first; Update does nothing until it is true.
        initiated = true;
        _t = t;
        CreatTitanObj(_t);
    }
    #endregion

    void OnEnable()
    {
        // The preview is repaired only when its rotation has drifted from zero, repeating the
        // disabling steps of CreatTitanObj.
        if (titanObj != null)
        {
            if (titanObj.transform.localRotation.eulerAngles != Vector3.zero){
                Debug.Log("Fixing titan on button");
                titanObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
                titanObj.transform.localPosition = Vector3.zero;

                MonoBehaviour[] components = titanObj.GetComponentsInChildren<MonoBehaviour>();
                foreach (MonoBehaviour component in components){
                    component.enabled = false;
                }

                titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
                titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;

                ParticleSystem[] particles = titanObj.transform.GetComponentsInChildren<ParticleSystem>();
                foreach (ParticleSystem part in particles)
                {
                    part.enableEmission = false;
                    Destroy(part.gameObject);
                }
            }
        }
    }

    #region UPDATE
    void Update()
    {
        if (!initiated)
            return;

        // OnEnable is called every frame, so the drift check runs continuously while the button is
        // initiated.
        OnEnable();

        // hidden makes the death handling run once; resetAllTitanSelectButtons sets it back to
        // false.
        if (myTitanStatsControl.isDead && !hidden)
        {
            hidden = true;
            UnDeDisabled();
        }
    }

    void UnDeDisabled(){
        Image[] images = gameObject.GetComponentsInChildren<Image>();
        foreach (Image im in images)
        {
            im.material = SharedImagesManagerEx.Instance.disabledUI;
            // Dividing the colour halves every channel including alpha, so white (1,1,1,1) becomes
            // (0.5,0.5,0.5,0.5).
            im.color /= 2f;
        }
        
        // Every direct child moves 70 units down; each child needs a RectTransform, or
        // GetComponent returns null and the access throws.
        foreach (var o in transform){
            //setting small skills positions
            (o as Transform).GetComponent<RectTransform>().anchoredPosition =
                new Vector2((o as Transform).GetComponent<RectTransform>().anchoredPosition.x,
                (o as Transform).GetComponent<RectTransform>().anchoredPosition.y - 70f);
        }
        Button[] buttons = gameObject.GetComponentsInChildren<Button>();
        foreach (Button b in buttons)
        {
            // Disabling every child button stops further clicks on the dead titan.
            b.interactable = false;
        }
    }
    #endregion
}
