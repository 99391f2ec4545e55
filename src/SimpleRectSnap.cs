/*
 * Moves rootToMove sideways so that the first child of a chosen object lines up with the
 * horizontal center of the screen. MoveTo only records the target; each update then runs a
 * two-state machine that slides the panel while a target is set and idles otherwise. Init must run
 * before updates so that both states exist. Starting a drag, jumping or finishing a slide clears
 * the target, which stops the motion.
 */
using UnityEngine;

public class SimpleRectSnap : BaseRectSnap
{
    public Transform rootToMove;
    public float snapSpeed;

    private GameObject _selected;

    private SimpleStateMachine _stateMachine = new SimpleStateMachine();

    protected override void OnDestroy()
    {
        _stateMachine.Destroy();
        _stateMachine = null;
        
        rootToMove = null;
        _selected = null;

        OnBeginDragCallback = null;
        OnSnapEndCallback = null;
    }

    protected override void OnBeginDragInternal()
    {
        base.OnBeginDragInternal();

        _selected = null;
    }

    public override void Init()
    {
        InitStateMachine();
    }

    private void InitStateMachine()
    {
        // Both states pick the next state from ShouldSnap, so the active state always follows
        // whether _selected is set; state 0 does nothing each frame.
        _stateMachine.InitState(0, new SimpleState
        {
            StateId = 0,
            NextStateId = () => ShouldSnap() ? 1 : 0,
            OnUpdate = (dt) => { }
        });
        _stateMachine.InitState(1, new SimpleState
        {
            StateId = 1,
            NextStateId = () => ShouldSnap() ? 1 : 0,
            OnUpdate = Snap
        });

        _stateMachine.SetInitialState(0);
    }

    private bool ShouldSnap()
    {
        return _selected != null;
    }

    public override void MoveTo(GameObject go)
    {
        _selected = go;
    }

    public override void MoveImmediate()
    {
        if (_selected == null)
            return;

        Transform selectedChild = _selected.transform.GetChild(0);
        Vector3 selectedPos = selectedChild.position;
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, selectedPos);

        // The screen center is mapped to a world point on the root's rectangle, and the x gap to
        // the child is added to the root. For example, a center at x=2 and a child at x=5 shift
        // the root by -3.
        Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        Vector3 worldPos;
        RectTransformUtility.ScreenPointToWorldPointInRectangle(rootToMove.GetComponent<RectTransform>(), screenCenter, Camera.main, out worldPos);

        Vector3 rootPos = rootToMove.transform.position;
        float diff = worldPos.x - selectedPos.x;
        rootPos.x += diff;

        rootToMove.transform.position = rootPos;

        _selected = null;
    }

    public override void Reset()
    {
        // Only world x is reset; y and z are kept.
        Vector3 pos = rootToMove.transform.position;
        pos.x = 0;
        rootToMove.transform.position = pos;
    }

    protected override void UpdateInternal()
    {
        _stateMachine.Update(Time.deltaTime);
    }

    private void Snap(float dt)
    {
        Transform selectedChild = _selected.transform.GetChild(0);
        Vector2 screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, selectedChild.position);
        float diffFromCenter = (Screen.width * 0.5f - screenPos.x);
        // A child exactly at center gets sign -1, takes one step left, then ends on the next
        // check.
        float sign = diffFromCenter > 0.0f ? 1.0f : -1.0f;

        Vector3 rootPos = rootToMove.transform.position;
        rootPos.x += sign * snapSpeed * Time.deltaTime;
        rootToMove.transform.position = rootPos;

        screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, selectedChild.position);
        diffFromCenter = (Screen.width * 0.5f - screenPos.x);

        // The slide ends once the child crosses center, so it may stop up to one step past it.
        if ((sign > 0.0f && diffFromCenter < 0.0f) ||
            (sign < 0.0f && diffFromCenter > 0.0f))
        {
            // The target is copied before clearing, so the callback gets the item while the
            // machine is already idle.
            GameObject selected1 = _selected;
            _selected = null;

            if (OnSnapEndCallback != null)
            {
                OnSnapEndCallback(selected1);
            }
        }
    }
}
