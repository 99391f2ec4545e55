// Stand-in for the LeanTween plug-in: each tween sets its end value at once and completes in the next frame
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
	internal static readonly List<LTDescr> pending = new List<LTDescr>();
	private static LTDescr Start(GameObject target, Vector3 to = default(Vector3))
	{
		var d = new LTDescr { target = target, to = to };
		pending.Add(d);
		NextFrame.Run(d.Complete);
		return d;
	}
	public static LTDescr move(GameObject gameObject, Vector3 to, float time) { gameObject.transform.position = to; return Start(gameObject); }
	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time) { rectTrans.anchoredPosition3D = to; return Start(rectTrans.gameObject, to); }
	public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time) { gameObject.transform.localPosition = to; return Start(gameObject); }
	public static LTDescr moveLocalY(GameObject gameObject, float to, float time)
	{
		var p = gameObject.transform.localPosition;
		gameObject.transform.localPosition = new Vector3(p.x, to, p.z);
		return Start(gameObject);
	}
	public static LTDescr moveSpline(GameObject gameObject, Vector3[] to, float time) { gameObject.transform.position = to[to.Length - 1]; return Start(gameObject); }
	public static LTDescr scale(GameObject gameObject, Vector3 to, float time) { gameObject.transform.localScale = to; return Start(gameObject); }
	public static LTDescr scale(RectTransform rectTrans, Vector3 to, float time) { rectTrans.localScale = to; return Start(rectTrans.gameObject); }
	public static LTDescr scaleX(GameObject gameObject, float to, float time)
	{
		var s = gameObject.transform.localScale;
		gameObject.transform.localScale = new Vector3(to, s.y, s.z);
		return Start(gameObject);
	}
	public static LTDescr rotate(GameObject gameObject, Vector3 to, float time) { gameObject.transform.eulerAngles = to; return Start(gameObject); }
	public static LTDescr rotateLocal(GameObject gameObject, Vector3 to, float time) { gameObject.transform.localEulerAngles = to; return Start(gameObject); }
	/// <summary>
	/// Leaves alpha unchanged; LeanTween fades it.
	/// </summary>
	public static LTDescr alpha(RectTransform rectTrans, float to, float time) { return Start(rectTrans.gameObject); }
	/// <summary>
	/// Runs the callback on the next frame whatever delayTime is; LeanTween waits that long.
	/// </summary>
	public static LTDescr delayedCall(float delayTime, Action callback) { return Start(null).setOnComplete(callback); }
	/// <summary>
	/// Cancelling only stops completion, since the end value is already set; LeanTween leaves the
	/// object where the tween stopped.
	/// </summary>
	public static void cancel(GameObject gameObject)
	{
		foreach (var d in pending)
		{
			if (d.target == gameObject) d.cancelled = true;
		}
	}
}
