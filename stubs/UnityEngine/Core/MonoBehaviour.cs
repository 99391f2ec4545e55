// Stand-in for UnityEngine.MonoBehaviour: messages, coroutines and Invoke run by StandIn.EngineLoop.
using System.Collections;
namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool _awoken, _started, _onEnableCalled;
		public Coroutine StartCoroutine(IEnumerator routine) { return StandIn.Scheduler.Start(this, routine); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator e = StandIn.Messages.Call(this, methodName, value, true) as IEnumerator;
			if (e == null) return null;
			Coroutine c = StartCoroutine(e);
			if (c != null) c._methodName = methodName;
			return c;
		}
		public void StopCoroutine(IEnumerator routine) { StandIn.Scheduler.Stop(this, c => c._routine == routine); }
		public void StopCoroutine(Coroutine routine) { StandIn.Scheduler.Stop(this, c => c == routine); }
		public void StopCoroutine(string methodName) { StandIn.Scheduler.Stop(this, c => c._methodName == methodName); }
		public void StopAllCoroutines() { StandIn.Scheduler.Stop(this, c => true); }
		public void Invoke(string methodName, float time) { StandIn.Scheduler.Invoke(this, methodName, time, -1f); }
	}
}
