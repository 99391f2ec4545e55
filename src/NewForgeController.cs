/*
 * Runs the forge screen: it builds one button per forge box, takes payment or a free claim when a
 * box is opened, rolls and shows the rewards, and lets the player turn the reward cards one by one
 * or all at once. Pressed (or BuyNextPressed for a repeat) leads to ProcessPressed, which charges
 * and then calls RollPressed to create the reward cards. Turned cards report back through
 * PieceTurned, which counts them and, once all are turned, restores the buy-next controls. The
 * fields selected, fbd, rewardsObjs, showingAll and idxShowingAll carry state between these calls,
 * so Pressed must run before the first roll.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewForgeController : MonoBehaviour {
    public Button btnShowAll, btnCollect, btnBuyNext;
    public GameObject boxButtonPrefab;
    public Transform buttonsRoot;
    public RectTransform mainPanel;
    public RectTransform detailPanel;
    public List<ForgeTypeButton> buttons = new List<ForgeTypeButton>();
    public ForgeTypeButton selected;
    public ForgeBuilding forge;

    public GameObject pieceRoot, pilotRoot, artifactRoot;
    List<GameObject> rewardsObjs = new List<GameObject>();
    List<PlayerTitanPart> ptps;

    public GameObject rootTitanium, rootUranium, rootCredits;
    public Text lblCost, lblFree;
    public BaseRectSnap snap;
    public GameObject selectedCard;
    public ScrollRect scroll, scrollMain;
    public GameObject blocker;

    bool showingAll;
    int idxShowingAll;
    /// <summary>
    /// Box whose rolls table is used for rewards; set in Pressed and reused by BuyNextPressed, so
    /// it can be the parent box while charges and free claims still use the selected box's id.
    /// </summary>
    ForgeBoxData fbd;
    /// <summary>
    /// Counts PieceTurned calls since the last roll; compared with rewardsObjs.Count to detect that
    /// every card is turned.
    /// </summary>
    int numberOfTurnedPieces;
    public bool moving;
    public bool animating;

    void OnDestroy() {
        mainPanel = null;
        detailPanel = null;
        selected = null;
        forge = null;
        scroll = null;
        selected = null;

        CleanUpUtils.CleanUp(ref buttons);
        CleanUpUtils.CleanUp(ref ptps);
        snap = null;
    }

    /// <summary>
    /// Rebuilds the box list from scratch: old buttons are destroyed, and a box is skipped when it
    /// is free-only without a free use left, or when another box names it as parent while it still
    /// has a free use.
    /// </summary>
    public void Init() {
        foreach (ForgeTypeButton ftb in buttons) {
            Destroy(ftb.gameObject);
        }

        blocker.gameObject.SetActive(false);

        buttons = new List<ForgeTypeButton>();

        forge = PlayerManager.Instance.player.forge;

        foreach (KeyValuePair<int, ForgeBoxData> pair in GameDataManager.Instance.forgeBoxes) {
            if (pair.Value.free_only && !forge.HasFree(pair.Key)) {
                continue;
            }

            bool hasParents = false;
            // Scans every box for one whose parent is this box; checking stops at the first match.
            foreach (KeyValuePair<int, ForgeBoxData> pair2 in GameDataManager.Instance.forgeBoxes) {
                if (pair2.Value.parent == pair.Key && forge.HasFree(pair.Key)) {
                    hasParents = true;
                    break;
                }
            }

            if (hasParents) {
                continue;
            }

            GameObject go = (GameObject) ObjectsInstantiator.LoadObject(boxButtonPrefab);
            go.transform.SetParent(buttonsRoot);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.Euler(Vector3.zero);

            ForgeTypeButton button = go.GetComponent<ForgeTypeButton>();
            button.Init(this, pair.Value);
            buttons.Add(button);
        }

        mainPanel.gameObject.SetActive(true);
        detailPanel.gameObject.SetActive(false);

        btnShowAll.gameObject.name = "btnRevealAll";

        MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));
    }

    public void BuyNextPressed() {
        ProcessPressed();
    }

    public void ProcessPressed() {
        // Only missingCredits is initialised here; all three values are filled by the out
        // parameters before they are read.
        int missingTitanium, missingUranium, missingCredits = 0;

        // Blocks the purchase only when there is no free use and the player lacks the resources; a
        // box with no credit cost gets the resource popup, which can retry this method, while any
        // credit cost gets the credits popup.
        if (!forge.HasFree(selected.forgeBox.id) && !PlayerManager.Instance.player.ResourcesAvailable(selected.forgeBox.t, selected.forgeBox.u, selected.forgeBox.c, out missingTitanium, out missingUranium, out missingCredits)) {
            if (selected.forgeBox.c == 0) {
                PopupManager.Instance.ShowPopupNoResources(missingTitanium, missingUranium, ProcessPressed, null);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            } else {
                PopupManager.Instance.ShowPopupNoCredits(missingCredits);
                SoundManager.instance.PlayClick(ButtonClicks.ERROR);
            }

            return;
        }

        bool wasFree = false;

        // A free use always takes priority over paying, and wasFree stays true even when UseFree
        // reports false.
        if (forge.HasFree(selected.forgeBox.id)) {
            bool used = forge.UseFree(selected.forgeBox.id);

            if (used && selected.forgeBox.free_only) {
                wasFree = true;
                // Destroy is deferred by Unity to the end of the frame, so selected and its
                // forgeBox can still be read for the rest of this method.
                Destroy(selected.gameObject);
            } else {
                selected.Init(this, selected.forgeBox);
                wasFree = true;
            }
        } else {
            wasFree = false;
        }

        // Resources are removed only outside the tutorial and only for a paid open; a box that
        // still has a free use left is not charged either.
        if (!TutorialManager.instance.active && !forge.HasFree(selected.forgeBox.id) && !wasFree) {
            PlayerManager.Instance.player.RemoveResources(selected.forgeBox.t, selected.forgeBox.u, selected.forgeBox.c, "forge_" + selected.forgeBox.id, "forge");
            MegaManager.Instance.topBar.UpdateTopBar();
        }

        AnalyticsManager.Instance.ForgePackage(selected.forgeBox.id);

        MegaManager.Instance.topBar.HideSimpleInfo();

        selected.HideBoxContent();

        mainPanel.gameObject.SetActive(false);
        detailPanel.gameObject.SetActive(true);

        // Reward cards from the previous roll are destroyed and all per-roll state is reset before
        // RollPressed fills it again.
        foreach (GameObject go in rewardsObjs) {
            Destroy(go);
        }

        rewardsObjs = new List<GameObject>();
        ptps = new List<PlayerTitanPart>();
        numberOfTurnedPieces = 0;

        btnShowAll.gameObject.SetActive(true);
        btnBuyNext.gameObject.SetActive(false);

        UpdateCostCost();

        RollPressed(wasFree);

        // Box id 1 also triggers forge.Roll, and PieceTurned hides the buy-next button for this
        // box.
        if (selected.forgeBox.id == 1) {
            forge.Roll();
        }

        selected.UpdateCostsObjects();
    }

    public void DelayedTunt(CardPiece piece, TurnableForgeElement pilotTuntable, TurnableForgeElement artifactTuntable, string what, float delay, Vector3 initialPosition, Action CycleTheRewards) {
        StartCoroutine(DelayedTuntCorotuine(piece, pilotTuntable, artifactTuntable, what, delay, initialPosition, CycleTheRewards));
    }

    /// <summary>
    /// Waits the given delay, presses the chosen element, waits two seconds and slides it 800 units
    /// left over 0.8 s before calling CycleTheRewards; an unknown value of what does nothing after
    /// the delay.
    /// </summary>
    IEnumerator DelayedTuntCorotuine(CardPiece piece, TurnableForgeElement pilotTuntable, TurnableForgeElement artifactTuntable, string what, float delay, Vector3 initialPosition, Action CycleTheRewards) {

        yield return new WaitForSeconds(delay);

        switch (what) {
            case "piece":
                piece.Pressed();
                yield return new WaitForSeconds(2f);

                // Unity's null check is true for destroyed objects, so a card removed during the
                // two-second wait ends the coroutine instead of tweening it.
                if (piece == null) {
                    yield break;
                }

                LeanTween.move(piece.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800f, 0.8f).setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
                break;
            case "pilot":
                pilotTuntable.Pressed();
                yield return new WaitForSeconds(2f);

                if (pilotTuntable == null) {
                    yield break;
                }

                LeanTween.move(pilotTuntable.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800f, 0.8f).setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
                break;
            case "artifact":
                artifactTuntable.Pressed();
                yield return new WaitForSeconds(2f);

                if (artifactTuntable == null) {
                    yield break;
                }

                LeanTween.move(artifactTuntable.GetComponent<RectTransform>(), initialPosition + Vector3.left * 800f, 0.8f).setEase(LeanTweenType.easeInCubic).setOnComplete(CycleTheRewards);
                break;
        }
    }

    /// <summary>
    /// Remembers the pressed button and picks the rolls table: the parent box when one is set (not
    /// -1) and it has a free use, otherwise the box itself.
    /// </summary>
    public void Pressed(ForgeTypeButton ftb) {
        selected = ftb;

        if (selected.forgeBox.parent != -1 && forge.HasFree(selected.forgeBox.parent)) {
            fbd = GameDataManager.Instance.forgeBoxes[selected.forgeBox.parent];
        } else {
            fbd = selected.forgeBox;
        }

        ProcessPressed();
    }

    /// <summary>
    /// Shows a single price in the order credits, titanium, uranium, and only when no free use
    /// remains; for example a box with c = 0 and t = 500 and no free use shows 500 with the
    /// titanium icon.
    /// </summary>
    void UpdateCostCost() {
        // The button text is reset to buy-next on each call; only the free-use branch below
        // switches it to claim-next.
        btnBuyNext.transform.Find("Text").GetComponent<UILocalization>().SetNewTid("tid_forge_buy_next");

        if (selected.forgeBox.c > 0 && !forge.HasFree(selected.forgeBox.id)) {
            lblCost.text = selected.forgeBox.c.ToString();

            rootCredits.gameObject.SetActive(true);
            rootTitanium.gameObject.SetActive(false);
            rootUranium.gameObject.SetActive(false);
            lblFree.gameObject.SetActive(false);
            lblCost.gameObject.SetActive(true);
        } else if (selected.forgeBox.t > 0 && !forge.HasFree(selected.forgeBox.id)) {
            lblCost.text = selected.forgeBox.t.ToString();

            rootCredits.gameObject.SetActive(false);
            rootTitanium.gameObject.SetActive(true);
            rootUranium.gameObject.SetActive(false);
            lblFree.gameObject.SetActive(false);
            lblCost.gameObject.SetActive(true);
        } else if (selected.forgeBox.u > 0 && !forge.HasFree(selected.forgeBox.id)) {
            lblCost.text = selected.forgeBox.u.ToString();

            rootCredits.gameObject.SetActive(false);
            rootTitanium.gameObject.SetActive(false);
            rootUranium.gameObject.SetActive(true);
            lblFree.gameObject.SetActive(false);
            lblCost.gameObject.SetActive(true);
        } else {
            lblCost.gameObject.SetActive(false);
            rootCredits.gameObject.SetActive(false);
            rootTitanium.gameObject.SetActive(false);
            rootUranium.gameObject.SetActive(false);

            if (forge.HasFree(selected.forgeBox.id)) {
                lblFree.gameObject.SetActive(false);
                btnBuyNext.transform.Find("Text").GetComponent<UILocalization>().SetNewTid("tid_forge_claim_next");
            } else {
                lblFree.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Outside the tutorial, home first leaves the detail panel for the box list; during the
    /// tutorial, or from the box list, it closes the forge.
    /// </summary>
    public void HomePressed() {
        if (!TutorialManager.instance.active && detailPanel.gameObject.activeSelf) {
            ReturnToMainPanel();
            return;
        }

        ReturnToMainMenu();
    }

    public void ReturnToMainPanel() {
        mainPanel.gameObject.SetActive(true);
        detailPanel.gameObject.SetActive(false);
    }

    public void ReturnToMainMenu() {
        MainMenuController.Instance.CloseForge();
    }

    /// <summary>
    /// A titan missing exactly one part gets a last-part offer; a titan with all pieces gets a
    /// completed offer and loses its last-part offer. An existing offer keeps its first timestamp,
    /// and a part with no titan changes nothing.
    /// </summary>
    public void CheckForOffer(PlayerTitanPart ptp) {
        if (ptp.titan != null && ptp.titan.HasOneMissingPart()) {
            if (!PlayerManager.Instance.player.offers[OfferTypes.LAST_PART].ContainsKey(ptp.titan.uid)) {
                PlayerManager.Instance.player.offers[OfferTypes.LAST_PART].Add(ptp.titan.uid, Utils.GetTimestamp());
            }
            MainMenuController.Instance.RefreshBars();
        } else if (ptp.titan != null && ptp.titan.HasAllPieces()) {
            if (!PlayerManager.Instance.player.offers[OfferTypes.TITAN_COMPLETED].ContainsKey(ptp.titan.uid)) {
                PlayerManager.Instance.player.offers[OfferTypes.TITAN_COMPLETED].Add(ptp.titan.uid, Utils.GetTimestamp());
            }
            if (PlayerManager.Instance.player.offers[OfferTypes.LAST_PART].ContainsKey(ptp.titan.uid)) {
                PlayerManager.Instance.player.offers[OfferTypes.LAST_PART].Remove(ptp.titan.uid);
            }
            MainMenuController.Instance.RefreshBars();
        }
    }

    /// <summary>
    /// Each rolls entry maps a 1-based table index to a count; for example an entry 2 → 3 makes
    /// three rolls, all drawn from the chance tables at index 1.
    /// </summary>
    public void RollPressed(bool wasFree) {
        foreach (KeyValuePair<int, int> pair in fbd.rolls) {
            for (int i = 0; i < pair.Value; i++) {
                string arg = string.Empty;

                int dbIdx = pair.Key;

                // Only the keys piece, pilot_card and artifact create a reward; any other key
                // produces no card for that roll.
                string forgeTypeToGet = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.forgeResultChances[dbIdx - 1], "forge_type");
                Debug.Log(forgeTypeToGet);

                if (forgeTypeToGet == "piece") {
                    PlayerTitanPart ptp = RandomPartCreator.GetRandomTitanPart(dbIdx - 1);

                    bool hasChanceToBeNew = false;
                    PieceCelebrationData pcd = PlayerManager.Instance.player.AddTitanPart(ptp, ref hasChanceToBeNew);
                    // Only titan parts go into ptps, which is the list sent with the forge command
                    // below.
                    ptps.Add(ptp);

                    if (hasChanceToBeNew) {
                        CheckForOffer(ptp);
                    }

                    // Each card is a copy of a template placed under the same parent with the
                    // template's scale, rotation and position, then activated.
                    GameObject go = (GameObject)ObjectsInstantiator.LoadObject(pieceRoot);
                    go.transform.SetParent(pieceRoot.transform.parent);
                    go.transform.localScale = pieceRoot.transform.localScale;
                    go.transform.localRotation = pieceRoot.transform.localRotation;
                    go.transform.localPosition = pieceRoot.transform.localPosition;
                    go.SetActive(true);

                    FullCardPiece fcp = go.GetComponent<FullCardPiece>();

                    // Flags the rating popup trigger for parts of epic rarity or above, once only,
                    // and only when no battle tutorial is active and the context tutorial equals
                    // COUNT.
                    if (ptp.rarity >= TitanSubCategory.EPIC && !PlayerPrefs.HasKey("ShowedRatePopup") && TutorialManager.instance.activeBattleTutorial == 0 && TutorialManager.instance.activeContextTutorial == ContextTutorials.COUNT) {
                        PlayerPrefs.SetString("ShowedRatePopupTrigger", "1");
                    }

                    go.name = "card_" + i;
                    fcp.Init(ptp, this);
                    fcp.card.celebration = pcd;

                    rewardsObjs.Add(go);

                    fcp.button.name = "TutorialPieceButton_" + (i + 1);

                    arg = string.Format("{0}_{1}_{2}_{3}_{4}", ptp.titanPart.titanClass.ToString().ToLower(), ptp.titanPart.partType.ToString().ToLower(), ptp.titanPart.titanCategory.ToString().ToLower(), ptp.rarity.ToString().ToLower(), ptp.titanPart.partModification.ToString().ToLower());

                    if (wasFree) {
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "Piece: " + arg, "forge_free");
                    }
                } else if (forgeTypeToGet == "pilot_card") {
                    string pilot = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.cardChances[dbIdx - 1], "forge_pilot");

                    PilotCelebrationData pcd = PlayerManager.Instance.player.AddCards(pilot, 1);

                    // A NONE celebration is stored as null on the card.
                    if (pcd.celebrationType == PilotCelebrationType.NONE) {
                        pcd = null;
                    }

                    GameObject go = (GameObject)ObjectsInstantiator.LoadObject(pilotRoot);
                    go.transform.SetParent(pilotRoot.transform.parent);
                    go.transform.localScale = pilotRoot.transform.localScale;
                    go.transform.localRotation = pilotRoot.transform.localRotation;
                    go.transform.localPosition = pilotRoot.transform.localPosition;
                    go.SetActive(true);

                    FullPilotCard fpc = go.GetComponent<FullPilotCard>();

                    fpc.Init(pilot);
                    fpc.celebration = pcd;

                    rewardsObjs.Add(go);

                    go.transform.Find("btn").gameObject.name = "TutorialPieceButton_" + (i + 1);

                    arg = pilot;

                    if (wasFree) {
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "pilot: " + arg, "forge_free");
                    }
                } else if (forgeTypeToGet == "artifact") {
                    string artifactToGive = ObmelorRandomManager.GetRandomKey(GameDataManager.Instance.artifactChances[dbIdx - 1], "forge_artifact");
                    // Enum.Parse throws when the rolled key, upper-cased, is not an ArtifactRarity
                    // name, so every key in the artifact chance tables must match one.
                    ArtifactRarity rarity = (ArtifactRarity) Enum.Parse(typeof(ArtifactRarity), artifactToGive.ToUpper());

                    int skillCount = 0;
                    if (artifactToGive == "poor") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_POOR).AsInt;
                    } else if (artifactToGive == "common") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_COMMON).AsInt;
                    } else if (artifactToGive == "uncommon") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_UNCOMMON).AsInt;
                    } else if (artifactToGive == "rare") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_RARE).AsInt;
                    } else if (artifactToGive == "epic") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_EPIC).AsInt;
                    } else if (artifactToGive == "legendary") {
                        skillCount = GameDataManager.Instance.GetGlobal(GLOBAL.ARTIFACTS_LEGENDARY).AsInt;
                    }

                    Artifact pa = new Artifact(rarity);

                    ArtifactCelebrationData acd = PlayerManager.Instance.player.AddArtifact(pa, 1);

                    GameObject go = (GameObject)ObjectsInstantiator.LoadObject(artifactRoot);
                    go.transform.SetParent(artifactRoot.transform.parent);
                    go.transform.localScale = artifactRoot.transform.localScale;
                    go.transform.localRotation = artifactRoot.transform.localRotation;
                    go.transform.localPosition = artifactRoot.transform.localPosition;
                    go.SetActive(true);

                    FullCardArtifact fpc = go.GetComponent<FullCardArtifact>();

                    fpc.Init(pa);

                    // Celebration data is attached only when it exists and is not NONE.
                    if (acd != null && acd.celebrationType != ArtifactCelebrationType.NONE) {
                        fpc.celebration = acd;
                    }

                    go.transform.Find("btn").gameObject.name = "TutorialPieceButton_" + (i + 1);
                    go.name = "Artifact_" + i;

                    rewardsObjs.Add(go);

                    arg = pa.rarity.ToString().ToLower();

                    if (wasFree) {
                        AnalyticsManager.Instance.ResourcesObtained(0, 0, 0, "Artifact: " + arg, "forge_free");
                    }
                }
            }
        }

        // Outside the battle tutorial the cards are shuffled with a random comparison, then moved
        // to the end of the hierarchy in list order so their on-screen order matches the list.
        if (TutorialManager.instance.activeBattleTutorial == 0) {
            rewardsObjs.Sort(new Comparison<GameObject>(Utils.CompareRandomObjects));

            foreach (GameObject go in rewardsObjs) {
                go.transform.SetAsLastSibling();
            }
        }

        CommandManager.Instance.SendForgePackageCommand(ptps, fbd.id);

        PlayerManager.Instance.player.goals.dailyData.numForged++;
        GoalsManager.instance.RefreshGoals();

        snap.Init();
        snap.SetOnBeginDragCallback(OnBeginDrag);
        snap.SetOnSnapEndCallback(OnSnapEnd);
        scroll.horizontalNormalizedPosition = 0;

        // Indexing the first card throws if the rolls produced no reward, so every box must roll
        // at least one piece, pilot card or artifact.
        selectedCard = rewardsObjs[0];

        showingAll = false;
    }

    /// <summary>
    /// Called once per turned card; when the count reaches the number of cards, the end-of-roll
    /// controls are restored, otherwise show-all mode advances to the next card after half a
    /// second.
    /// </summary>
    public void PieceTurned() {
        numberOfTurnedPieces++;

        if (numberOfTurnedPieces == rewardsObjs.Count) {
            btnShowAll.gameObject.SetActive(false);

            // Buy-next stays hidden for a free-only box whose free uses are spent and for box id
            // 1.
            if (selected.forgeBox.free_only && !forge.HasFree(selected.forgeBox.id)) {
                btnBuyNext.gameObject.SetActive(false);
            } else {
                btnBuyNext.gameObject.SetActive(selected.forgeBox.id != 1);
            }

            UpdateCostCost();
            MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));

            MainMenuController.Instance.rewardsForgeShowed = true;
            UnblockScreen();
        } else {
            if (showingAll) {
                idxShowingAll++;
                LeanTween.delayedCall(0.5f, ShowNext);
            } else {
                UnblockScreen();
            }
        }
    }

    /// <summary>
    /// During battle tutorial steps 3, 4 and 5 the box list is pinned every frame, to the start for
    /// step 3 and to the end for steps 4 and 5, overriding any scrolling by the player.
    /// </summary>
    void Update() {
        if (TutorialManager.instance.activeBattleTutorial == 3) {
            scrollMain.horizontalNormalizedPosition = 0;
        } else if (TutorialManager.instance.activeBattleTutorial == 4) {
            scrollMain.horizontalNormalizedPosition = 1;
        } else if (TutorialManager.instance.activeBattleTutorial == 5) {
            scrollMain.horizontalNormalizedPosition = 1;
        }
    }

    /// <summary>
    /// Returns the index of the first card that is not yet extended, or 0 when the list is empty or
    /// every card is extended.
    /// </summary>
    public int GetFirstFree() {
        int i = 0;
        foreach (GameObject go in rewardsObjs) {
            IFullCard fc = go.GetComponent<IFullCard>();

            if (!fc.extended) {
                return i;
            }

            i++;
        }

        return 0;
    }

    public void ShowAllPressed() {
        showingAll = true;
        idxShowingAll = GetFirstFree();
        ShowNext();
        btnShowAll.gameObject.SetActive(false);
    }

    /// <summary>
    /// Presses the card at idxShowingAll; the show-all sequence continues from PieceTurned or
    /// OnSnapEnd when that card finishes.
    /// </summary>
    public void ShowNext() {
        IFullCard fc = rewardsObjs[idxShowingAll].GetComponent<IFullCard>();
        fc.Pressed();
    }

    public void CollectPressed() {
        MegaManager.Instance.topBar.ShowSimpleInfo(LocalizationManager.Instance.GetText("tid_building_forge"));
        HomePressed();
    }

    /// <summary>
    /// A tap on the centred card plays its animation; a tap on any other card only scrolls it to
    /// the centre.
    /// </summary>
    public void CardPressed(GameObject go) {
        if (selectedCard == go) {
            go.GetComponent<IFullCard>().Animate();
        } else {
            snap.MoveTo(go);
        }
    }

    /// <summary>
    /// Clearing the selection while dragging makes the next tap scroll rather than animate.
    /// </summary>
    public void OnBeginDrag() {
        selectedCard = null;
    }

    /// <summary>
    /// In show-all mode, snapping onto an unturned card turns it, while an already turned card is
    /// skipped by moving to the next index.
    /// </summary>
    public void OnSnapEnd(GameObject aSelected) {
        selectedCard = aSelected;

        if (showingAll) {
            IFullCard c = selectedCard.GetComponent<IFullCard>();

            if (!c.extended) {
                c.Pressed();
            } else {
                idxShowingAll++;
                ShowNext();
            }
        }
    }

    public void BlockScreen() {
        blocker.SetActive(true);
    }

    public void UnblockScreen() {
        blocker.SetActive(false);
    }
}
