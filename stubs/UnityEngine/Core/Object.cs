// Stand-in for UnityEngine.Object: instance ids, names, Unity's null semantics, Instantiate/Destroy.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine
{
	public class Object
	{
		static int _nextId;
		int _id = --_nextId;
		string _name = "";
		internal bool _destroyed;
		// A component carries its GameObject's name, as in Unity.
		public string name
		{
			get { Component c = this as Component; return c != null && !ReferenceEquals(c._gameObject, null) ? c._gameObject._name : _name; }
			set { Component c = this as Component; if (c != null && !ReferenceEquals(c._gameObject, null)) c._gameObject._name = value ?? ""; else _name = value ?? ""; }
		}
		public int GetInstanceID() { return _id; }
		internal void NewId() { _id = --_nextId; _destroyed = false; }
		public override string ToString() { return _destroyed ? "null" : name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }
		public override int GetHashCode() { return _id; }
		/// <summary>
		/// Unity also counts an object as null once its native side is gone; this stub goes only by
		/// the reference and the _destroyed flag.
		/// </summary>
		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static Object Instantiate(Object original) { return StandIn.Cloner.Clone(original); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object o = StandIn.Cloner.Clone(original);
			Transform t = o is GameObject ? ((GameObject)o).transform : o is Component ? ((Component)o).transform : null;
			if (t != null) { t.position = position; t.rotation = rotation; }
			return o;
		}
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Instantiate((Object)original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { StandIn.Lifecycle.Destroy(obj, t); }
		public static void DontDestroyOnLoad(Object target) { StandIn.Lifecycle.KeepOnLoad(target); }
		public static Object[] FindObjectsOfType(Type type) { return StandIn.Lifecycle.FindAll(type).ToArray(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return StandIn.Lifecycle.FindAll(typeof(T)).Cast<T>().ToArray(); }
	}
}
