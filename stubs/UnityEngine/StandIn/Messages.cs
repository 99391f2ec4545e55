// Stand-in machinery: finds and calls Unity messages (Awake, Update, SendMessage targets ...) by reflection, private ones too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
namespace StandIn
{
	internal static class Messages
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> _cache = new Dictionary<(Type, string), MethodInfo[]>();
		internal static MethodInfo[] Find(Type type, string name)
		{
			MethodInfo[] found;
			if (_cache.TryGetValue((type, name), out found)) return found;
			found = new MethodInfo[0];
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(m => m.Name == name && m.GetParameters().Length <= 1).ToArray();
				if (found.Length > 0) break;
			}
			_cache[(type, name)] = found;
			return found;
		}
		internal static bool Has(object target, string name) { return Find(target.GetType(), name).Length > 0; }
		// Calls the message; with rethrow false an exception is logged as Unity does and the caller goes on.
		internal static object Call(object target, string name, object arg, bool rethrow)
		{
			MethodInfo[] ms = Find(target.GetType(), name);
			if (ms.Length == 0) return null;
			MethodInfo m = ms.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? ms[0];
			object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
			try { return m.Invoke(target, args); }
			catch (TargetInvocationException e)
			{
				if (rethrow) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				UnityEngine.Debug.LogException(e.InnerException);
				return null;
			}
		}
		// Lifecycle messages: Start (or any message) that returns IEnumerator runs as a coroutine, as Unity does.
		internal static void Run(MonoBehaviour mb, string name, object arg = null)
		{
			if (!Has(mb, name)) return;
			IEnumerator e = Call(mb, name, arg, false) as IEnumerator;
			if (e != null) mb.StartCoroutine(e);
		}
		internal static void Send(GameObject[] targets, string name, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject g in targets)
				foreach (Component c in g._components.ToArray())
				{
					if (!(c is MonoBehaviour) || c._destroyed || !Has(c, name)) continue;
					received = true;
					Call(c, name, value, false);
				}
			if (!received && options == SendMessageOptions.RequireReceiver && targets.Length > 0)
				UnityEngine.Debug.LogError("SendMessage " + name + " has no receiver!");
		}
	}
}
