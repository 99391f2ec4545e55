/*
 * Runs one forge card for a titan part, shown face down with the back image or face up with the
 * border image. Init sets the stats and border color, and when a controller is given it also
 * creates hidden rarity and stars effects. Animate flips the card once. With a controller,
 * WaitForEffect plays the effects, flips the card, may add a glow, then shows a celebration or
 * notifies the controller. A static count lets the last destroyed card clean up GLOWS.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class CardPiece : MonoBehaviour
{

	public Image back, border;

	public PieceTable pieceTable;
	public PlayerTitanPart ptp;
	public PieceCelebrationData celebration;



	/// <summary>
	/// hidden marks a face-down card; clicked marks one already flipped or flipping, which blocks
	/// further Animate calls.
	/// </summary>
	private bool hidden = true;
	private bool wobbling = false;
	private float t = 0, tRotate = 0.3f; // time variable
	public bool hasEffect { get; private set; }
	private Vector3[] listPoints;

	public Vector3 initialPos;

	public bool clicked = false;

	public NewForgeController controller;

	/// <summary>
	/// Counts cards whose Start has run; OnDestroy clamps the count at zero.
	/// </summary>
	static int _refCount;

	public void Init(PlayerTitanPart aPtp, NewForgeController aController = null, bool aHidden = true, float animSpeed = 0.3f, float delay = 0.0f)
	{
		this.delay = delay;
		tRotate = 0.3f;

		hasEffect = false;
		initScale = transform.localScale;
		GameObject obj;

		if (aController != null)
		{
			obj = SharedEffectsManager.Instance.GetReveal(aPtp.rarity);
			if (obj != null)
			{
				// Any earlier effect instance is destroyed first, so re-initializing a card leaves
				// only one of each.
				if (_rarityFx != null)
				{
					Destroy(_rarityFx);
					_rarityFx = null;
				}

				_rarityFx = ObjectsInstantiator.LoadObject(obj);

				_rarityFx.transform.SetParent(transform);
				_rarityFx.transform.localScale = Vector3.one;
				_rarityFx.transform.localPosition = Vector3.zero;

				_rarityFx.SetActive(false);
                hasEffect = true;
            }

			
			obj = SharedEffectsManager.Instance.GetStarsFx(aPtp.titanPart.titanCategory);
			if (obj != null)
            {
                if(_starsFx != null)
                {
                    Destroy(_starsFx);
                    _starsFx = null;
                }

                _starsFx = ObjectsInstantiator.LoadObject(obj);

                _starsFx.transform.SetParent(transform);
                _starsFx.transform.localScale = Vector3.one;
                _starsFx.transform.localPosition = Vector3.zero;

                _starsFx.SetActive(false);
                hasEffect = true;
            }
		}

		initialPos = transform.localPosition;
		hidden = aHidden;

		if (aController == null)
		{
			transform.localRotation = Quaternion.Euler(Vector3.zero);
		}
		else
        {
            transform.localRotation = Quaternion.identity;
		}

		ptp = aPtp;


		pieceTable.SetStats(ptp);

		int col = (int)ptp.titanPart.titanClass;

			border.color = TitanPart.GetColorForThisPiece(ptp);

		initialPos = transform.localPosition;
		
		controller = aController;
		
		// A face-up card counts as clicked and is turned 180 degrees, so Animate does nothing on
		// it.
		if (hidden)
		{
			clicked = false;
			back.gameObject.SetActive(true);
			border.gameObject.SetActive(false);
		}
		else
		{
			clicked = true;
			border.gameObject.SetActive(true);
			transform.localRotation = Quaternion.Euler(Vector3.up * 180);
			back.gameObject.SetActive(false);
		}

	}

	float valueX;
	float valueY;
	float movementSpeed;

	void Start()
	{
		_refCount++;
	}

	void OnDestroy()
	{
		// A card destroyed before its Start ran would push the count below zero, which is why it
		// is clamped.
		_refCount = (_refCount - 1 >= 0) ? _refCount - 1 : 0;
		_rarityFx = null;
		_starsFx = null;
		controller = null;
		ptp = null;
		pieceTable = null;
		CleanUpUtils.CleanUp(ref border);
		CleanUpUtils.CleanUp(ref back);
		if (_refCount <= 0)
		{
			CleanUpUtils.CleanUp(ref GLOWS);
		}
	}

	void OnEnable()
	{
        // Effects left on a card with no part assigned are destroyed when it is enabled.
        if(_rarityFx != null && ptp == null)
        {
            Destroy(_rarityFx);
        }

        if (_starsFx != null && ptp == null)
        {
            Destroy(_starsFx);
        }
    }

    public static List<GameObject> GLOWS;

    private void Update()
	{
		if (wobbling)
		{
			t += Time.deltaTime * movementSpeed;
			// The wobble offset follows a parametric curve of t using the random frequencies
			// valueX and valueY, scaled by 5 units around initialPos.
			float x = Mathf.Cos(t) *
		   (-2 * Mathf.Cos(valueX * t) - Mathf.Pow(Mathf.Sin(t / 12), 5) + Mathf.Exp(Mathf.Cos(t)));    // x
			float y = Mathf.Sin(t) * (-2 * Mathf.Cos(valueY * t) - Mathf.Pow(Mathf.Sin(t / 12), 5) + Mathf.Exp(Mathf.Cos(t)));

			transform.localPosition = initialPos +
			 new Vector3(y, x, 0) * 5;

		}


		if (clicked && hidden)
		{
			// During the flip, the back shows while the rotation's y component is above -0.5 and
			// the border shows once it is below; at exactly -0.5 neither shows.
			back.gameObject.SetActive(transform.localRotation.y > -0.5f);
			border.gameObject.SetActive(transform.localRotation.y < -0.5f);
		}
	}

	public void Wobble()
	{
		// Random frequencies from 3 to 5 and a speed from 0.25 to 0.5 give each card its own
		// wobble path.
		valueX = UnityEngine.Random.Range(3f, 5f);
		valueY = UnityEngine.Random.Range(3f, 5f);
		movementSpeed = UnityEngine.Random.Range(0.25f, 0.5f);
		wobbling = true;
	}

    public void Pressed()
    {
        Animate();
    }

    float delay;

	public void Animate()
	{
        if (this.gameObject == null || clicked)
        {
            return;
        }

        clicked = true;
        
        if (controller != null && _rarityFx != null)
		{
			_rarityFx.SetActive(true);
		}

		// Raises the frequencies to between 6 and 9 for any wobble that is still running.
		valueX = UnityEngine.Random.Range(6f, 9f);
		valueY = UnityEngine.Random.Range(6f, 9f);

		LeanTween.moveLocal(gameObject, initialPos, tRotate);
		if (controller == null)
		{
			if (delay == 0.0f)
			{
				LeanTween.rotateLocal(gameObject, Vector3.up * 180, tRotate).useEstimatedTime = true;
			}
			else
            {
                // These coroutines are started by method name, so renaming WaitForEffectRotate or
                // WaitForEffect stops the flip from starting.
                StartCoroutine("WaitForEffectRotate");
            }
		}
		else
		{
			StartCoroutine("WaitForEffect");
		}
	}

    private IEnumerator WaitForEffectRotate()
    {
        yield return StartCoroutine(Tools.WaitForRealSeconds(delay));
        LeanTween.rotateLocal(gameObject, Vector3.up * 180, tRotate).useEstimatedTime = true;
    }

    private GameObject _rarityFx;
	private GameObject _starsFx;
	private Vector3 initScale;

	IEnumerator WaitForEffect ()
	{
		if(_rarityFx != null)
		{
            // The rarity effect, switched on in Animate, plays for 1.33 seconds before it is
            // destroyed; the stars effect then plays for one second.
            yield return new WaitForSeconds(1.33f);
            Destroy(_rarityFx);
        }
        
        if (_starsFx != null)
        {
            _starsFx.SetActive(true);
            yield return new WaitForSeconds(1.0f);
            Destroy(_starsFx);
        }
        
		wobbling = false;

		LeanTween.rotate(gameObject, Vector3.up * 180, tRotate);

		// For a part of the top sub-category, a glow becomes the first child of the card's parent
		// so it draws behind the cards, and it takes the border color; GLOWS must already be
		// assigned.
		if(TitanPart.PartIsMaximumSubCategory(ptp))
        {
            GameObject glow = (GameObject)ObjectsInstantiator.LoadObject(SharedEffectsManager.Instance.spriteGlow);
            glow.transform.SetParent(transform.parent);
            glow.transform.SetSiblingIndex(0);
            glow.transform.localScale = Vector3.one;
            glow.transform.position = transform.position;
            glow.GetComponent<GlowSprite>().color = border.color;
            
            GLOWS.Add(glow);
        }

		yield return new WaitForSeconds(0.63f);

        // After 0.63 seconds, a celebration popup is shown and given PieceTurned as its callback;
        // otherwise the controller is notified directly.
        if (celebration != null && celebration.celebrationType != PieceCelebrationType.NONE)
        {
            ShowCelebration();
        }
        else if (controller != null)
        {
            controller.PieceTurned();
        }
	}

    public void ShowCelebration()
    {
        if(celebration.celebrationType != PieceCelebrationType.NONE)
        {
            PopupManager.Instance.ShowCelebrationPopup(celebration, transform.parent.gameObject, PieceTurned);
        }
    }

    public void PieceTurned()
    {
        if (controller != null)
        {
            controller.PieceTurned();
        }
    }

    /// <summary>
    /// Turns the card face down and makes it clickable again; its position and wobble are left
    /// unchanged.
    /// </summary>
    public void Reset()
    {
        gameObject.transform.localRotation = Quaternion.identity;
        clicked = false;
        back.gameObject.SetActive(true);
        border.gameObject.SetActive(false);
        hidden = true;
    }
}
