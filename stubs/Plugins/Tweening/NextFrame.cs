// Stand-in helper for the tween plug-ins (LeanTween, iTween): runs their completions in the next frame's Update, so chained tweens advance one step a frame
using System;
using System.Collections.Generic;
using UnityEngine;

internal class NextFrame : MonoBehaviour
{
	private static NextFrame _runner;
	private static List<Action> _due = new List<Action>();
	public static void Run(Action action)
	{
		if (_runner == null)
		{
			var go = new GameObject("NextFrame");
			DontDestroyOnLoad(go);
			_runner = go.AddComponent<NextFrame>();
		}
		_due.Add(action);
	}
	private void Update()
	{
		var now = _due;
		_due = new List<Action>();
		foreach (var action in now) action();
	}
}
