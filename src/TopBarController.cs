/*
 * Drives the game's top bar, which shows either the player's summary (name, icon, power, level
 * bar, resources) or a selected building's details or a plain text line, plus a PvP panel for an
 * opponent's loot. Other screens call the Show/Hide pairs to choose which panels are visible, and
 * the Set/Update methods pull fresh values from PlayerManager and GameDataManager into the labels.
 * SetPlayerInfo always ends by calling SetPlayerResources, so refreshing the player summary
 * refreshes the resources too. AnimateXP only prepares a target fill; Update then moves the
 * overlay bar toward it each frame and, after a level-up, fades the glow out.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class TopBarController : MonoBehaviour
{
	#region defining elements of TopBar

	public GameObject playerInfo;
	public BuildingInfo buildingInfo;
    public GameObject simpleObject;
	
	/// <summary>
	/// Remembered building selection; UpdateTopBar rebuilds the building panel only while this is
	/// non-null.
	/// </summary>
	public BuildingData currentBuilding;
	public PlayerBuilding currenetPlayerBuilding;

    public GotoGoalPopupButtonControl goalButton;
    public GameObject rankingbutton;
    public Text lblTrophies;
	
	public GameObject resourcesObject;
	public GameObject pvpObject;

	public Text lblPlayerName;
	public Text lblPower;
    public Image icoPlayer;
    
    public Text lblUranium;
	public Text lblTitanium;
	public Text lblCredits;
    public Text lblBlackCoins, lblSimpleInfo;
    public GameObject blackCoinsRoot;
    
    #region PVP

    public Button btnBackPvP;

    public Text pvpPlayerName;
    public Text lblpvpTrophies;
    public Text lblPvpUranium;
    public Text lblPvpTitanium;
    public Slider uraniumSlider;
    public Slider titaniumSlider;

    #endregion
    
    // new experience bar
    public Text lblPlayerlevel;
    public Image playerLevelBar;
    public Image newXPBar;
    public Image glow;
    public GameObject rootKongButton;

    /// <summary>
    /// XP animation state: written by AnimateXP, read and cleared by Update.
    /// </summary>
    bool animating;
    bool levelUp;
    float targetXP;
    #endregion

    /// <summary>
    /// One-shot back handler that takes priority over the default navigation in BackPressed; it is
    /// cleared after it runs and on every scene load.
    /// </summary>
    public Action primeryBackButtonAction;

    /// <summary>
    /// Drops the serialized references when the bar is destroyed; the image and button fields go
    /// through CleanUpUtils instead of a plain null assignment.
    /// </summary>
    void OnDestroy()
    {
        pvpPlayerName = null;
	    lblpvpTrophies = null;
	    lblPvpUranium = null;
	    lblPvpTitanium = null;
	    lblUranium = null;
	    lblTitanium = null;
	    lblCredits = null;
	    lblBlackCoins = null;
	    lblSimpleInfo = null;
	
	    playerInfo= null;
	    buildingInfo= null;
	    simpleObject= null;
	
	    currentBuilding= null;
	    currenetPlayerBuilding= null;
	
	    goalButton= null;
	    rankingbutton= null;
	    lblTrophies= null;
	
	    resourcesObject= null;
	    pvpObject= null;
	
	    lblPlayerName= null;
	    lblPower= null;
	    blackCoinsRoot= null;
        
        CleanUpUtils.CleanUp(ref btnBackPvP);
	    CleanUpUtils.CleanUp(ref icoPlayer);
	    CleanUpUtils.CleanUp(ref playerLevelBar);
	    CleanUpUtils.CleanUp(ref newXPBar);
	    CleanUpUtils.CleanUp(ref glow);
    }

    void OnLevelWasLoaded(int level)
    {
        // Clears any back handler left over from the previous scene, so BackPressed can't invoke
        // it there.
        primeryBackButtonAction = null;

        if (Application.loadedLevelName == "MainMenuScene")
        {
            // Gives the Kongregate button a width of 110 in the main menu and collapses it to zero
            // width in every other scene; the height is kept.
            rootKongButton.GetComponent<RectTransform>().sizeDelta = new Vector2(110, rootKongButton.GetComponent<RectTransform>().sizeDelta.y);
        }
        else
        {
            rootKongButton.GetComponent<RectTransform>().sizeDelta = new Vector2(0, rootKongButton.GetComponent<RectTransform>().sizeDelta.y);
        }

    }


	public void ShowPVP(){

		pvpObject.gameObject.SetActive(true);
	}
	
	public void HidePVP(){
		
		pvpObject.gameObject.SetActive(false);
	
	}
	public void ShowPlayerInfo(bool showButtons=true){

		playerInfo.gameObject.SetActive(true);
        // The goal and ranking buttons stay hidden while a battle tutorial is running
        // (activeBattleTutorial is non-zero), even when showButtons is true.
        goalButton.gameObject.SetActive(showButtons && (TutorialManager.instance.activeBattleTutorial == 0));
        rankingbutton.SetActive(showButtons && (TutorialManager.instance.activeBattleTutorial == 0));
	}
	
	public void HidePlayerInfo() {
        playerInfo.gameObject.SetActive(false);
	}
	
	public void ShowBuildingInfo() {
        buildingInfo.gameObject.SetActive(true);
	}
	
	public void HideBuildingInfo() {
        buildingInfo.gameObject.SetActive(false);
	}
	
    public void ShowSimpleInfo(string simpleInfo)
    {
        lblSimpleInfo.text = simpleInfo;
        // Clears the building selection so a later UpdateTopBar won't bring the building panel
        // back over the text.
        currentBuilding = null;
        simpleObject.gameObject.SetActive(true);
    }

    public void HideSimpleInfo()
    {
        simpleObject.gameObject.SetActive(false);
    }

    public void HideLeftInfo()
    {
        HidePlayerInfo();
        HideBuildingInfo();
        HideSimpleInfo();

        HidePVP();
    }

	public void ShowResources(){
        // Refreshes every label before the panel becomes visible, so stale values never show.
        SetPlayerInfo();
		resourcesObject.gameObject.SetActive(true);
	}
	
	public void HideResources(){
        resourcesObject.gameObject.SetActive(false);
	}
	
	public void HideRightInfo(){

		HideResources();

	}

	public void SetPVPInfo(string playerName, int trophies, int uranium, int titanium){

		pvpPlayerName.text = playerName;
		lblPvpUranium.text = uranium.ToString();
		lblPvpTitanium.text = titanium.ToString();
		lblpvpTrophies.text = trophies.ToString();
	}

	/*
	 * setting resources
	 */
	public void SetPlayerResources(){

		
		lblUranium.text = PlayerManager.Instance.player.GetUranium().ToString();
		
		
		lblTitanium.text = PlayerManager.Instance.player.GetTitanium().ToString();
		
		
		lblCredits.text = PlayerManager.Instance.player.GetCredits().ToString();

		// The black coins group is hidden on every resource refresh.
		blackCoinsRoot.gameObject.SetActive(false);

		if (uraniumSlider != null) {
			// The slider range is 0 to 1.23 and the value is offset by 0.23, so an empty store
			// still shows a sliver. For example, 500 of 1000 uranium gives 0.73 of 1.23, about 59%
			// filled, and a full store fills the slider.
			uraniumSlider.maxValue = 1 + (0.23f);
			uraniumSlider.value = 0.23f + (float)PlayerManager.Instance.player.GetUranium() / (float)PlayerManager.Instance.player.GetMaximumUraniumStorage();
		}
		
		if (titaniumSlider != null) {
			titaniumSlider.maxValue = 1 + (0.23f);
			titaniumSlider.value = 0.23f + (float)PlayerManager.Instance.player.GetTitanium() / (float)PlayerManager.Instance.player.GetMaximumTitaniumStorage();
		}
    }

    /// <summary>
    /// The arguments come titanium first, then uranium; the labels are set from them directly
    /// without touching PlayerManager or the sliders.
    /// </summary>
    public void OverridePlayerResources(int t, int u)
    {
        lblUranium.text = u.ToString();
		
		lblTitanium.text = t.ToString();
    }

    public void OverrideTrophies(int trophies)
    {
        lblpvpTrophies.text = trophies.ToString();
    }

    public void UpdatePlayerIcon()
    {
        icoPlayer.sprite = SharedImagesManagerEx.Instance.GetPlayerIcon(PlayerManager.Instance.player.playerAllianceIcon);
    }

    public void SetPlayerInfo()
    {
        // Falls back to "Player " followed by the connection user id when no alliance name is set.
        lblPlayerName.text = string.IsNullOrEmpty(PlayerManager.Instance.player.playerAllianceName) ? "Player " + ConnectionManager.userID : PlayerManager.Instance.player.playerAllianceName;
        
        UpdatePlayerIcon();
		
        lblPower.text = PlayerManager.Instance.player.totalPower.ToString();

        #region new player level bar
        int pLevel = PlayerManager.Instance.player.Level;
        
        // crash fix for negative level index
        if (pLevel < 1) pLevel = 1;

        // player level
        lblPlayerlevel.text = pLevel.ToString();

        // Fill is the progress within the current level. For example, with PreviousLevelXP 100,
        // playerXp[level].xp 300 and xp 200, the bar is (200-100)/(300-100) = 0.5.
        float fullFill = GameDataManager.Instance.playerXp[pLevel].xp - PlayerManager.Instance.player.PreviousLevelXP;
        float curFill = PlayerManager.Instance.player.xp - PlayerManager.Instance.player.PreviousLevelXP;
        playerLevelBar.fillAmount = curFill / fullFill;

        // Resets any XP animation overlay and glow left over from an earlier AnimateXP call.
        glow.gameObject.SetActive(false);
        newXPBar.gameObject.SetActive(false);
        #endregion

        SetPlayerResources();
    }

    // animate the xp bar towards the player's xp plus the given value
    public void AnimateXP(int value)
    {
        // The label shows the level reached after adding value, before PlayerManager itself
        // changes.
        int newLevel = PlayerManager.Instance.player.GetLevelWithhAddValue(value);

        lblPlayerlevel.text = newLevel.ToString();
        
        levelUp = PlayerManager.Instance.player.Level < newLevel;

        // The overlay starts from the current fill and grows from there, so only the gained part
        // appears to move.
        newXPBar.fillAmount = playerLevelBar.fillAmount;
        newXPBar.gameObject.SetActive(true);

        if (levelUp)
        {
            // no slider animate cause level up
            targetXP = 1;
        }
        else
        {
            // value in animation
            float fullFill = GameDataManager.Instance.playerXp[newLevel].xp - PlayerManager.Instance.player.GetPreviousLevelXPWithAddValue(value);
            float curFill = PlayerManager.Instance.player.xp + value - PlayerManager.Instance.player.GetPreviousLevelXPWithAddValue(value);
            targetXP = curFill / fullFill;
        }
        // Update picks this up on the next frame and clears it once the target is reached.
        animating = true;
    }

    public void SetBuildingInfo(BuildingData building, PlayerBuilding playerBuilding)
    {
        Debug.Log("Set Building Info " + playerBuilding);

        currentBuilding = building;
        currenetPlayerBuilding = playerBuilding;
        // With a null building, the panel is still shown but keeps whatever contents it had
        // before.
        if (building != null)
        {
            buildingInfo.SetInfo(building, playerBuilding);
        }
        ActivateBuildingInfo();
    }

    public void ActivateBuildingInfo()
    {
        Debug.Log("Activate");
        HidePlayerInfo();
        ShowBuildingInfo();

        // Also makes the whole top bar active in case it was hidden.
        gameObject.SetActive(true);
    }

    public void ShowShop()
    {
        PopupManager.Instance.ShowPopupStore(null, null);
    }

    public void TurnOnOffBuildingInfo(bool isOn)
    {
        buildingInfo.gameObject.SetActive(isOn);
    }

    public void DeactivateBuildingInfo()
    {
		currentBuilding = null;
        // Empties the panel before hiding it, and clears the selection so UpdateTopBar won't
        // rebuild it.
        buildingInfo.Empty();
        HideBuildingInfo();
    }

    public void UpdateTopBar()
	{
	
		if (currentBuilding != null)
		{
			// Rebuilds from the stored player building's own data when there is one, so it reflects
			// any change to that building since it was selected.
			SetBuildingInfo(currenetPlayerBuilding != null ? currenetPlayerBuilding.buildingData : currentBuilding, currenetPlayerBuilding);
		}

		SetPlayerResources();
		SetPlayerInfo();
		
	}
	
	public void UpdateTrophies(bool show)
	{
		/*
		 * trophies
		 */
		lblTrophies.text = PlayerManager.Instance.player.trophies.ToString();

		PlayerBuilding defenseBuilding = PlayerManager.Instance.player.GetBuildingByBuildingType(BuildingType.DEFENSE);
		rankingbutton.gameObject.SetActive(show && (TutorialManager.instance.activeBattleTutorial == 0));
		
	}
	
	public void BackPressed(){

        // Any back press cancels the pending go-to-map-after-login flag.
        if (TutorialManager.AFTER_LOGIN_GO_TO_MAP)
        {
            TutorialManager.AFTER_LOGIN_GO_TO_MAP = false;
        }

        // The fallbacks are checked in order: the one-shot handler (the only branch that plays the
        // back click), the alliance manager when one exists, the caller panel when there is no
        // main menu controller, and otherwise the main menu's home.
        if (primeryBackButtonAction != null)
        {
            primeryBackButtonAction();
            primeryBackButtonAction = null;

            SoundManager.instance.PlayClick(ButtonClicks.BACK);
        }
        else if(MegaManagerAlliance.Instance != null)
        {
            MegaManagerAlliance.Instance.controller.GoToMainMenuPressed();
        }
        else if (MegaManager.Instance.callerPanel != null && MainMenuController.Instance == null)
        {
            MegaManager.Instance.callerPanel.HomePressed();
        }
        else
        {
            MainMenuController.Instance.HomePressed();
        }
	}

    public void PVPBackPressed()
    {
        MegaManagerBattle.instance.PvPBackButtonPressed();
	}
	
	public void PilotPressed(){

        PopupManager.Instance.ShowPopupProfile();
	}

    public void GoToRankings()
    {
        MainMenuController.Instance.GoToRankings();
    }

    #region XPAnimation

    void Update()
    {
        if (animating)
        {
            // MoveTowards advances at most Time.deltaTime per frame, so a full bar takes about one
            // second. It lands exactly on the target, which is what lets the equality check below
            // end the animation.
            newXPBar.fillAmount = Mathf.MoveTowards(newXPBar.fillAmount, targetXP, Time.deltaTime);
            if (newXPBar.fillAmount == targetXP)
            {
                animating = false;
                newXPBar.gameObject.SetActive(true);
                if (levelUp)
                {
                    glow.gameObject.SetActive(true);
                    // Fades the glow out over one second and calls GlowFaded when done, which
                    // hides it again.
                    StartCoroutine(glow.GetComponent<CanvasGroupFader>().StartFade(1f, 0, 1f, 0, GlowFaded));
                }
            }
        }
    }

    public void GlowFaded()
    {
        glow.gameObject.SetActive(false);
    }

    public void KongPressed()
    {
        Debug.Log("Kong Pressed: " + TutorialManager.instance.active);
        // Opening the Kongregate window is ignored while any tutorial is active.
        if (!TutorialManager.instance.active)
        {
            Debug.Log("Kong Pressed Inside");
            
            KongregateAPI kongregate = KongregateAPI.GetAPI();
            kongregate.Mobile.OpenKongregateWindow();
        }
    }

    #endregion

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
