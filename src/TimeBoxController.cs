/*
 * Runs the time box screen, where the player pays credits to draw one unclaimed reward. Init
 * groups the box's elements into cards and sets the claimed/total counter. RollPressed charges the
 * cost and starts a chain of tween callbacks: TopMoved slides the cards away, Opened grants a
 * random unclaimed element and centres its card, Shown and Scaled animate it and show any
 * celebration, Together and TopDown put the layout back. The counter is bumped at the end of that
 * chain. The prev/post lists and tAmount carry state between these steps.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class TimeBoxController : MonoBehaviour {

    public Transform tNormal;
    public Transform tExtended;
    public Transform tTop;

    public GameObject rootTitan;
    public Text lblTimer;

    public Image imgArtifact;
    public Image imgArtifactFrame;
    public UIPilotCard pilotCard;
    public GameObject rootCards;
    public GameObject cardPrefab;
    public Text lblCost;
    public Text lblAmount;

    private GameObject objTitan;
    private string titanUri;

    /// <summary>
    /// Holds one card per grouped element key, in the order the cards were created. Opened splits
    /// these cards around the drawn result.
    /// </summary>
    private List<GameObject> elements = new List<GameObject>();

    public GameObject[] rootMain;


    /// <summary>
    /// Cache key used both to create and to release the titan model. Because it is not empty,
    /// CleanTitan passes true as its last flag.
    /// </summary>
    private string iKey = "timebox";

    private void OnDestroy() {
        Destroy();
    }

    /// <summary>
    /// Runs from OnDestroy. It releases the cached titan and drops the scene references and lists.
    /// It takes no arguments, so one-argument calls such as Destroy(tr.gameObject) still resolve to
    /// Unity's Object.Destroy.
    /// </summary>
    private void Destroy() {
        lblTimer = null;

        CleanUpUtils.CleanUp(ref imgArtifact);
        CleanUpUtils.CleanUp(ref imgArtifactFrame);
        pilotCard = null;
        rootCards = null;
        cardPrefab = null;

        elements.Clear();
        elements = null;
        CleanTitan();

        rootMain = null;
        tTop = null;
        tExtended = null;
        tNormal = null;

        result = null;

        imgForge = null;

        scrollRect = null;

        prev.Clear(); prev = null;
        post.Clear(); post = null;

        btnRoll = null;
        btnClose = null;
    }

    TimeBoxData data;

    public void Init(){
        data = GameDataManager.Instance.GetCurrentTimeBox();
        updating = true;

        foreach(GameObject go in rootMain){
            go.SetActive(true);
        }

        foreach(Transform tr in rootCards.transform) {
            // Removes the cards from an earlier Init before new ones are built. Unity finishes the
            // destruction later in the frame.
            Destroy(tr.gameObject);
        }

        imgForge.gameObject.SetActive(false);

        btnRoll.gameObject.SetActive(true);

        // For each key, y counts the box's elements with that key and x counts how many of them
        // this player has already claimed.
        ObmelorDictionary<string, Vector2> amounts = new ObmelorDictionary<string, Vector2>();
        ObmelorDictionary<string, TimeBoxElement> dict = new ObmelorDictionary<string, TimeBoxElement>();
        foreach(TimeBoxElement tbe in data.elements) {
            // Elements are grouped by pilot, then by artifact, and otherwise by a piece key built
            // from class, cat, part, mod and rarity. Equal keys share one card.
            string key = string.Empty;
            if(!string.IsNullOrEmpty(tbe.pilot)) {
                key = tbe.pilot;
            } else if(!string.IsNullOrEmpty(tbe.artifact)) {
                key = tbe.artifact;
            } else { 
                key = string.Format("{0}_{1}_{2}_{3}_{4}", tbe.piece["class"].Value, tbe.piece["cat"].Value, tbe.piece["part"].Value, tbe.piece["mod"].Value, tbe.piece["rarity"].Value);
            }

            // Only the first element seen for a key is kept for its card. Later elements with the
            // same key only add to that key's counts.
            if(!dict.ContainsKey(key)) {
                dict.Add(key, tbe);
                amounts.Add(key, Vector2.zero);
            }

            Vector2 vec = amounts[key];
            vec.y += 1;

            // Counts the element as claimed only if the player has a record for this box that
            // lists the element's key. A player with no record yet adds 0.
            vec.x += (PlayerManager.Instance.player.timeBoxes.ContainsKey(data.key) && PlayerManager.Instance.player.timeBoxes[data.key].claimed.Contains(tbe.key) ? 1 : 0);
            amounts[key] = vec;

        }

        elements.Clear();
        horizontalGroup.enabled = true;

        Debug.Log(dict.Keys.Count);

        // Sums all groups into the header counter. For example, groups of 1/2 and 0/1 give "1/3".
        tAmount = Vector2.zero;
        foreach(string key in dict.Keys) {
            GameObject go = ObjectsInstantiator.LoadObject(cardPrefab);
            go.SetActive(true);
            go.transform.SetParent(rootCards.transform);
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.transform.localRotation = Quaternion.identity;

            Vector2 amount = amounts[key];
            tAmount += amount;
            go.GetComponent<UITimeBoxElement>().Init(dict[key], Mathf.RoundToInt(amount.x), Mathf.RoundToInt(amount.y), false);
            elements.Add(go);
        }

        lblAmount.text = string.Format("{0}/{1}", Mathf.RoundToInt(tAmount.x), Mathf.RoundToInt(tAmount.y));

        pilotCard.Init(data.pilot, 0, false);
        imgArtifact.sprite = SharedImagesManagerEx.Instance.GetArtifactIcon(Artifact.GetArtifactBasedOnString(data.artifact).rarity);

        InstantiateTitan();

        lblCost.text = data.c.ToString();

        // Puts the top panel and the scroll view back at their resting positions, because a
        // previous roll moves both.
        tTop.localPosition = tNormal.localPosition;

        scrollRect.transform.position = tInitialScroll.position;
    }

    private bool updating = true;

    void Update(){
        // Cleared once the box expires or is fully claimed, so the "finished" text set below is
        // not overwritten on later frames.
        if(!updating)
            return;
        int ts = Utils.GetTimestamp();

        // Remaining seconds, computed from start plus duration as in the bar, so the label and the
        // bar stay in step.
        int duration = data.startTS + data.duration - ts;
        lblTimer.text = Utils.SecondsToDHMS(duration);
        
        // Ends the box when time runs out or when every element is claimed. The tAmount.x > 0 test
        // keeps a box with no elements (0 == 0) from counting as finished. Hiding Roll stops draws
        // from a box with nothing left to give.
        if(duration < 0 || tAmount.x > 0 && tAmount.x == tAmount.y) {
            updating = false;
            lblTimer.text = LocalizationManager.Instance.GetText("tid_timebox_finished");
            btnRoll.gameObject.SetActive(false);
        }
    }

    public void Closed() {
        CleanTitan();
        MainMenuController.Instance.HideTimeBox();
    }

    private void CleanTitan(){
        if(objTitan != null){
            // Only reached while a titan exists. Afterwards objTitan is null, so calling this
            // again does nothing.
            CachingLoader.Instance.Destroy(titanUri, iKey, null, false, false, !string.IsNullOrEmpty(iKey));
            objTitan = null;
            titanUri = string.Empty;
        }
    }

    private void InstantiateTitan(){
        CleanTitan();
        Utils.InstantiateTitan(rootTitan, GameDataManager.Instance.titanTypes[data.titan], out objTitan, out titanUri, iKey);
    }

    public void RollPressed() {
        int isMissingIron;
        int isMissingOil;
        int isMissingCredits;

        // Iron and oil are passed as 0, so only the credit cost data.c is checked. If the player
        // is short, a popup shows the missing credits and nothing is charged.
        if(!PlayerManager.Instance.player.ResourcesAvailable(0, 0, data.c, out isMissingIron, out isMissingOil, out isMissingCredits)) {
            PopupManager.Instance.ShowPopupNoCredits(isMissingCredits);
            return;
        }

        // The credits are deducted before the animation and the draw begin, and the top bar is
        // refreshed to show the new balance.
        PlayerManager.Instance.player.RemoveResources(0, 0, data.c, "timebox", "timebox", false);
        MegaManager.Instance.topBar.SetPlayerResources();

        // The titan model is removed while the cards animate and is created again in TopDown.
        CleanTitan();
        LeanTween.move(tTop.gameObject, tExtended.transform.position, 0.5f).setOnComplete(TopMoved);
        // Close is hidden until TopDown, so the screen cannot be left partway through the roll
        // sequence.
        btnClose.gameObject.SetActive(false);
    }

    public UITimeBoxElement result;

    public RectTransform tCenter;

    /// <summary>
    /// Runs when the top panel reaches its extended position. The layout group is turned off first
    /// so it does not snap the tweened cards back.
    /// </summary>
    public void TopMoved() {
        horizontalGroup.enabled = false;
        foreach(GameObject go in elements) {
            RectTransform rt = go.GetComponent<RectTransform>();

            int dir;
            // Cards on or right of the centre marker go right, the rest go left, each moved by one
            // screen width so it ends up off screen.
            dir = go.transform.position.x >= tCenter.transform.position.x ? 1 : -1;

            LeanTween.move(rt, rt.anchoredPosition3D + Vector3.right * (dir * Constants.ScreenWidth), 0.5f);
        }

        imgForge.gameObject.SetActive(true);
        imgForge.transform.position = tInitialForge.position;
        // When the forge image reaches its upper position, Opened performs the actual draw.
        LeanTween.move(imgForge.gameObject, tUpForge.transform.position, 0.5f).setOnComplete(Opened);

    }

    public UnityEngine.UI.HorizontalLayoutGroup horizontalGroup;

    public Transform tInitialScroll;
    public Transform tUpScroll;
    public ScrollRect scrollRect;

    public Transform tInitialForge;
    public Transform tUpForge;
    public GameObject imgForge;

    public GameObject btnRoll;
    public GameObject btnClose;


    PilotCelebrationData pcd = null;
    ArtifactCelebrationData acd = null;
    PieceCelebrationData pieceCelebrationData = null;


    /// <summary>
    /// Performs the draw. It builds the list of unclaimed elements, picks one at random, grants it
    /// and sends the claim. It then records the element as claimed locally and picks the card that
    /// will be revealed.
    /// </summary>
    public void Opened() {
        foreach(GameObject go in rootMain){
            go.SetActive(false);
        }
        List<TimeBoxElement> availableElements = new List<TimeBoxElement>();
        foreach(TimeBoxElement tbe in data.elements) {

            if(PlayerManager.Instance.player.timeBoxes.ContainsKey(data.key) && PlayerManager.Instance.player.timeBoxes[data.key].claimed.Contains(tbe.key))
                continue;


            availableElements.Add(tbe);
        }

        // Asks the random manager for a value between 0 and Count - 1 and uses it as an index into
        // the unclaimed elements.
        uint pos = ObmelorRandomManager.Instance.GetRandomRange(0, (uint)(availableElements.Count - 1));
        TimeBoxElement selected = availableElements[(int)pos];


        //AddResults
        if(!string.IsNullOrEmpty(selected.artifact)) {
            // An artifact or a pilot is sent with a null payload, while a titan piece sends the
            // built part. Only the branch that ran sets its celebration data, and Scaled reads it.
            ArtifactCelebrationData aux = PlayerManager.Instance.player.AddArtifact(Artifact.GetArtifactBasedOnString(selected.artifact), 1);
            acd = aux;
            CommandManager.Instance.SendTimeBoxClaimCommand(data.key, null);
        } else if(!string.IsNullOrEmpty(selected.pilot)) {
            PilotCelebrationData aux = PlayerManager.Instance.player.AddCards(selected.pilot, 1);
            CommandManager.Instance.SendTimeBoxClaimCommand(data.key, null);
            pcd = aux;
        } else {
            PlayerTitanPart playerTitanPart = new PlayerTitanPart(selected.piece);

            bool needSave = true;
            pieceCelebrationData = PlayerManager.Instance.player.AddTitanPart(playerTitanPart, ref needSave);
            CommandManager.Instance.SendTimeBoxClaimCommand(data.key, playerTitanPart);
        }

        //AddClaimed
        if(!PlayerManager.Instance.player.timeBoxes.ContainsKey(data.key)) {
            // Creates the player's record for this box the first time anything from it is claimed.
            PlayerManager.Instance.player.timeBoxes[data.key] = new PlayerTimeBoxData();
        }
        // Recording the claim here keeps later Init counts and draws from offering this element
        // again.
        PlayerManager.Instance.player.timeBoxes[data.key].claimed.Add(selected.key);


        prev.Clear();
        post.Clear();
        result = null;
        // The first card whose element matches the draw becomes the result. Cards before it go to
        // prev and all cards after it go to post, including any later card that also matches.
        foreach(GameObject go in elements) {
            UITimeBoxElement utbe = go.GetComponent<UITimeBoxElement>();

            bool same = TimeBoxElement.CompareData(selected, utbe.element);

            if(result == null && same != false) {
                result = utbe;
            } else if(result == null)
                prev.Add(go);
            else
                post.Add(go);
        }
        scrollRect.gameObject.transform.position = tUpScroll.transform.position;

        // Centres the result card horizontally at half the screen width while the other cards stay
        // off screen.
        result.GetComponent<RectTransform>().anchoredPosition = new Vector2(Constants.ScreenWidth / 2f, result.GetComponent<RectTransform>().anchoredPosition.y);


        // The card starts invisible and at 1.5x scale. It fades in, Shown scales it back to 1, and
        // UpdateAmount refreshes its claimed count.
        result.GetComponent<CanvasGroupFader>().canvasGroup.alpha = 0;
        result.Reset();
        result.UpdateAmount();
        result.transform.localScale = Vector3.one * 1.5f;

        

        StartCoroutine(result.GetComponent<CanvasGroupFader>().StartFade(1, 0, 1, 0, Shown));
    }

    public void Shown() {
        float animationTime = 0.5f;
        result.ShowData(animationTime);
        // The scale tween starts after a 0.5 s delay. That gives ShowData its own 0.5 s before the
        // card shrinks, and Scaled runs when the scale ends.
        LeanTween.scale(result.gameObject, Vector3.one, animationTime).setOnComplete(Scaled).setDelay(animationTime);
    }

    /// <summary>
    /// Used as the close callback of every celebration popup. It clears all three celebration
    /// records before calling Scaled again, so at most one popup is shown for each roll.
    /// </summary>
    public void CleanCelebrations() {
        pieceCelebrationData = null;
        acd = null;
        pcd = null;

        Scaled();
    }

    /// <summary>
    /// Piece celebrations are checked first, then pilot, then artifact. While a popup is shown this
    /// returns early and the layout waits for the popup's callback.
    /// </summary>
    public void Scaled() {
        if(pieceCelebrationData != null && pieceCelebrationData.celebrationType != PieceCelebrationType.NONE) {
            PopupManager.Instance.ShowCelebrationPopup(pieceCelebrationData, result.gameObject, CleanCelebrations);
            return;
        } else if(pcd != null && pcd.celebrationType != PilotCelebrationType.NONE) {
            PopupManager.Instance.ShowPilotCelebrationPopup(pcd, result.gameObject, CleanCelebrations);
            return;
        } else if(acd != null && acd.celebrationType != ArtifactCelebrationType.NONE) {
            PopupManager.Instance.ShowArtifactCelebrationPopup(acd, result.gameObject, CleanCelebrations);
            return;
        }

        float animationTime = 0.5f;
        LeanTween.move(imgForge.gameObject, tInitialForge.position, 0.5f);

        for(int i = 0; i < prev.Count; i++) {
            RectTransform rtpfx = prev[i].GetComponent<RectTransform>();
            RectTransform rt = result.GetComponent<RectTransform>();
            // Places prev cards to the left of the result, 334 units apart, ending next to it.
            // With two prev cards and the result at x, card 0 goes to x-668 and card 1 to x-334.
            float dif = rt.anchoredPosition.x - 334 * (prev.Count - i);

            Vector2 prevPos = new Vector2(dif, rtpfx.anchoredPosition.y);
            // Each card starts one screen width past its target and slides in, so the cards enter
            // from the side they left by.
            rtpfx.anchoredPosition = prevPos - Vector2.right * Constants.ScreenWidth;
            LeanTween.move(rtpfx, prevPos, animationTime);
        }

        for(int i = 0; i < post.Count; i++) {
            RectTransform rtpfx = post[i].GetComponent<RectTransform>();

            RectTransform rt = result.GetComponent<RectTransform>();

            // Places post cards to the right of the result. Card 0 goes to x+334 and card 1 to
            // x+668.
            float sum = rt.anchoredPosition.x + 334 * (i + 1);

            Vector2 prevPos = new Vector2(sum, rtpfx.anchoredPosition.y);
            rtpfx.anchoredPosition = prevPos + Vector2.right * Constants.ScreenWidth;
            LeanTween.move(rtpfx, prevPos, animationTime);
        }

        // Waits twice the slide time so the cards have settled before the layout group takes
        // control again.
        Invoke("Together", animationTime * 2);

    }

    public void Together() {
        // Turning the layout group back on lets it lay out the cards normally again. The top panel
        // and the scroll view then tween back to their resting positions.
        horizontalGroup.enabled = true;
        LeanTween.move(tTop.gameObject, tNormal.transform.position, 0.5f).setOnComplete(TopDown);
        LeanTween.move(scrollRect.gameObject, tInitialScroll.transform.position, 0.5f);
    }

    public void TopDown() {
        // Adds the new claim to the header counter here, after the animation, instead of
        // recounting in Init.
        tAmount.x++;

        lblAmount.text = string.Format("{0}/{1}", Mathf.RoundToInt(tAmount.x), Mathf.RoundToInt(tAmount.y));
        foreach(GameObject go in rootMain) {
            go.SetActive(true);
        }

        btnClose.gameObject.SetActive(true);
        InstantiateTitan();
    }

    /// <summary>
    /// The cards before and after the result card, filled by Opened and positioned by Scaled.
    /// </summary>
    List<GameObject> prev = new List<GameObject>();
    List<GameObject> post = new List<GameObject>();

    /// <summary>
    /// x holds the claimed total and y the element total for this box. Update compares them to
    /// decide whether the box is finished.
    /// </summary>
    Vector2 tAmount = Vector2.zero;
}
