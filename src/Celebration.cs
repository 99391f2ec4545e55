/*
 * Runs a celebration popup as a chain of callbacks. Init hides the panel, scales the card and
 * fades the background in. That fade's callback fades the data in, and the data fade's callback
 * slides the root into place. When the slide ends, the full-screen button appears and the time
 * scale goes back to 1. Clicked fades both groups out and scales the card back; FadedOut then
 * closes the popup and calls the close callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

// The celebration popup of a new or better titan piece, as ArtifactCelebration is for an artifact.
public class Celebration : MonoBehaviour
{
	public FullCardPiece fullCard;
	public GameObject root;
	public Transform transformHidden;
	public Transform transformShown;
	public GameObject lblTitleNewPiece;
	public GameObject lblTitleBetterPiece;
	public GameObject lblTitleTitanCompleted;
	public GameObject fullscreenButton;
	public CanvasGroupFader bgCanvas;
	public CanvasGroupFader dataCanvas;
	public float pieceScale = 0.8f;

	private PieceCelebrationData celebration;
	private Action closeCallback;
	private float downSpeed = 0.5f;
	private float tFade = 0.15f;
	private float realPieceScale;
	private bool animInProgress;

	private void OnDestroy() {
		fullCard = null;
		root = null;
		transformHidden = null;
		transformShown = null;
		fullscreenButton = null;
		bgCanvas = null;
		dataCanvas = null;
	}

	public void Init(PieceCelebrationData aCelebration, GameObject piece, Action aCloseCallback = null) {
		this.celebration = aCelebration;
		this.closeCallback = aCloseCallback;
		this.fullCard.Init(celebration.ptp);
		this.lblTitleNewPiece.SetActive(celebration.celebrationType == PieceCelebrationType.NEW);
		this.lblTitleBetterPiece.SetActive(celebration.celebrationType == PieceCelebrationType.BETTER);
		this.lblTitleTitanCompleted.SetActive(celebration.celebrationType == PieceCelebrationType.TITAN_COMPLETED);
		this.root.transform.localPosition = transformHidden.localPosition;
		this.fullscreenButton.SetActive(false);
		this.bgCanvas.canvasGroup.alpha = 0;
		this.dataCanvas.canvasGroup.alpha = 0;
		// The card starts at the scale of the piece it came from. realPieceScale keeps that
		// scale's x for the way back in Clicked.
		this.fullCard.transform.localScale = piece.transform.localScale;
		this.realPieceScale = piece.transform.localScale.x;
		// Lets Update listen for a tap until AnimFinished clears the flag.
		this.animInProgress = true;
		LeanTween.scale(fullCard.gameObject, Vector3.one * pieceScale, tFade);
		// A speed of 1/tFade is about 6.67 alpha per second, so a fade from 0 to 1 takes about
		// 0.15 seconds, the same as the scale tween.
		StartCoroutine(bgCanvas.StartFade(1, 0, 1 / tFade, 0, StartFadeData));
	}

	public void StartFadeData() {
		StartCoroutine(dataCanvas.StartFade(1, 0, 1 / tFade, 0, StartAnim));
	}

	public void StartAnim() {
		LeanTween.moveLocal(root, transformShown.localPosition, downSpeed).setOnComplete(AnimFinished);
	}

	public void AnimFinished() {
		fullscreenButton.SetActive(true);
		this.animInProgress = false;
		// Puts back the normal time scale, which a tap may have raised to 20.
		Time.timeScale = 1;
	}

	public void Clicked() {
		StartCoroutine(bgCanvas.StartFade(0, 1, 1 / tFade, 0, null));
		// Only this fade carries FadedOut, so the popup is closed once, after the data has faded.
		StartCoroutine(dataCanvas.StartFade(0, 1, 1 / tFade, 0, FadedOut));
		LeanTween.scale(fullCard.gameObject, Vector3.one * this.realPieceScale, tFade);
	}

	private void Update() {
		if (!this.animInProgress) return;
		// A tap speeds the animation up, as in the other celebrations.
		if (Input.touchCount == 1 && Input.GetTouch(0).phase == TouchPhase.Ended) {
			// Twenty times speed makes the rest of the intro nearly instant; AnimFinished sets it
			// back to 1.
			Time.timeScale = 20;
		}
	}

	public void FadedOut() {
		PopupManager.Instance.ClosePopup(base.gameObject.GetComponent<RectTransform>(), true, false, true);
		if (this.closeCallback != null) {
			this.closeCallback();
		}
	}
}
