/*
 * Keeps inspector-assigned effect prefabs, materials and shaders on one component, which other
 * code reaches through the static instance set in Awake. OnDestroy releases all of them.
 * popupThisObject plays an elastic pop-in on an object. Some objects are skipped: those already
 * tweening, and those whose ObjectID marks a drone or a deployable building.
 * turnOnOffFlashingLastLeftSlot shows or hides the grid's slot flash. It also adds or removes a
 * FlashMaterialComponent on that flash's "mesh02" child.
 */
using UnityEngine;

public class EffectsManager: MonoBehaviour {

	public Material doorShieldMat;
	public GameObject shieldSpherePrefab;
	public GameObject dustFallFxPrefab;
	public GameObject impactFxPrefab;
    public GameObject energyMuzzleFlash;
    public GameObject rifleMuzzleFlash;
    public GameObject groundHole;
    public GameObject slotFlash;
    public GameObject missileRainPlanePrefab;
    public GameObject empChargeEffect;
	public GameObject explostionPrefab;
    public GameObject skillAffectedPrefab;
    public GameObject missleExplotion;
    public GameObject teslaShot;
    public GameObject linePowerBuildingSHIELD;
    public GameObject linePowerBuildingDPS;
    public GameObject lineLaserWall;
    public GameObject lineLaserWallCollider;
    public GameObject lineForDragging;
	public GameObject turretExplotion;
	public GameObject bigTurretExplotion;
	public GameObject laserBeamBullet;
	public GameObject repairEffect;
	public GameObject meleeHit;
	public GameObject energyHit;
	public GameObject energyBeamConcentration;
	public GameObject electricEMPOnDefensesEffect;
	public GameObject footPrint;
	public GameObject skillAura;
    public GameObject peopleRunning;
    public GameObject skillCone;
	public GameObject debugPlane;
	public GameObject godModeFX;
	public GameObject teleportFX;
	public GameObject vibrationFX;
	public GameObject revealFX;
	public GameObject trumbleFX;

	public GameObject arrowsDefenseEditor;

	public Shader titansShader;
	public Shader titansShaderEndScreen;
	public Shader transparentDiffuseShader;
	public Material invisibilityMaterial;
	public Material invisibilityMaterialDefenseEditor;
	public Shader defensesShader;
	public Shader mobileDiffuseShader;

	public static EffectsManager instance;


    /// <summary>
    /// Nulls each serialized reference so this destroyed component no longer holds the assets. The
    /// instance is cleared only if it still points here, which leaves a newer manager registered.
    /// </summary>
    void OnDestroy(){
		doorShieldMat = null;
		shieldSpherePrefab = null;
		dustFallFxPrefab = null;
		impactFxPrefab = null;
		energyMuzzleFlash = null;
		rifleMuzzleFlash = null;
		groundHole = null;
		slotFlash = null;
		missileRainPlanePrefab = null;
		empChargeEffect = null;
		explostionPrefab = null;
		skillAffectedPrefab = null;
		missleExplotion = null;
		teslaShot = null;
		linePowerBuildingSHIELD = null;
		linePowerBuildingDPS = null;
		lineLaserWall = null;
		lineLaserWallCollider = null;
		lineForDragging = null;
		turretExplotion = null;
		bigTurretExplotion = null;
		laserBeamBullet = null;
		repairEffect = null;
		meleeHit = null;
		energyHit = null;
		energyBeamConcentration = null;
		electricEMPOnDefensesEffect = null;
		footPrint = null;
		skillAura = null;
		peopleRunning = null;
		skillCone = null;
		debugPlane = null;
		godModeFX = null;
		teleportFX = null;
		vibrationFX = null;
		revealFX = null;
		trumbleFX = null;
		arrowsDefenseEditor = null;
		titansShader = null;
		titansShaderEndScreen = null;
		transparentDiffuseShader = null;
		invisibilityMaterial = null;
		invisibilityMaterialDefenseEditor = null;
		defensesShader = null;
		mobileDiffuseShader = null;

		if (instance == this) {
			instance = null;
		}
	}

    void Awake ()
	{
		instance = this;

	}

	public void popupThisObject (GameObject obj, Vector3 initialScale) {

		// An existing iTween component is taken as a running tween, so repeated calls don't stack
		// animations.
		if (obj.GetComponent<iTween> () != null)
			return;

		ObjectID otherObjInfo = obj.GetComponent<ObjectID> ();
		if (otherObjInfo != null) {
			// 5 drones 12 DefBuilding 
			if (otherObjInfo.myID == (int)IdsObjectsEnum.Drone || otherObjInfo.myID == (int)IdsObjectsEnum.DeployableBuilding || otherObjInfo.myID == (int)IdsObjectsEnum.ArmedDeployableBuilding)
				return;
		}

		// iTween.ScaleFrom jumps to the given scale and animates back to the current one, so the
		// target is set to initialScale first. Example: (1,1,1) starts at (1,1.75,1) and springs
		// back over 0.8 seconds. Because time scale is ignored, it also plays while the game is
		// paused or slowed.
		obj.transform.localScale = initialScale;
		iTween.ScaleFrom (obj, iTween.Hash (
			"time", 0.8f, 
			"scale", new Vector3 (initialScale.x, initialScale.y * 1.75f, initialScale.z), 
			"easetype", iTween.EaseType.easeOutElastic,
			"ignoretimescale", true
		));
	}

	public void turnOnOffFlashingLastLeftSlot (bool isOn) {
		if (isOn) {
			// Transform.Find returns null when "mesh02" is missing, and .gameObject then throws.
			// The slot flash must keep that child.
			GridControl.instance.slotFlash.SetActive (true);
			GameObject flashying = GridControl.instance.slotFlash.transform.Find ("mesh02").gameObject;
			// The component is added only if absent, so calling with true again never gives the
			// flash two components.
			if (flashying.GetComponent<FlashMaterialComponent> () == null) {
				flashying.AddComponent<FlashMaterialComponent> ();
			}
		} else {
			GameObject flashying = GridControl.instance.slotFlash.transform.Find ("mesh02").gameObject;
			// Destroy removes the component at the end of the frame, while SetActive hides the
			// flash object at once.
			Destroy (flashying.GetComponent<FlashMaterialComponent> ());
			GridControl.instance.slotFlash.SetActive (false);
		}
	}
}
