/*
 * Keeps one persistent instance that owns a canvas of pre-placed popup panels, and opens and
 * closes them for the rest of the game. Most Show methods follow the same order. CheckCurrentPopup
 * first closes every popup registered in currentPopup. Then a backdrop (back or backSmall) is
 * switched on, the canvas and the panel are activated, the panel's own component is initialised
 * with the caller's data and callbacks, and the panel is appended to currentPopup. Several Show
 * methods skip the closing step or the registering step, so they stack over whatever is open or
 * are left alone by later cleanup. Piece tooltips are tracked separately, by position, in
 * openedPieceTooltips.
 */
using System;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;


public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake and cleared by OnDestroy only when it still points at the instance being
    /// destroyed, so a newer instance's reference is not wiped.
    /// </summary>
    private static PopupManager _instance;

    public static PopupManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Parent of every popup panel. Each Show method switches it on, and ClosePopup or
    /// ClosePopupPieceTooltip switch it off again.
    /// </summary>
    public Canvas canvas;
    public ShowOfTooltip showOffTooltip;
    public RectTransform fullVictoryTooltip;
    /// <summary>
    /// Backdrop shown behind popups such as the store and building upgrade. backSmall serves the
    /// alert, choice, yes/no and alliance member dialogs, and ClosePopup turns both off.
    /// </summary>
    public GameObject back;
    public GameObject backSmall;
    public RectTransform popupNoResources;
    public RectTransform popupBuildingUpgrade;
    public RectTransform popupYesNo;
    public RectTransform popupAlert;
    public RectTransform popupBuildingClosed;
    public RectTransform popupStore;
    public RectTransform popupChoice;
    public RectTransform popupUnlocked;
    public RectTransform popupPieceTolltip;
    public RectTransform popupPieceTolltip02;
    public RectTransform popupCreateProfile;
    public RectTransform popupAllianceCreated;
    public RectTransform popupInvitePlayer;
    public RectTransform popupPlayerKicked;
    public RectTransform popupPlayerPromoted;
    public RectTransform popupGitsClaim;
    public RectTransform popupAllianceWarsTips;
    /// <summary>
    /// Prefab holder loaded on demand through CachingLoader, unlike the RectTransform panels that
    /// already sit under the canvas.
    /// </summary>
    public GameObjectHolder popupAllianceWarsRewardPrefabRef;
    public RectTransform popupProfile;
    public RectTransform popupPilotUnlocked;
    public RectTransform popupSendMessage;
    public RectTransform popupResourcesModule;
    public RectTransform popupItemsShow;
    public RectTransform popupSpeedUp;
    public RectTransform popupLevelUpRewards;
    public RectTransform popupCelebration;
    public RectTransform popupPilotCelebration;
    public RectTransform popupArtifactCelebration;
    public RectTransform popupRate;
    public RectTransform popupOffer;

    /// <summary>
    /// Popups that CheckCurrentPopup closes before the next registered popup opens. Only
    /// CheckCurrentPopup removes entries. The same panel can appear twice if it is shown twice with
    /// no CheckCurrentPopup in between, which ShowPopupOffer allows.
    /// </summary>
    public List<RectTransform> currentPopup = new List<RectTransform>();
    /// <summary>
    /// Positions of the open piece tooltips, with one entry per ShowPieceTooltipPopup call.
    /// ClosePopupPieceTooltip hides the canvas once this list is empty.
    /// </summary>
    public List<string> openedPieceTooltips = new List<string>();

    static Dictionary<string, int> ly;

    /// <summary>
    /// Releases the serialized references and the popup list, then clears the singleton only if it
    /// is this instance.
    /// </summary>
    void OnDestroy()
    {
        canvas = null;
        back = null;
        backSmall = null;
        popupNoResources = null;
        popupBuildingUpgrade = null;
        popupYesNo = null;
        popupAlert = null;
        popupBuildingClosed = null;
        popupStore = null;
        popupChoice = null;
        popupUnlocked = null;
        popupPieceTolltip = null;
        popupPieceTolltip02 = null;
        popupCreateProfile = null;
        popupAllianceCreated = null;
        popupInvitePlayer = null;
        popupPlayerKicked = null;
        popupPlayerPromoted = null;
        popupGitsClaim = null;
        popupAllianceWarsTips = null;
        popupProfile = null;
        popupPilotUnlocked = null;
        popupSendMessage = null;
        popupResourcesModule = null;
        popupItemsShow = null;
        popupSpeedUp = null;
        popupLevelUpRewards = null;
        popupCelebration = null;
        popupPilotCelebration = null;
        popupArtifactCelebration = null;
        popupRate = null;
        popupOffer = null;
        popupAllianceWarsRewardPrefabRef = null;


        CleanUpUtils.CleanUp(ref currentPopup);

        if (_instance == this)
        {
            _instance = null;
        }
    }

    /// <summary>
    /// Registers this component as the singleton unconditionally, so a second PopupManager's Awake
    /// replaces the first. Every serialized reference used below must be assigned, or a SetActive
    /// call throws and the remaining panels keep their scene state.
    /// </summary>
    void Awake()
    {
        _instance = this;

        // Keeps the manager alive across scene loads, so the panels and the list of open ones
        // outlive the scene that opened them.
        DontDestroyOnLoad(this);

        // Starting with everything hidden lets each Show method turn on only its own panel and
        // backdrop.
        canvas.gameObject.SetActive(false);
        showOffTooltip.gameObject.SetActive(false);
        fullVictoryTooltip.gameObject.SetActive(false);
        popupNoResources.gameObject.SetActive(false);
        popupBuildingUpgrade.gameObject.SetActive(false);
        popupYesNo.gameObject.SetActive(false);
        popupAlert.gameObject.SetActive(false);
        popupStore.gameObject.SetActive(false);
        popupChoice.gameObject.SetActive(false);
        popupUnlocked.gameObject.SetActive(false);
        popupPieceTolltip.gameObject.SetActive(false);
        popupPieceTolltip02.gameObject.SetActive(false);
        popupCreateProfile.gameObject.SetActive(false);
        popupAllianceCreated.gameObject.SetActive(false);
        popupInvitePlayer.gameObject.SetActive(false);
        popupPlayerKicked.gameObject.SetActive(false);
        popupPlayerPromoted.gameObject.SetActive(false);
        popupGitsClaim.gameObject.SetActive(false);
        popupAllianceWarsTips.gameObject.SetActive(false);
        popupProfile.gameObject.SetActive(false);
        popupPilotUnlocked.gameObject.SetActive(false);
        popupSendMessage.gameObject.SetActive(false);
        popupResourcesModule.gameObject.SetActive(false);
        popupItemsShow.gameObject.SetActive(false);
        popupSpeedUp.gameObject.SetActive(false);
        popupLevelUpRewards.gameObject.SetActive(false);
        popupCelebration.gameObject.SetActive(false);
        popupPilotCelebration.gameObject.SetActive(false);
        popupArtifactCelebration.gameObject.SetActive(false);
        popupRate.gameObject.SetActive(false);
        popupOffer.gameObject.SetActive(false);
        back.SetActive(false);
        backSmall.SetActive(false);
    }

    /// <summary>
    /// Opens over whatever is already showing, since there is no CheckCurrentPopup call, yet it
    /// still registers so a later CheckCurrentPopup closes it.
    /// </summary>
    public void ShowPopupOffer(OfferTypes offerType, string key, JSONClass data, int startTs, object additinalData)
    {
        canvas.gameObject.SetActive(true);
        popupOffer.gameObject.SetActive(true);   

        popupOffer.GetComponent<OfferInStore>().Init(offerType, key, data, startTs, additinalData);
        currentPopup.Add(popupOffer);
    }

    /// <summary>
    /// The rate, level-up, speed-up, items and resources popups neither close the current popups
    /// nor register themselves, so CheckCurrentPopup leaves them open.
    /// </summary>
    public void ShowRatePopup()
    {
        canvas.gameObject.SetActive(true);
        popupRate.gameObject.SetActive(true);

        popupRate.GetComponent<RatePopup>().Init();
    }

    public void ShowLevelUpReward(int level, int much, Action callback)
    {
        canvas.gameObject.SetActive(true);
        popupLevelUpRewards.gameObject.SetActive(true);

        popupLevelUpRewards.GetComponent<PopupLevelUpRewards>().Init(level, much, callback);
    }

    public void ShowSpeedUp(SpeedUpType type, Action callback, int ts, int totalTime, Action unConditionalCallback = null)
    {
        canvas.gameObject.SetActive(true);
        popupSpeedUp.gameObject.SetActive(true);

        popupSpeedUp.GetComponent<PopupSpeedUpItems>().Init(type, callback, ts, totalTime, unConditionalCallback);
    }

    public void ShowItemsShow(PVPResultData data, RewardType rewardType,
        List<PlayerTitanPart> pieces, List<Artifact> artifacts, List<KeyValuePair<string, int>> pilots, int[] resources,
        string hash, bool claimed)
    {
        canvas.gameObject.SetActive(true);
        popupItemsShow.gameObject.SetActive(true);

        popupItemsShow.GetComponent<PopupItemsShow>().Init(data, rewardType, pieces, artifacts, pilots, resources, hash, claimed);
    }

    public void ShowResourcesModule(IResourcesModuleHooked hooked)
    {
        canvas.gameObject.SetActive(true);
        popupResourcesModule.gameObject.SetActive(true);

        popupResourcesModule.GetComponent<PopupResourcesModule>().Init(hooked);
    }

    /// <summary>
    /// The alert and choice dialogs are hidden directly, not through ClosePopup. No PopupClosed
    /// notification is sent, and their entries stay in currentPopup until the next
    /// CheckCurrentPopup.
    /// </summary>
    public void ShowSendMessage(JSONClass player, JSONClass alliance = null)
    {
        popupChoice.gameObject.SetActive(false);
        popupAlert.gameObject.SetActive(false);
        canvas.gameObject.SetActive(true);
        popupSendMessage.gameObject.SetActive(true);

        popupSendMessage.GetComponent<PopupSendMessage>().Init(player, alliance);
    }

    public void ShowFullVictoryTooltip()
    {
        canvas.gameObject.SetActive(true);
        fullVictoryTooltip.gameObject.SetActive(true);
    }

    /// <summary>
    /// Hides the alert and choice dialogs directly, as ShowSendMessage does, and does not register
    /// the tooltip. ClosePopup hides it only when it also closes the canvas.
    /// </summary>
    public void ShowOffTooltip(int player, int playerIcon)
    {
        popupChoice.gameObject.SetActive(false);
        popupAlert.gameObject.SetActive(false);
        canvas.gameObject.SetActive(true);
        showOffTooltip.gameObject.SetActive(true);

        showOffTooltip.Init(player, playerIcon);
    }

    /// <summary>
    /// No backdrop is set here, so whether one shows depends on what the preceding ClosePopup calls
    /// left behind.
    /// </summary>
    public void ShowPopupPilotUnlocked(string pilot)
    {
        CheckCurrentPopup();
        canvas.gameObject.SetActive(true);
        popupPilotUnlocked.gameObject.SetActive(true);

        popupPilotUnlocked.GetComponent<PopupPilotUnlocked>().Init(pilot);
        currentPopup.Add(popupPilotUnlocked);
    }

    /// <summary>
    /// Creates the reward panel through CachingLoader instead of using a scene panel, parents it
    /// under the canvas and passes OnPopupAllianceWarsRewardsDestroy as its callback.
    /// </summary>
    public void ShowPopupAllianceWarsRewards(int warId, int allianceId)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);

        GameObject obj = CachingLoader.Instance.Load(popupAllianceWarsRewardPrefabRef);
        // Assigning transform.parent keeps the object's world position instead of resetting it to
        // the canvas's local origin.
        obj.transform.parent = canvas.transform;
        obj.SetActive(true);

        obj.GetComponent<PopupAllianceWarsRewards>().
            Init(warId, allianceId, OnPopupAllianceWarsRewardsDestroy);

        // Registered as a RectTransform, so CheckCurrentPopup only deactivates this instance
        // through ClosePopup. It is destroyed only through the callback.
        currentPopup.Add(obj.GetComponent<RectTransform>());
    }

    void OnPopupAllianceWarsRewardsDestroy()
    {
        // Destroys through the same holder the panel was loaded from, passing true as the second
        // argument.
        CachingLoader.Instance.Destroy(popupAllianceWarsRewardPrefabRef, true);
    }

    public void ShowPopupAllianceWarsTips()
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupAllianceWarsTips.gameObject.SetActive(true);

        popupAllianceWarsTips.GetComponent<PopupAllianceWarsTips>().Init();
        currentPopup.Add(popupAllianceWarsTips);
    }

    public void ShowPopupClaimGifts(JSONArray pieces, JSONClass artifacts, JSONClass resources, string hash)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupGitsClaim.gameObject.SetActive(true);
        // The JSON data and hash go to the panel's component unchanged, and this manager does not
        // read them.
        popupGitsClaim.GetComponent<PopupGiftsClaim>().Init(pieces, artifacts, resources, hash);
        currentPopup.Add(popupGitsClaim);
    }

    ///////////////////////////
    //  ALLIANCE
    ///////////////////////////

    public void ShowPopupPlayerPromoted(string name, int icon, int rank)
    {
        // The alliance member dialogs use backSmall and leave back alone. back is already off if
        // the preceding CheckCurrentPopup closed anything.
        CheckCurrentPopup();
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupPlayerPromoted.gameObject.SetActive(true);

        popupPlayerPromoted.GetComponent<PopupPlayerPromoted>().Init(name, icon, rank);
        currentPopup.Add(popupPlayerPromoted);
    }

    public void ShowPopupPlayerKicked(string name, int icon)
    {
        CheckCurrentPopup();
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupPlayerKicked.gameObject.SetActive(true);

        popupPlayerKicked.GetComponent<PopupPlayerKicked>().Init(name, icon);
        currentPopup.Add(popupPlayerKicked);
    }

    public void ShowPopupInvitePlayer(string playerName = "")
    {
        CheckCurrentPopup();
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupInvitePlayer.gameObject.SetActive(true);

        popupInvitePlayer.GetComponent<PopupInvitePlayer>().Init(playerName);
        currentPopup.Add(popupInvitePlayer);
    }

    public void ShowPopupAllianceCreated(AllianceCreateData acd)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupAllianceCreated.gameObject.SetActive(true);

        popupAllianceCreated.GetComponent<PopupAllianceCreated>().Init(acd);
        currentPopup.Add(popupAllianceCreated);
    }

    public void ShowPopupCreateProfile(Action<bool> callback)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupCreateProfile.gameObject.SetActive(true);

        popupCreateProfile.GetComponent<PopupCreateProfile>().Init(callback);
        currentPopup.Add(popupCreateProfile);
    }

    public void ShowPopupNoResources(int t, int u, Action callback, Action callbackOnClose = null)
    {
        CheckCurrentPopup();
        // Turning back off explicitly means only the small backdrop shows, even when
        // CheckCurrentPopup had nothing to close and back was still on.
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupNoResources.gameObject.SetActive(true);

        popupNoResources.GetComponent<PopupNoResources>().Init(t, u, callback, callbackOnClose);
        currentPopup.Add(popupNoResources);
    }

    /// <summary>
    /// The credit amount c is not used. The store opens with no purchase callback, and the given
    /// callback becomes its close callback. back is switched on first, so it still shows if
    /// ShowPopupStore returns early because the store is already open.
    /// </summary>
    public void ShowPopupNoCredits(int c, Action callback = null)
    {
        back.SetActive(true);
        ShowPopupStore(null, callback);
    }

    public void ShowPopupBuildingUpgrade(MenuPanelController caller, BuildingType type)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupBuildingUpgrade.gameObject.SetActive(true);

        popupBuildingUpgrade.GetComponent<PopupBuildingUpgrade>().Init(caller, type);
        currentPopup.Add(popupBuildingUpgrade);
    }

    public void ShowYesNoPopup(string title, string description, Action<bool> callback, float timeOut = 0.0f)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupYesNo.gameObject.SetActive(true);

        popupYesNo.GetComponent<PopupYesNo>().Init(title, description, callback, timeOut);
        currentPopup.Add(popupYesNo);
    }

    public void ShowAlertPopup(string title, string description, Action callback = null, bool closable = true, bool inBattle = false)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupAlert.gameObject.SetActive(true);

        popupAlert.GetComponent<PopupAlert>().Init(title, description, callback, closable, inBattle);
        currentPopup.Add(popupAlert);
    }

    /// <summary>
    /// Works like ShowAlertPopup with closable and inBattle both false, plus a sixth Init argument
    /// set to true that the plain alert never passes.
    /// </summary>
    public void ShowAlertPopupNoCloseButton(string title, string description, Action callback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupAlert.gameObject.SetActive(true);

        popupAlert.GetComponent<PopupAlert>().Init(title, description, callback, false, false, true);
        currentPopup.Add(popupAlert);
    }

    /// <summary>
    /// Reuses the building upgrade panel with a null caller, so PopupBuildingUpgrade receives no
    /// MenuPanelController here.
    /// </summary>
    public void ShowPopupBuildingClosed(BuildingType type)
    {
        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupBuildingUpgrade.gameObject.SetActive(true);

        popupBuildingUpgrade.GetComponent<PopupBuildingUpgrade>().Init(null, type);
        currentPopup.Add(popupBuildingUpgrade);
    }

    public void ShowPopupStore(Action<bool> callback, Action callbackOnClose = null)
    {
        // Returning while the store is open avoids a second Init and a duplicate store entry in
        // currentPopup. The new callbacks are dropped in that case.
        if (popupStore.gameObject.activeSelf)
        {
            return;
        }

        CheckCurrentPopup();
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupStore.gameObject.SetActive(true);

        popupStore.GetComponent<PopupStore>().Init(callback, callbackOnClose);
        currentPopup.Add(popupStore);
    }

    public void ShowPopupChoice(string title, string description, string c1, string c2, Action<bool> callback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupChoice.gameObject.SetActive(true);

        popupChoice.GetComponent<PopupChoice>().Init(title, description, c1, c2, callback, true);
        currentPopup.Add(popupChoice);
    }

    public void ShowPopupUnlocked(string title, string description)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupUnlocked.gameObject.SetActive(true);

        popupUnlocked.GetComponent<PopupUnlocked>().Init(title, description);
        currentPopup.Add(popupUnlocked);
    }

    public void ShowPopupProfile()
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(true);
        canvas.gameObject.SetActive(true);
        popupProfile.gameObject.SetActive(true);

        popupProfile.GetComponent<PopupProfile>().Init();
        currentPopup.Add(popupProfile);
    }

    /// <summary>
    /// The celebration popups turn both backdrops off, so nothing dims the scene behind them.
    /// </summary>
    public void ShowCelebrationPopup(PieceCelebrationData celebration, GameObject piece, Action closeCallback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        canvas.gameObject.SetActive(true);
        popupCelebration.gameObject.SetActive(true);

        popupCelebration.GetComponent<Celebration>().Init(celebration, piece, closeCallback);
        currentPopup.Add(popupCelebration);
    }

    public void ShowPilotCelebrationPopup(PilotCelebrationData celebration, GameObject card, Action closeCallback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        canvas.gameObject.SetActive(true);
        popupPilotCelebration.gameObject.SetActive(true);

        popupPilotCelebration.GetComponent<PilotCelebration>().Init(celebration, card, closeCallback);
        currentPopup.Add(popupPilotCelebration);
    }

    public void ShowArtifactCelebrationPopup(ArtifactCelebrationData celebration, GameObject card, Action closeCallback)
    {
        CheckCurrentPopup();
        back.SetActive(false);
        backSmall.SetActive(false);
        canvas.gameObject.SetActive(true);
        popupArtifactCelebration.gameObject.SetActive(true);

        popupArtifactCelebration.GetComponent<ArtifactCelebration>().Init(celebration, card, closeCallback);
        currentPopup.Add(popupArtifactCelebration);
    }

    /// <summary>
    /// Tooltips bypass currentPopup: they do not close registered popups, and CheckCurrentPopup
    /// does not hide them.
    /// </summary>
    public void ShowPieceTooltipPopup(PlayerTitanPart ptp, string pos, NewAssemblerController assembleController, bool allSet)
    {
        // the second tooltip opens beside a first one still open
        RectTransform popup = popupPieceTolltip.gameObject.activeSelf ? popupPieceTolltip02 : popupPieceTolltip;
        // When both tooltips are already open, a further call reinitialises the second panel and
        // still appends another position.
        back.SetActive(true);
        canvas.gameObject.SetActive(true);
        popup.gameObject.SetActive(true);

        popup.GetComponent<PopupPieceTooltip>().Init(ptp, pos, true, assembleController, allSet);
        openedPieceTooltips.Add(pos);
    }

    /// <summary>
    /// Closes every registered popup, first entry first. callClose is true, so the caller panel is
    /// notified once per entry. fromCheck is true, so main-menu particles are not restarted during
    /// this sweep.
    /// </summary>
    public void CheckCurrentPopup()
    {
        if (currentPopup.Count > 0)
        {
            while (currentPopup.Count > 0)
            {
                // ClosePopup does not touch the list, so the loop must remove the entry itself or
                // it would never end. Example: with [store, alert], the store is closed and
                // removed, then the alert, leaving the list empty.
                ClosePopup(currentPopup[0], true, true);
                currentPopup.Remove(currentPopup[0]);
            }
        }

        // Replaces the tooltip list without hiding the tooltip panels, so any tooltip still
        // visible is no longer counted by ClosePopupPieceTooltip.
        openedPieceTooltips = new List<string>();
    }

    /// <summary>
    /// List.Remove drops only the first matching position. back goes off on every close, but the
    /// canvas stays up while any tooltip remains. With A and B open, closing A leaves B and the
    /// canvas visible, and closing B then hides the canvas.
    /// </summary>
    public void ClosePopupPieceTooltip(RectTransform popup, string _pos)
    {
        popup.gameObject.SetActive(false);
        openedPieceTooltips.Remove(_pos);

        back.SetActive(false);

        if (openedPieceTooltips.Count == 0)
        {
            canvas.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the given panel and, whichever popup it is, also the alert and choice dialogs and both
    /// backdrops. The entry stays in currentPopup. MegaManager.Instance must exist, because it is
    /// read without a null check.
    /// </summary>
    public void ClosePopup(RectTransform popup, bool callClose = true, bool fromCheck = false, bool closeCanvas = true)
    {
        if (MegaManager.Instance.callerPanel != null)
        {
            if (callClose)
            {
                MegaManager.Instance.callerPanel.PopupClosed();
            }
        }
        popup.gameObject.SetActive(false);
        popupAlert.gameObject.SetActive(false);
        popupChoice.gameObject.SetActive(false);
        // With closeCanvas false, the canvas is switched on rather than left as it was, and the
        // show-off tooltip stays visible.
        canvas.gameObject.SetActive(!closeCanvas);
        if (closeCanvas) showOffTooltip.gameObject.SetActive(false);
        back.SetActive(false);
        backSmall.SetActive(false);

        // Particles restart only on a direct close in the main menu, and only while neither the
        // ranking panel nor an active PVP manager is showing. The coroutine runs on this
        // persistent manager.
        if (!fromCheck)
        {
            if (MainMenuStaticVariables.inMainMenu && MainMenuController.Instance != null &&
                !MainMenuController.Instance.rankingPanel.gameObject.activeSelf)
            {
                if (MainMenuController.Instance.PVPManager == null || !MainMenuController.Instance.PVPManager.gameObject.activeSelf)
                {
                    StartCoroutine(MainMenuController.Instance.ShowParticles(0.1f));
                }
            }
        }
    }
}
