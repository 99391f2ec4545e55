// Stand-in addition (not Unity's surface): Unity's player loop, run frame by frame by the start or a test.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using UnityEngine;
namespace StandIn
{
	public static class EngineLoop
	{
		static readonly ConcurrentQueue<Action> _posted = new ConcurrentQueue<Action>();
		static readonly AutoResetEvent _wake = new AutoResetEvent(false);
		// Work from other threads (network replies) runs on the main thread at the start of the next frame.
		public static void Post(Action a) { _posted.Enqueue(a); _wake.Set(); }
		public static void RunFrame()
		{
			Time.Advance();
			Action a;
			while (_posted.TryDequeue(out a))
			{
				try { a(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
			}
			MonoBehaviour[] mbs = Lifecycle.Behaviours.ToArray();
			foreach (MonoBehaviour mb in mbs)
				if (!mb._started && mb._awoken && mb.isActiveAndEnabled) { mb._started = true; Messages.Run(mb, "Start"); }
			Send(mbs, "FixedUpdate");
			Send(mbs, "Update");
			Scheduler.TickInvokes();
			Scheduler.Tick(false);
			Send(mbs, "LateUpdate");
			Send(mbs, "OnGUI");
			Scheduler.Tick(true);
			Lifecycle.ProcessDestroys();
			UnityEngine.SceneManagement.SceneManager.ProcessPendingLoad();
		}
		static void Send(MonoBehaviour[] mbs, string message)
		{
			foreach (MonoBehaviour mb in mbs)
				if (mb._started && mb.isActiveAndEnabled && Messages.Has(mb, message)) Messages.Call(mb, message, null, false);
		}
		public static void RunFrames(int n) { for (int i = 0; i < n; i++) RunFrame(); }
		// Runs frames until done() holds (true) or maxFrames have run (false); waits a few ms a frame so replies can arrive.
		public static bool RunUntil(Func<bool> done, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (done()) return true;
				RunFrame();
				if (_posted.IsEmpty) _wake.WaitOne(5);
			}
			return done();
		}
	}
}
