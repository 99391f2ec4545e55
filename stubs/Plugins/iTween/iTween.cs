// Stand-in for the iTween plug-in: ScaleTo/MoveTo set their end value at once; "oncomplete" is sent on the next frame
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType { linear, easeInQuad, easeInOutQuad, easeOutExpo, easeOutElastic }
	public enum LoopType { none, loop, pingPong }
	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}
	private static void Launch(GameObject target, Hashtable args)
	{
		var method = args["oncomplete"] as string;
		if (method == null || args.ContainsKey("looptype")) return;
		var receiver = args["oncompletetarget"] as GameObject ?? target;
		var param = args["oncompleteparams"];
		NextFrame.Run(() =>
		{
			if (receiver != null) receiver.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		});
	}
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		if (args["scale"] is Vector3 && !args.ContainsKey("looptype")) target.transform.localScale = (Vector3)args["scale"];
		Launch(target, args);
	}
	public static void ScaleTo(GameObject target, Vector3 scale, float time) { target.transform.localScale = scale; }
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args); }
	public static void ScaleFrom(GameObject target, Vector3 scale, float time) { }
	public static void MoveTo(GameObject target, Hashtable args)
	{
		if (args["position"] is Vector3)
		{
			if (args["islocal"] is bool && (bool)args["islocal"]) target.transform.localPosition = (Vector3)args["position"];
			else target.transform.position = (Vector3)args["position"];
		}
		Launch(target, args);
	}
	public static void PunchScale(GameObject target, Vector3 amount, float time) { }
	public static void ShakePosition(GameObject target, Vector3 amount, float time) { }
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args); }
	/// <summary>
	/// Rotation is unchanged; iTween turns it by amount times 360 degrees.
	/// </summary>
	public static void RotateBy(GameObject target, Vector3 amount, float time) { }
	/// <summary>
	/// Like ColorTo, leaves colour unchanged; iTween fades it to the given alpha.
	/// </summary>
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args); }
	public static void FadeTo(GameObject target, float alpha, float time) { }
	public static void FadeFrom(GameObject target, Hashtable args) { Launch(target, args); }
	public static void ColorTo(GameObject target, Hashtable args) { Launch(target, args); }
	/// <summary>
	/// oncomplete messages already queued are still sent; iTween's Stop prevents them.
	/// </summary>
	public static void Stop(GameObject target) { }
}
