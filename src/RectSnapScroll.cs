/*
 * Snaps a Unity ScrollRect so that a chosen item ends up at the centre of the view: vertically in
 * PilotsRectSnap and horizontally in ScrollRectSnap. While a target is set, each frame steps the
 * scroll position toward it at a fixed speed. Once the target's screen position passes the centre,
 * the remaining offset is corrected in one jump and the owning controller is told which item was
 * selected. Starting a drag clears the target and the selection. Ending a drag makes the
 * controller report the centred item, and snapping to it starts. BaseRectSnap routes Update and
 * the drag events into overridable hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;



/// <summary>
/// Forwards Unity's Update and drag messages to protected virtual hooks, so subclasses override
/// UpdateInternal, OnBeginDragInternal and OnEndDragInternal rather than the message methods
/// themselves.
/// </summary>
public abstract class BaseRectSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler
{
    protected Action OnBeginDragCallback;
    protected Action<GameObject> OnSnapEndCallback;
    public abstract void Init();

    public virtual void MoveImmediate()
    {
        
    }

    public virtual void Reset()
    {
        
    }
    public abstract void MoveTo(GameObject go);
    
    private void Update()
    {
        UpdateInternal();
    }
    
    protected virtual void UpdateInternal()
    {
        
    }

    public void SetOnBeginDragCallback(Action onBeginDrag)
    {
        this.OnBeginDragCallback = onBeginDrag;
    }

    public void SetOnSnapEndCallback(Action<GameObject> onSnapEnd)
    {
        this.OnSnapEndCallback = onSnapEnd;
    }
    
    protected virtual void OnBeginDragInternal()
    {
        
    }
    
    protected virtual void OnEndDragInternal()
    {
        
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The subclass hook runs before the registered callback, so the callback sees state the
        // hook has already cleared.
        OnBeginDragInternal();
        if (OnBeginDragCallback != null)
        {
            OnBeginDragCallback();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        OnEndDragInternal();
    }
}

public class PilotsRectSnap : UIBehaviour, IBeginDragHandler, IEndDragHandler
{
    public float snapSpeed;
    public ScrollRect scroll;
    public bool LerpV;
    public UIAcademyPilotsPanel controller;
    public bool moving = false;
    public float value;
    public GameObject target;
    public Transform center;
    public float dis;
    public bool oneTitan;


   
    void OnDestroy()
    {
        target = null;
        controller = null;
        scroll = null;
    }

    public void Init()
    {
        scroll.verticalNormalizedPosition = 0f;
    }
    
    /// <summary>
    /// Waits until the end of the current frame before setting the target and starting the snap.
    /// </summary>
    IEnumerator MoveToInit(GameObject initTitan)
    {
        moving = true;
        yield return new WaitForEndOfFrame();
        target = initTitan;
        LerpV = true;
    }

    void Update()
    {
       
        // The field value mirrors the current normalized position; the value and dis declared
        // inside the block below are locals that hide these fields, so the block never updates
        // them.
        value = scroll.verticalNormalizedPosition;

        if (LerpV && target != null)
        {
            // The target's first child is the anchor, converted to screen pixels with the main
            // camera.
            Vector3 viewport = RectTransformUtility.WorldToScreenPoint(Camera.main, target.transform.GetChild(0).position);
            float pos = viewport.y;
            float dis = viewport.y - Screen.height / 2f;

            // Direction sign: +1 when the anchor is above the screen's vertical midpoint,
            // otherwise -1, including exactly on it.
            float value = dis > 0 ? 1 : -1;

            float preValue = scroll.verticalNormalizedPosition;

            // Moves snapSpeed normalized units per second, scaled by frame time.
            scroll.verticalNormalizedPosition += value * snapSpeed * Time.deltaTime;

            float postValue = scroll.verticalNormalizedPosition;

            viewport = RectTransformUtility.WorldToScreenPoint(Camera.main, target.transform.GetChild(0).position);

            Vector3 centerVP = RectTransformUtility.WorldToScreenPoint(Camera.main,center.position);

            float posPost = viewport.y;
            dis = viewport.y - centerVP.y;
            // Stops once the offset's sign has flipped, meaning this step carried the anchor past
            // the screen position of the center transform.
            if (value > 0 && dis < 0 || value < 0 && dis > 0)
            {

                Debug.Log("Update acabose");
                
                controller.PilotPressed(target);
                LerpV = false;
                target = null;

                // Overshoot correction assumes a linear relation: factor is pixels moved per
                // normalized unit in this step. Example: the step changed the position by 0.02 and
                // the anchor moved -40 px, so factor is -2000; if the anchor ends 10 px below
                // centre, toFinal = 10 / -2000 = -0.005, which lifts it back by 10 px.
                float changeV = postValue - preValue;
                float changePos = posPost - pos;

                float factor = changePos / changeV;

                float toFinal = (centerVP.y - posPost) / factor;

                scroll.verticalNormalizedPosition += toFinal;
            }
        }
    }
    
    

    public void OnEndDrag(PointerEventData eventData)
    {
        moving = false;
        
        // Snapping resumes toward whichever item the controller reports as centred when the drag
        // ends.
        target = controller.GetCentered();
        LerpV = true;
        moving = false;
    }
    
    public void OnBeginDrag(PointerEventData eventData)
    {
        
        // Stops any snap in progress and clears the controller's selection while the user drags.
        LerpV = false;
        moving = true;
        target = null;
        controller.ClearSelected();
    }

    public void SetPiece(int aTarget)
    {
      
    }
    
    public void MoveTo(GameObject go)
    {
        // Snapping to go starts on the next Update.
        target = go;
        LerpV = true;
        moving = false;
    }
}

public class ScrollRectSnap : BaseRectSnap
{
    public float[] points;
    
    [Tooltip("How quickly the GUI snaps to each panel")]
    public float snapSpeed;

    [Tooltip("how many screens or pages are there within the content (steps)")]
    public int screens = 1;

    [Tooltip("Snap horizontally")]
    public bool snapInH = true;
 
    #region private vars
    private ScrollRect scroll;
    public bool LerpH = false;
   
    public IHangarController allianceHangarController;
    public HangarController hangarController;
      
    public bool moving = false;
    #endregion

    public float value;
    public GameObject target;
    public float dis;
    public bool oneTitan;
  
    
    void OnDestroy()
    {
        target = null;
        allianceHangarController = null;
        hangarController = null;
        scroll = null;
    }
    
    public override void Init()
    {
        // Must run before the first UpdateInternal, because the ScrollRect reference is only
        // fetched here.
        scroll = gameObject.GetComponent<ScrollRect>();
        scroll.horizontalNormalizedPosition = 0f;
  
    }
    

    IEnumerator MoveToInit(GameObject initTitan)
    {
        moving = true;
        yield return new WaitForEndOfFrame();
        target = initTitan;
        LerpH = true;
    }

    protected override void UpdateInternal()
    {
        // When an alliance controller is assigned, nothing below runs, so snapping and selection
        // here work only through hangarController.
        if (allianceHangarController != null) return;
        value = scroll.horizontalNormalizedPosition;

        if (LerpH && target != null)
        {
            Vector3 viewport = RectTransformUtility.WorldToScreenPoint(Camera.main, target.transform.GetChild(0).position);
            float posPre = viewport.x;
            // Here both the start and the end offset are measured from the screen's horizontal
            // midpoint.
            dis = viewport.x - Screen.width / 2f;

            float value = dis > 0 ? 1 : -1;

            float preValue = scroll.horizontalNormalizedPosition;
            
            scroll.horizontalNormalizedPosition += value * snapSpeed * Time.deltaTime;

            float postValue = scroll.horizontalNormalizedPosition;

            viewport = RectTransformUtility.WorldToScreenPoint(Camera.main, target.transform.GetChild(0).position);
            float posPost = viewport.x;
            dis = viewport.x - Screen.width / 2f;
            if (value > 0 && dis < 0 || value < 0 && dis > 0)
            {
                if (allianceHangarController == null)
                {
                    hangarController.SetSelected(target);
                }
                LerpH = false;
                target = null;

                // Same linear overshoot correction as the vertical variant, in horizontal pixels.
                float changeV = postValue - preValue;
                float changePos = posPost - posPre;

                float factor = changePos / changeV;

                float toFinal = (Screen.width / 2f - posPost) / factor;

                scroll.horizontalNormalizedPosition += toFinal;
            }
        }

        // Supplies a target after a drag ends. OnEndDragInternal sets LerpH without a target, so
        // this block waits until horizontal velocity falls below 200 and then asks for the centred
        // item. The block above starts snapping to it on the next frame.
        if (LerpH && !moving)
        {
            if (Mathf.Abs(scroll.velocity.x) < 200 && target == null)
            {
                if (allianceHangarController != null)
                {
                    target = allianceHangarController.GetCentered();
                }
                else
                {
                    target = hangarController.GetCentered();
                }
            
                LerpH = true;
                moving = false;
            }
        }
    }

    protected override void OnEndDragInternal()
    {
        // The target stays empty here; the velocity check in UpdateInternal fills it once inertia
        // slows.
        moving = false;
        LerpH = true;
    }
    
    protected override void OnBeginDragInternal()
    {
        LerpH = false;
        moving = true;
        target = null;
        if (allianceHangarController != null)
        {
            allianceHangarController.ClearSelected();
        }
        else
        {
            hangarController.ClearSelected();
        }
    }

    public override void MoveTo(GameObject go)
    {
        // Because the target is set directly, the snap skips the velocity wait.
        target = go;
        LerpH = true;
        moving = false;
    }
}
