// Stand-in for the LeanTween plug-in: one tween; it ends on the next frame (the end value is already set)
using System;
using UnityEngine;

public class LTDescr
{
	internal GameObject target;
	internal bool cancelled;
	internal Vector3 to;
	private bool _loops;
	private bool _destroyOnComplete;
	private Action<object> _onCompleteObject;
	private object _onCompleteParam;
	private Action<Vector3> _onUpdateVector3;
	public Action onComplete;
	public bool useEstimatedTime;
	/// <summary>
	/// Ease and delay are ignored; LeanTween applies both.
	/// </summary>
	public LTDescr setEase(LeanTweenType easeType) { return this; }
	public LTDescr setDelay(float delay) { return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { this.useEstimatedTime = useEstimatedTime; return this; }
	public LTDescr setLoopPingPong() { _loops = true; return this; }
	public LTDescr setDestroyOnComplete(bool doesDestroy) { _destroyOnComplete = doesDestroy; return this; }
	public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
	public LTDescr setOnComplete(Action<object> onComplete) { _onCompleteObject = onComplete; return this; }
	public LTDescr setOnUpdateVector3(Action<Vector3> onUpdate) { _onUpdateVector3 = onUpdate; return this; }
	public LTDescr setOnCompleteParam(object onCompleteParam) { _onCompleteParam = onCompleteParam; return this; }
	internal void Complete()
	{
		LeanTween.pending.Remove(this);
		if (cancelled || _loops) return;
		// Called once, with the end value only; LeanTween calls it every frame along the way.
		if (_onUpdateVector3 != null) _onUpdateVector3(to);
		if (_destroyOnComplete && target != null) UnityEngine.Object.Destroy(target);
		if (onComplete != null) onComplete();
		if (_onCompleteObject != null) _onCompleteObject(_onCompleteParam);
	}
}
