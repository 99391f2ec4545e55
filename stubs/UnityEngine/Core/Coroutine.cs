// Stand-ins for UnityEngine.YieldInstruction, Coroutine and the yield instructions coroutines wait on.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine
{
	public class YieldInstruction { }
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _waitingOn;
		internal float _resumeAt;
		internal bool _done, _yieldAtEnd;
		internal int _yieldFrame;
	}
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;
		public bool isDone { get { return _isDone; } }
		/// <summary>
		/// Progress is only ever 0 or 1 here, while Unity reports fractional values as the
		/// operation runs.
		/// </summary>
		public float progress { get { return _isDone ? 1f : 0f; } }
		public event Action<AsyncOperation> completed;
		internal void Complete()
		{
			_isDone = true;
			if (completed != null) completed(this);
		}
	}
}
