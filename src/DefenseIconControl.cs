/*
 * Drives one icon in the defense editor's bottom panel. Init fills the icon with a turret's name,
 * remaining count, thumbnail and the level at which the turret unlocks; on the titan button it
 * only sets a titan count. A static field holds the one icon currently selected across all
 * instances. OnClick cancels the previous selection, checks alliance rank rights, starts a looping
 * scale pulse and asks whichever editor manager exists to begin deploying the turret. CancelAction
 * undoes the pulse and clears the manager's deploy state; the panel also calls it when a count
 * runs out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DefenseIconControl : MonoBehaviour
{
    /// <summary>
    /// The one selected icon shared by all instances, null when nothing is selected; OnDestroy
    /// clears it if this icon holds it, so no destroyed object stays referenced.
    /// </summary>
    public static DefenseIconControl CURRENT_DEFENSE_ICON = null;

    /// <summary>
    /// Set on the titan icon, which skips turret lookups, upgrade checks and the deploy start, and
    /// uses its own pulse scale.
    /// </summary>
    public bool titanIconButton;
    
    public Image icon;
    public Text defenseNameText;
    public Text numberText;

    public GameObject button;

    public GameObject selected;
    public GameObject upgradeRequired;
    public GameObject upgradeRequiredInfo;

    public Text upgradeRequiredText;

    /// <summary>
    /// Key of the turret shown here; the panel matches placed turrets against it when it adjusts
    /// counts.
    /// </summary>
    [HideInInspector]
    public string defenseName;
    private int _number;
    /// <summary>
    /// First defense building level whose allowance for this turret is positive; the
    /// upgrade-required text shows it.
    /// </summary>
    private int _unlockedAtLevel;
    private Coroutine _upgradeInfoRoutine;

    private void OnDestroy()
    {
        defenseNameText = null;
        numberText = null;
        button = null;

        selected = null;
        upgradeRequired = null;
        upgradeRequiredInfo = null;

        upgradeRequiredText = null;
        CleanUpUtils.CleanUp(ref icon);

        if (CURRENT_DEFENSE_ICON == this)
        {
            CURRENT_DEFENSE_ICON = null;
        }
    }

    /// <summary>
    /// Remaining count of this turret. Setting it writes the text and colors it red at zero or
    /// below, black otherwise; the button stays interactable in both cases. For example, setting 0
    /// after the last one is placed shows a red "0".
    /// </summary>
    public int number
    {
        get
        {
            return _number;
        }
        set
        {
            numberText.text = value.ToString();
            _number = value;

            if (_number <= 0)
            {
                button.GetComponent<Button>().interactable = true;
                numberText.color = Color.red;
            }
            else
            {
                button.GetComponent<Button>().interactable = true;
                numberText.color = Color.black;
            }
        }
    }

    /// <summary>
    /// Must run before any click: it fills name, count and thumbnail from the turret key and its
    /// allowance n.
    /// </summary>
    public void Init(string name, int n)
    {
        if (titanIconButton)
        {
            // The titan button shows the number of completed titans and returns before any turret
            // data is read, so name and n do not matter for it.
            numberText.text = PlayerManager.Instance.player.completedTitans.Keys.Count.ToString();
            return;
        }

        //search the level that need this turret
        for (int i = 1; i <= 9; i++)
        {
            // Levels 1 to 9 are scanned in order and the first positive allowance wins. If level 3
            // is the first to list the turret, the text names level 3; if no level does, the
            // earlier value (0 on a new icon) remains.
            if (GameDataManager.Instance.defenseBuildingData[i].turrets[name] > 0)
            {
                _unlockedAtLevel = i;
                break;
            }
        }

        // A zero allowance means the turret is locked at the current level: the icon is grayed
        // with the shared disabled material at full alpha, and the overlay names the unlocking
        // level.
        if(n <= 0)
        {
            upgradeRequired.SetActive(true);
            icon.material = SharedImagesManagerEx.Instance.disabledUI;
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 1.0f);
            upgradeRequiredText.text = string.Format(LocalizationManager.Instance.GetText("tid_defense_level_NUM_required"), _unlockedAtLevel.ToString());
        }
        else
        {
            upgradeRequired.SetActive(false);
        }

        selected.SetActive(false);

        defenseName = name;
        // Assigned through the property so the count text and its color update too.
        number = n;
        defenseNameText.text = LocalizationManager.Instance.GetText(GameDataManager.Instance.defensesDescritpionData[name].name);

        // The thumbnail path joins the turret key with the player's model suffix for it; a failed
        // load only logs and keeps the previous sprite.
        string pathToShowTurrets = "turrets/thumbs/" + defenseName + PlayerManager.Instance.player.GetModelSuffix(defenseName);
        Texture2D texture = GenericSingleton<CachingLoader>.Instance.Load<Texture2D>(pathToShowTurrets);

        if(texture != null)
        {
            // The sprite spans the whole texture with its pivot at bottom-left, and the Image is
            // then resized to the texture's pixel size.
            Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
            icon.sprite = newSprite;
            icon.SetNativeSize();
        }
        else
        {
            Debug.Log("Missing turrets/thumbs/" + defenseName);
        }
    }

    /// <summary>
    /// Stops the pulse and puts the button back at the base scale OnClick pulses from. It then
    /// clears the deploy flags on the normal editor manager if one exists, otherwise on the
    /// alliance one, so one of the two must be present.
    /// </summary>
    public void CancelAction()
    {
        iTween.Stop(button);
        if(!titanIconButton)
            button.transform.localScale = Vector3.one * 0.7165686f;
        else
            button.transform.localScale = Vector3.one;
        if (DefenseEditorManager.instance != null)
        {
            DefenseEditorManager.instance.deployingDefense = false;
            DefenseEditorManager.instance.deplyingTitan = new KeyValuePair<string, Titan>();
        }
        else
        {
            AllianceDefenseEditorManager.instance.deployingDefense = false;
            AllianceDefenseEditorManager.instance.deplyingTitan = new KeyValuePair<string, Titan>();
        }
        if(titanIconButton)
        {
            DefensesBottomPanel.instance.deployTitanTextObj.SetActive(false);
        }
            selected.SetActive(false);
    }

    /// <summary>
    /// Tapping the selected icon again deselects it; tapping another icon cancels the old selection
    /// first, so at most one icon pulses.
    /// </summary>
    public void OnClick()
    {
        if (CURRENT_DEFENSE_ICON != null)
        {
            if (CURRENT_DEFENSE_ICON == this)
            {
                CancelAction();
                CURRENT_DEFENSE_ICON = null;
                return;
            }
            else
            {
                CURRENT_DEFENSE_ICON.CancelAction();
                CURRENT_DEFENSE_ICON = null;
            }
        }

        // A locked turret only flashes the info overlay for 1.5 s and is not selected; any
        // previous selection has already been cancelled by this point.
        if(!titanIconButton && upgradeRequired.activeSelf)
        {
            if (_upgradeInfoRoutine != null)
                StopCoroutine(_upgradeInfoRoutine);
            upgradeRequiredInfo.SetActive(true);
            _upgradeInfoRoutine = StartCoroutine(TurnOfitPlease());
            return;
        }

        // In the alliance editor the player's rank must allow deploying titans or placing
        // defenses; otherwise an error click plays and nothing is selected.
        if (GridControl.instance.isDefenseEditor && GridControl.instance.isAllianceEditor)
        {
            if (titanIconButton)
            {
                AllianceRanksData myRankData = GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank];

                if (!myRankData.deploy)
                {
                    SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                    return;
                }
            }
            else
            {
                if (!GameDataManager.Instance.allianceData.ranks[MegaManagerAllianceDefense.myRank].defenses)
                {
                    SoundManager.instance.PlayClick(ButtonClicks.ERROR);
                    return;
                }
            }
        }

        CURRENT_DEFENSE_ICON = this;
		
        SoundManager.instance.PlayClick(ButtonClicks.NORMAL);

		// Makes the grid ignore the next tap, so this button press is not taken as a tap on the
		// grid.
		GlobalVariables.IGNORE_NEXT_TAP_ON_GRID = true;

        // The pulse loops ping-pong between the base scale and a slightly larger one every 0.2 s
        // (0.7165686 to 0.7365686 for turrets, 1 to 1.1 for titans) until CancelAction stops it.
        if (!titanIconButton)
            iTween.ScaleTo(button, iTween.Hash("scale", Vector3.one * 0.7365686f, "time", 0.2f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear));
        else
            iTween.ScaleTo(button, iTween.Hash("scale", Vector3.one * 1.1f, "time", 0.2f, "looptype", iTween.LoopType.pingPong, "easetype", iTween.EaseType.linear));

        selected.SetActive(true);

        // The titan button only becomes selected here; the deploy request below is made for
        // turrets only.
        if (titanIconButton)
            return;

        if (DefenseEditorManager.instance != null)
        {
            DefenseEditorManager.instance.initDeployOfThisDefense(defenseName);

        }
        else
        {
            AllianceDefenseEditorManager.instance.initDeployOfThisDefense(defenseName);
        }
    }

    /// <summary>
    /// Hides the upgrade info overlay 1.5 s after it was shown.
    /// </summary>
    IEnumerator TurnOfitPlease()
    {
        yield return new WaitForSeconds(1.5f);
        upgradeRequiredInfo.SetActive(false);
    }
}
