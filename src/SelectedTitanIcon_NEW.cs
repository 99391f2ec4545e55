/*
 * Shows one titan chosen for a team as a slot with a 3D preview model. Init stores the titan and
 * its paired popup icon and makes the cache key unique to this slot. CreatTitanObj loads the model
 * through the caching loader under that key, parents it to titanPlace and makes it inert for
 * display. Pressing the slot hands the titan, this slot and the paired icon to
 * SelectTeamPopupControl_NEW.instance. CleanupTitan gives the model back to the loader by its uri
 * and key; it runs before each load and on destroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SelectedTitanIcon_NEW : MonoBehaviour
{
    [HideInInspector]
    public bool occupied;

    [HideInInspector]
    public bool sorted;

    public GameObject emptyTextObj;

    public GameObject levelTextObj;

    public Text textLevelNumber;

    public Transform titanPlace;

    public Image pilotFrame;

    public Image pilotIcon;

    public Slider armorProgressBar;

    public Image filledPlace;

    public Image emptyPlace;

    public GameObject closeBtn;

    public GameObject titanObj;

    private Titan _myTitan;

    public TitanSelectTeamPopupControl_NEW _myCorrespondingTitanSelectIcon;

    /// <summary>
    /// Default key until Init appends the GameObject instance ID; an ID of -1234, for example,
    /// gives "SelectedTitanIcon-1234".
    /// </summary>
    private string IKey = "SelectedTitanIcon";

    private string titanObjUri;

    private void OnDestroy()
    {
        this.emptyTextObj = null;
        this.levelTextObj = null;
        this.textLevelNumber = null;
        this.titanPlace = null;
        this.armorProgressBar = null;
        this.closeBtn = null;
        this.CleanupTitan();
        this.titanObj = null;
        this._myTitan = null;
        this._myCorrespondingTitanSelectIcon = null;
        CleanUpUtils.CleanUp<Image>(ref this.filledPlace);
        CleanUpUtils.CleanUp<Image>(ref this.emptyPlace);
        CleanUpUtils.CleanUp<Image>(ref this.pilotFrame);
        CleanUpUtils.CleanUp<Image>(ref this.pilotIcon);
        // titanObj is already null here, so this call only resets titanObjUri.
        this.CleanupTitan();
    }

    public void CleanupTitan()
    {
        if (this.titanObj != null && GenericSingleton<CachingLoader>.Instance != null)
        {
            // The model is released by the uri it was loaded under plus this slot's key; the last
            // flag is true whenever IKey is non-empty.
            GenericSingleton<CachingLoader>.Instance.Destroy(this.titanObjUri, this.IKey, null, false, false, !string.IsNullOrEmpty(this.IKey));
            this.titanObj = null;
            this.titanObjUri = string.Empty;
        }
        // The uri is cleared even when nothing was released, for example when the loader singleton
        // is gone.
        this.titanObjUri = string.Empty;
    }

    public void Init(Titan t, TitanSelectTeamPopupControl_NEW c)
    {
        this._myTitan = t;
        this._myCorrespondingTitanSelectIcon = c;
        this.IKey = "SelectedTitanIcon" + base.gameObject.GetInstanceID();
    }

    public void CleanTitan()
    {
        // An empty slot with no titan ignores the request.
        if (this._myTitan != null)
        {
            SelectTeamPopupControl_NEW.instance.SelectedTitanPressed(this._myTitan, this, this._myCorrespondingTitanSelectIcon);
        }
    }

	/// <summary>
	/// Gives every material on each child mesh renderer the popup shader and a white tint. It skips
	/// renderers whose first material uses Unlit/Transparent and the shield and range-plane clones.
	/// </summary>
	private void SetTheShader (Transform t){
		MeshRenderer[] meshArray = t.GetComponentsInChildren<MeshRenderer> ();
		for (int index1 = 0; index1 < meshArray.Length; ++index1) {
			if (!(meshArray [index1].material.shader.name == "Unlit/Transparent")) {
				if (!(meshArray [index1].gameObject.name == "Tank_Skill_Shield(Clone)")) {
					if (!(meshArray [index1].gameObject.name == "RangePlane(Clone)")) {
						for (int index2 = 0; index2 < meshArray [index1].materials.Length; ++index2) {
							meshArray [index1].materials [index2].shader = SharedImagesManagerEx.Instance.titansPopupShader;
							meshArray [index1].materials [index2].color = Color.white;
						}
					}
				}
			}
		}
	}

    public void InstantiateTitan(Titan t)
    {
        // The previous model is released first, while titanObjUri still names it, because the load
        // below overwrites that uri.
        this.CleanupTitan();
        Utils.InstantiateTitan(null, t.titanData, out this.titanObj, out this.titanObjUri, this.IKey, null);
    }

    public GameObject CreatTitanObj(Titan t)
    {
        // The class sets the display scale of titanPlace: 76 for tanks, 74 for ranged, 70 for
        // support and healers.
        switch (t.titanClass)
        {
            case TitanClass.TANK:
                this.InstantiateTitan(t);
                this.titanPlace.localScale = Vector3.one * 76f;
                break;
            case TitanClass.RANGED:
                this.InstantiateTitan(t);
                this.titanPlace.localScale = Vector3.one * 74f;
                break;
            case TitanClass.SUPPORT:
                this.InstantiateTitan(t);
                this.titanPlace.localScale = Vector3.one * 70f;
                break;
            case TitanClass.HEALER:
                this.InstantiateTitan(t);
                this.titanPlace.localScale = Vector3.one * 70f;
                break;
        }
        PlayerPilot pilot = t.pilot;
        Mech component = this.titanObj.GetComponent<Mech>();
        component.Generate_Mech_Structure(t.titanClass);
        this.SetTheShader(this.titanObj.transform);
        this.titanObj.transform.SetParent(this.titanPlace);
        // The model's local scale is reset to one, so titanPlace's scale alone sizes it.
        this.titanObj.transform.localScale = Vector3.one;
        this.titanObj.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
        this.titanObj.transform.localPosition = Vector3.zero;
        // Every script on the model is disabled, and then the two named colliders, so the preview
        // runs no game logic and takes no hits.
        MonoBehaviour[] componentsInChildren = this.titanObj.GetComponentsInChildren<MonoBehaviour>();
        for (int i = 0; i < componentsInChildren.Length; i++)
        {
            componentsInChildren[i].enabled = false;
        }
        this.titanObj.transform.Find("mesh").GetComponent<Collider>().enabled = false;
        this.titanObj.transform.Find("GameObject").GetComponent<Collider>().enabled = false;
        // After the zeroed rotation, this turns the model 180 degrees about its vertical axis.
        this.titanObj.transform.Rotate(0f, 180f, 0f);
        {
            // Each particle system stops emitting and its GameObject is destroyed, which removes
            // effects from the preview.
            ParticleSystem[] componentsInChildren2 = this.titanObj.transform.GetComponentsInChildren<ParticleSystem>();
            for (int k = 0; k < componentsInChildren2.Length; k++)
            {
                componentsInChildren2[k].enableEmission = false;
                UnityEngine.Object.Destroy(componentsInChildren2[k].gameObject);
            }
            return this.titanObj;
        }
    }

    public void SelectedTitanPressed()
    {
        // Unlike CleanTitan, this forwards the press even when no titan is set.
        SelectTeamPopupControl_NEW.instance.SelectedTitanPressed(this._myTitan, this, this._myCorrespondingTitanSelectIcon);
    }

    public Titan GetTitan()
    {
        return this._myTitan;
    }

    public TitanSelectTeamPopupControl_NEW GetTitanSelectControl()
    {
        return this._myCorrespondingTitanSelectIcon;
    }
}
