/*
 * A draggable inventory button for one titan part: Init assigns the part and shows or hides the
 * button, and the drag handlers move it with the pointer and report to an ISliderReceiver.
 * OwnStart must run before dragging, since it records the home position and the canvas that
 * ScreenToCanvas needs. When a press or drop ends, the controller's answer decides whether the
 * piece snaps home at once or tweens back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class InventoryPiece : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public ISliderReceiver controller;
	public int initIndex;
	
	public Image slot;
	
	public Canvas canvas;
	
	bool fromAssembler;
	
	[HideInInspector] public PlayerTitanPart ptp;
	
	public Vector3 initialPos;
	
	public bool dragging;
	
	public bool initialaized = false;
	
	public RectTransform canvasRectTransform;
	
	public FullCardPiece card;
	
	public bool interactable = true;
	
	int fuseLimit = -1;
	
	void OnDestroy()
	{
		ptp = null;
		canvas = null;
		canvasRectTransform = null;
		
		controller = null;
		
		card = null;
		
		CleanUpUtils.CleanUp(ref slot);
	}
	
	public void OwnStart()
	{
		initialPos = GetComponent<RectTransform>().localPosition;
		
		canvas = MainMenuController.Instance.renderCanvas;
		
		canvasRectTransform = canvas.GetComponent<RectTransform>();
	}
	
	public void Init(PlayerTitanPart aPtp, ISliderReceiver aController, bool aFromAssembler, int aInitIdx = -1, int aFuseLimit = -1, bool staticPiece = false)
	{
		controller = aController;
		
		fromAssembler = aFromAssembler;
		
		initIndex = aInitIdx;
		
		fuseLimit = aFuseLimit;
		
		ptp = aPtp;
		
		// A null part hides the button; InventoryPage uses this for unused buttons.
		if (ptp != null)
		{
			card.Init(aPtp, null, false, false);
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
		
		// Static pieces keep their current position; others return to initialPos.
		if (!staticPiece)
		{
			GetComponent<RectTransform>().localPosition = initialPos;
		}
		
		if (slot != null)
		  slot.gameObject.SetActive(false);
		
		dragging = false;
		
		initialaized = true;
	}
	
	/// <summary>
	/// Moves the home position too, so later returns go to pos.
	/// </summary>
	public void SetPosition(Vector3 pos)
	{
		initialPos = pos;
		
		transform.localPosition = pos;
	}
	
	public void ButtonPressed()
	{
		// Presses are ignored while a drag is under way.
		if (dragging)
		{
			return;
		}
		
		if (controller.PiecePressed(this))
		{
			GetComponent<RectTransform>().localPosition = initialPos;
		}
		else
		{
			ReturnToInitPosion();
		}
		
		SoundManager.instance.PlayClick(ButtonClicks.NORMAL);
	}
	
	void EnableSlot()
	{
		if (slot != null)
		{
			slot.gameObject.SetActive(true);
		}
	}
	
	void DisableSlot()
	{
		if (slot != null)
		{
			slot.gameObject.SetActive(false);
		}
	}
	
	public void OnBeginDrag(PointerEventData eventData)
	{
		// Only pieces that have a part, are interactable and were set up with fromAssembler true
		// can be dragged.
		if ( ptp == null || !interactable || !fromAssembler)
		{
			return;
		}
		
		if (slot != null)
		{
			EnableSlot();
		}
		
		dragging = true;
		
		// Drawing it last among its siblings keeps the dragged piece above the others.
		transform.SetAsLastSibling();
		
		if (controller != null)
		{
			controller.CurrentPiece(this);
		}
	}
	
	public void OnDrag(PointerEventData eventData)
	{
		if ( ptp == null || !interactable || !fromAssembler)
		{
			return;
		}
		
		// Moves by the pointer's delta in canvas space; both the current and the previous screen
		// points are converted, so clamping at the canvas edge can shrink the step.
		Vector2 mouseUp = ScreenToCanvas(eventData.position);
	    Vector2 mouseDown = ScreenToCanvas(eventData.position - eventData.delta );

	    Vector2 returnD = mouseUp  - mouseDown; 

	    transform.localPosition += new Vector3(returnD.x, returnD.y, 0);
	
		dragging = true;
	
		if (controller != null)
		{
			controller.CurrentPiece(this);
		}
	}
	
	public void OnEndDrag(PointerEventData eventData)
	{
		dragging = false;
		
		if (ptp == null || !interactable || !fromAssembler)
		{
			return;
		}
		
		// True from the controller snaps the piece home instantly; false tweens it back and hides
		// the slot afterwards.
		if (controller.EndPieceDrag(this))
		{
			GetComponent<RectTransform>().localPosition = initialPos;
		}
		else
		{
			ReturnToInitPosion();
		}
		
		if (controller != null)
		{
			controller.CurrentPiece(null);
		}
	}
	
	public void ReturnToInitPosion()
	{
		gameObject.SetActive(true);
		
	    // The slot marker is hidden only when the 0.1 second tween ends.
	    LeanTween.move(GetComponent<RectTransform>(), initialPos, 0.1f).setOnComplete(DisableSlot);	
	}
	
	Vector3 ScreenToCanvas(Vector3 screenPosition)
    {
        Vector3 returnVector;
        Vector2 min;
        Vector2 max;
        Vector2 sizeDelta = canvasRectTransform.sizeDelta;
        // Overlay canvases, or camera canvases without a camera, use screen pixels directly,
        // clamped from zero to sizeDelta.
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay || (canvas.renderMode == RenderMode.ScreenSpaceCamera && canvas.worldCamera == null))
        {
            returnVector = screenPosition;
            min = Vector3.zero;
            max = sizeDelta;
        }
        else
        {
            // Otherwise the screen point is cast onto the canvas plane and made local; with
            // sizeDelta (1000,500) and pivot (0.5,0.5) the clamp range is -500..500 by -250..250.
            Ray ray = canvas.worldCamera.ScreenPointToRay(screenPosition);
            Plane plane = new Plane(canvasRectTransform.forward, canvasRectTransform.position);
            float dist;
            plane.Raycast(ray, out dist);
            Vector3 planePoint = ray.origin + ray.direction * dist;
            returnVector = canvasRectTransform.InverseTransformPoint(planePoint);
            min = -Vector2.Scale(sizeDelta, canvasRectTransform.pivot);
            max = Vector2.Scale(sizeDelta, Vector2.one - canvasRectTransform.pivot);
        }

        returnVector.x = Mathf.Clamp(returnVector.x, min.x, max.x);
        returnVector.y = Mathf.Clamp(returnVector.y, min.y, max.y);

        return returnVector;
    }

	public void SetInteractable(bool b)
	{
		interactable = b;
	}
	
	GameObject _currentTooltip;
	
	public void CurrentPiece(InventoryPiece piece)
	{
	}
}
