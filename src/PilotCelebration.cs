/*
 * Plays the popup that celebrates a new or upgraded pilot. Init sets the card, titles, pilot image
 * and current stats, resets positions and transparency, then starts a chain of steps. The
 * background fades in while the card scales, then the data fades in, then root slides to its shown
 * spot, and for upgrades the bonus panel slides out before AnimFinished enables the fullscreen
 * button. Clicked reverses the fades, closes the popup and calls the optional close callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PilotCelebration : MonoBehaviour
{
    public FullPilotCard fullCard;
    public GameObject lblTitleBetterPiece;
    public GameObject lblTitleNewPiece;
    public GameObject root;
    public Transform transformHidden;
    public Transform transformShown;
    public Image rootPilotNew;
    public UINewAcademyPilot academyPilot;

    public GameObject fullscreenButton;

    private PilotCelebrationData celebration;

    private GameObject objTitan;
    private string titanUri;
    private System.Action closeCallback;


    public float pieceScale = 0.8f;
    private string iKey = "celebration";
    /// <summary>
    /// downSpeed is the duration of each slide and tFade the duration of each fade. The fades
    /// receive 1/tFade, which is about 6.67 for 0.15.
    /// </summary>
    private float downSpeed = 0.5f;
    private float tFade = 0.15f;

    public CanvasGroupFader bgCanvas;
    public CanvasGroupFader dataCanvas;
    private float realPieceScale;

    public Text lblDamage;
    public Text lblArmor;
    public Text lblSpeed;
    public Text lblResistance;

    public Text lblDamagePlus;
    public Text lblArmorPlus;
    public Text lblSpeedPlus;
    public Text lblResistancePlus;

    public Transform tBonusCollapsed;
    public Transform tBonusExtended;

    public GameObject rootBonus;

    /// <summary>
    /// This flag enables the tap-to-speed-up in Update. It is true from the end of Init until
    /// AnimFinished.
    /// </summary>
    bool animInProgress;

	private void OnDestroy()
	{
        fullCard = null;
        lblTitleBetterPiece = null;
        lblTitleNewPiece = null;
        root = null;
        transformHidden = null;
        transformShown = null;
        CleanPilot();
        fullscreenButton = null;
        bgCanvas = null;
        lblDamage = null;
        lblArmor = null;
        lblSpeed = null;
        lblResistance = null;
        lblDamagePlus = null;
        lblArmorPlus = null;
        lblSpeedPlus = null;
        lblResistancePlus = null;
	}

    void CleanPilot()
    {      
    }
    void InstantiateTitan()
    {
        CleanPilot();
    }
	
	public void Init(PilotCelebrationData aCelebration, GameObject piece, System.Action aCloseCallback = null)
	{
        animInProgress = false;
		celebration = aCelebration;
		closeCallback = aCloseCallback;
		fullCard.Init(celebration.pilot, false, false, 0.3f);
        lblTitleBetterPiece.gameObject.SetActive(celebration.celebrationType == PilotCelebrationType.UPGRADE);
        lblTitleNewPiece.gameObject.SetActive(celebration.celebrationType == PilotCelebrationType.NEW);
		
		// Starting hidden and fully transparent makes each Init replay the whole entrance.
		root.transform.localPosition = transformHidden.localPosition;
        fullscreenButton.gameObject.SetActive(false);
        bgCanvas.canvasGroup.alpha = 0f;
        dataCanvas.canvasGroup.alpha = 0f;
        // The card starts at the source piece's scale, and realPieceScale keeps its x so the
        // fade-out can shrink the card back.
        fullCard.transform.localScale = piece.transform.localScale;
        realPieceScale = piece.transform.localScale.x;

        // Stats come from the player's current pilot entry, which the upgrade branch compares
        // against the old values in the celebration data.
        var pBase = PlayerManager.Instance.player.pilots[celebration.pilot];

        if (celebration.celebrationType == PilotCelebrationType.NEW)
        {
            academyPilot.gameObject.SetActive(false);
            rootPilotNew.gameObject.SetActive(true);
            SharedImagesManagerEx.Instance.SetPilotFull(rootPilotNew, celebration.pilot, false);
            lblArmorPlus.gameObject.SetActive(false);
            lblDamagePlus.gameObject.SetActive(false);
            lblResistancePlus.gameObject.SetActive(false);
            lblSpeedPlus.gameObject.SetActive(false);
        }
        else if (celebration.celebrationType == PilotCelebrationType.UPGRADE)
        {
            academyPilot.gameObject.SetActive(true);
            rootPilotNew.gameObject.SetActive(false);
            academyPilot.Init(celebration.pilot, null, false);
            // Each bonus is the current stat minus the value saved before the upgrade, so armor of
            // 120 now against 100 before shows +20. A stat that did not rise keeps its label
            // hidden.
            int armorDiff = pBase.GetArmorStat() - celebration.oldArmor;
            int damageDiff = pBase.GetDamageStat() - celebration.oldDamage;
            int resDiff = pBase.GetResistance() - celebration.oldRes;
            int speedDiff = pBase.GetSpeedStat() - celebration.oldSpeed;
            lblArmorPlus.text = string.Format("+{0}", armorDiff);
            lblDamagePlus.text = string.Format("+{0}", damageDiff);
            lblResistancePlus.text = string.Format("+{0}", resDiff);
            lblSpeedPlus.text = string.Format("+{0}", speedDiff);
            lblArmorPlus.gameObject.SetActive(armorDiff > 0);
            lblDamagePlus.gameObject.SetActive(damageDiff > 0);
            lblResistancePlus.gameObject.SetActive(resDiff > 0);
            lblSpeedPlus.gameObject.SetActive(speedDiff > 0);
        }

        lblArmor.text = pBase.GetArmorStat().ToString();
        lblDamage.text = pBase.GetDamageStat().ToString();
        lblResistance.text = pBase.GetResistance().ToString();
        lblSpeed.text = pBase.GetSpeedStat().ToString();

        rootBonus.transform.localPosition = tBonusCollapsed.transform.localPosition;

        animInProgress = true;
        StartFadeInBg();
	}

    public void StartFadeInBg()
    {
        LeanTween.scale(fullCard.gameObject, Vector3.one * pieceScale, tFade);
        // StartFadeData runs when this fade completes and in turn chains StartAnim.
        this.StartCoroutine(bgCanvas.StartFade(1f, 0f, 1f/tFade, 0f, StartFadeData));
    }

    public void StartFadeData()
    {
        this.StartCoroutine(dataCanvas.StartFade(1f, 0f, 1f / tFade, 0f, StartAnim));
    }

	public void StartAnim()
	{
		LeanTween.moveLocal(root, transformShown.localPosition, downSpeed).setOnComplete(Moved);
	}
	
	public void Moved()
    {
        if (celebration.celebrationType == PilotCelebrationType.UPGRADE)
        {
            LeanTween.moveLocal(rootBonus, tBonusExtended.localPosition, downSpeed).setOnComplete(AnimFinished);
        }
        else
        {
            AnimFinished();
        }
	}

    public void AnimFinished()
    {
        fullscreenButton.gameObject.SetActive(true);
        animInProgress = false;
        // Resets any speed-up that Update set after a tap.
        Time.timeScale = 1f;
    }
	
	public void Clicked()
	{
		StartFadingOut();
	}

    void Update()
    {
        if (!animInProgress) return;
        if (Input.touchCount == 1)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Ended)
            {
                // A single touch that ends during the animation runs the game at 20x, so the
                // sequence plays through quickly.
                Time.timeScale = 20f;
            }
        }
    }

    public void StartFadingOut()
	{
		CleanPilot();
        // Both canvases fade out together, but only the data fade's completion triggers FadedOut.
        this.StartCoroutine(bgCanvas.GetComponent<CanvasGroupFader>().StartFade(0f, 1f, 1f / tFade, 0f, null));
        this.StartCoroutine(dataCanvas.GetComponent<CanvasGroupFader>().StartFade(0f, 1f, 1f / tFade, 0f, FadedOut));
        LeanTween.scale(fullCard.gameObject, Vector3.one * realPieceScale, tFade);
	}

    public void FadedOut()
    {
		PopupManager.Instance.ClosePopup(gameObject.GetComponent<RectTransform>());
        if (closeCallback != null)
        {
            closeCallback();
        }
    }
}
