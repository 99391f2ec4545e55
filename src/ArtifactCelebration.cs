/*
 * Plays an artifact reveal popup as a chain of callbacks. Init resets the card, canvases and root
 * position and fades the background in; that fade's completion fades the data in, and its
 * completion slides the root into place before AnimFinished enables the fullscreen button. While
 * the chain runs, a single finished touch sets Time.timeScale to 20 to fast-forward it, and
 * AnimFinished restores 1. A click runs the reverse fades and scales the card back, and FadedOut
 * closes the popup and fires the optional callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArtifactCelebration : MonoBehaviour 
{
	public FullCardArtifact fullCard;

	public GameObject root;
	public Transform transformHidden;
	public Transform transformShown;
	
	public Text				lblTitanLevel;
	public GameObject		fullscreenButton;
	
	private ArtifactCelebrationData celebration;

	public	float			pieceScale = 0.8f;

	private float downSpeed = 0.5f;
	private float tFade = 0.15f;
	private Action closeCallback;

	public CanvasGroupFader  bgCanvas;
	public CanvasGroupFader  dataCanvas;
	
	/// <summary>
	/// Only the x component of the source piece's scale is kept, and it is reapplied to all three
	/// axes on fade-out.
	/// </summary>
	private float realPieceScale;

	private bool animInProgress;

	private void OnDestroy() {
		fullCard = null;
		root = null;
		transformHidden = null;
		transformShown = null;
		CleanPilot();
		fullscreenButton = null;
		bgCanvas = null;
	}

	private void CleanPilot() {
	}

	private void InstantiateTitan() {
		CleanPilot();
	}
	
	public void Init(ArtifactCelebrationData aCelebration, GameObject piece, Action aCloseCallback = null ) {
		this.animInProgress = false;
		this.celebration = aCelebration;
		this.closeCallback = aCloseCallback;
		this.fullCard.Init(celebration.artifact);
		
		this.root.transform.localPosition = transformHidden.localPosition;
		
		this.fullscreenButton.gameObject.SetActive(false);
		this.bgCanvas.canvasGroup.alpha = 0;
		this.dataCanvas.canvasGroup.alpha = 0;
		
		// The level is shown one higher than stored, so a stored level of 0 displays as 1.
		this.lblTitanLevel.text = LocalizationManager.Instance.GetText ("tid_celebration_titan_level", celebration.level + 1);

		// The card starts at the source piece's scale, and StartFadeInBg tweens it to pieceScale,
		// 0.8 by default, over tFade seconds.
		this.fullCard.gameObject.transform.localScale = piece.transform.localScale;
		this.realPieceScale = piece.transform.localScale.x;

		this.animInProgress = true;
		this.StartFadeInBg();
	}
	
	public void StartFadeInBg() {
		LeanTween.scale(fullCard.gameObject, Vector3.one * pieceScale, tFade);
		StartCoroutine(bgCanvas.StartFade(1, 0, 1/tFade, 0, StartFadeData));
	}
	
	public void StartFadeData() {
		StartCoroutine(dataCanvas.StartFade(1, 0, 1/tFade, 0, StartAnim));
	}
	
	public void StartAnim() {
		LeanTween.moveLocal( root, transformShown.localPosition, downSpeed ).setOnComplete( Moved );
	}
	public void Moved() {
		AnimFinished();
	}
	
	public void AnimFinished() {
		fullscreenButton.gameObject.SetActive(true);
		this.animInProgress = false;
		Time.timeScale = 1;
	}
	
	public void Clicked() {
		StartFadingOut();
	}

	private void Update() {
		if( !this.animInProgress ) return;

		if( Input.touchCount == 1 ) {
			Touch touch = Input.GetTouch(0);
			if( touch.phase == TouchPhase.Ended ) {
				Time.timeScale = 20;
			}
		}
	}
	
	public void StartFadingOut() {
		CleanPilot();
		
		// These are the intro fades with the first two arguments swapped; only the data fade
		// carries the FadedOut callback, so the popup closes when that fade completes.
		StartCoroutine( bgCanvas.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1/tFade, 0, null ) );
		StartCoroutine( dataCanvas.GetComponent<CanvasGroupFader>().StartFade(0, 1, 1/tFade, 0, FadedOut ) );
		LeanTween.scale(fullCard.gameObject, Vector3.one * this.realPieceScale, tFade);
	}

	public void FadedOut() {
		PopupManager.Instance.ClosePopup( base.gameObject.GetComponent<RectTransform>(), true, false, true );

		if(this.closeCallback != null) {
			this.closeCallback();
		}
	}
}
