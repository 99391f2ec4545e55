// Stand-in machinery: runs coroutines and Invoke/InvokeRepeating the way Unity's player loop does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace StandIn
{
	internal static class Scheduler
	{
		class Pending { public MonoBehaviour Owner; public string Method; public float At; public float Rate; }
		static readonly List<Coroutine> _running = new List<Coroutine>();
		static readonly List<Pending> _invokes = new List<Pending>();
		static bool _endPhase;
		internal static Coroutine Start(MonoBehaviour mb, IEnumerator routine)
		{
			if (routine == null) throw new ArgumentNullException("routine");
			if (!mb._gameObject.activeInHierarchy)
			{
				UnityEngine.Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { _owner = mb, _routine = routine };
			c._stack.Push(routine);
			_running.Add(c);
			Step(c);
			return c;
		}
		static void Finish(Coroutine c) { c._done = true; _running.Remove(c); }
		static void Step(Coroutine c)
		{
			while (!c._done)
			{
				IEnumerator top = c._stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { UnityEngine.Debug.LogException(e); Finish(c); return; }
				if (c._done) return;
				if (!more)
				{
					c._stack.Pop();
					if (c._stack.Count > 0) continue;
					Finish(c);
					foreach (Coroutine waiter in _running.Where(x => x._waitingOn == c).ToList()) { waiter._waitingOn = null; Step(waiter); }
					return;
				}
				object y = top.Current;
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { c._stack.Push(nested); continue; }
				c._waitingOn = y;
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null) c._resumeAt = Time.time + w._seconds;
				c._yieldFrame = Time.frameCount;
				c._yieldAtEnd = _endPhase;
				return;
			}
		}
		static bool Ready(Coroutine c, bool endOfFrame)
		{
			object y = c._waitingOn;
			if (y is WaitForEndOfFrame) return endOfFrame && (c._yieldFrame < Time.frameCount || !c._yieldAtEnd);
			if (endOfFrame || c._yieldFrame >= Time.frameCount) return false;
			if (y is WaitForSeconds) return Time.time >= c._resumeAt;
			if (y is Coroutine) return ((Coroutine)y)._done;
			if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
			return true;
		}
		internal static void Tick(bool endOfFrame)
		{
			_endPhase = endOfFrame;
			foreach (Coroutine c in _running.ToArray())
			{
				if (c._done) continue;
				if (c._owner._destroyed) { Finish(c); continue; }
				if (!Ready(c, endOfFrame)) continue;
				c._waitingOn = null;
				Step(c);
			}
			_endPhase = false;
		}
		internal static void Stop(MonoBehaviour mb, Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in _running.Where(c => c._owner == (object)mb && which(c)).ToList()) Finish(c);
		}
		internal static void Invoke(MonoBehaviour mb, string method, float time, float rate)
		{
			_invokes.Add(new Pending { Owner = mb, Method = method, At = Time.time + time, Rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string method)
		{
			_invokes.RemoveAll(p => p.Owner == (object)mb && (method == null || p.Method == method));
		}
		internal static bool IsInvoking(MonoBehaviour mb, string method)
		{
			return _invokes.Any(p => p.Owner == (object)mb && (method == null || p.Method == method));
		}
		internal static void TickInvokes()
		{
			foreach (Pending p in _invokes.Where(p => p.At <= Time.time).ToList())
			{
				if (!_invokes.Contains(p)) continue;
				if (p.Owner._destroyed) { _invokes.Remove(p); continue; }
				if (p.Rate < 0f) _invokes.Remove(p); else p.At += p.Rate;
				// A missing method is skipped silently here, and a method with one parameter is
				// called with null; Unity logs that the method couldn't be called.
				Messages.Call(p.Owner, p.Method, null, false);
			}
		}
	}
}
