// Stand-in machinery for Object.Instantiate: clones a GameObject hierarchy, references into it remapped to the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
namespace StandIn
{
	internal static class Cloner
	{
		static readonly MethodInfo _memberwise = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		/// <summary>
		/// MemberwiseClone copies every field, including private and non-serialized ones; Unity's
		/// Instantiate copies only serialized fields and leaves the rest as a new instance starts
		/// them.
		/// </summary>
		static T Copy<T>(T o) where T : UnityEngine.Object { T c = (T)_memberwise.Invoke(o, null); c.NewId(); return c; }
		internal static UnityEngine.Object Clone(UnityEngine.Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject g = original as GameObject ?? (original as Component)?._gameObject;
			if (g == null)
			{
				UnityEngine.Object o = Copy(original);
				o.name = original.name + "(Clone)";
				return o;
			}
			Dictionary<UnityEngine.Object, UnityEngine.Object> map = new Dictionary<UnityEngine.Object, UnityEngine.Object>(ReferenceEqualityComparer.Instance);
			GameObject root = CopyTree(g, map);
			foreach (UnityEngine.Object c in map.Values) if (c is Component) Remap(c, map);
			root.name = g.name + "(Clone)";
			Transform rt = root._transform;
			rt._parent = null;
			if (g._transform._parent != null) { rt._localPosition = g._transform.position; rt._localRotation = g._transform.rotation; }
			Lifecycle.ActiveMayHaveChanged(root, false);
			return map[original];
		}
		static GameObject CopyTree(GameObject g, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
		{
			GameObject n = Copy(g);
			n._keep = false;
			map[g] = n;
			n._components = new List<Component>();
			foreach (Component c in g._components)
			{
				Component nc = Copy(c);
				nc._gameObject = n;
				MonoBehaviour mb = nc as MonoBehaviour;
				if (mb != null) { mb._awoken = mb._started = mb._onEnableCalled = false; Lifecycle.Behaviours.Add(mb); }
				n._components.Add(nc);
				map[c] = nc;
			}
			n._transform = (Transform)n._components[0];
			n._transform._children = new List<Transform>();
			Lifecycle.Register(n);
			foreach (Transform child in g._transform._children)
			{
				GameObject nc = CopyTree(child._gameObject, map);
				nc._transform._parent = n._transform;
				n._transform._children.Add(nc._transform);
			}
			return n;
		}
		// Fields are copied as they are; Objects inside the clone are remapped, lists and arrays copied, events start empty.
		static void Remap(UnityEngine.Object c, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
		{
			for (Type t = c.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (f.FieldType.IsValueType || f.FieldType == typeof(string) || t == typeof(Transform)) continue;
					object v = f.GetValue(c);
					object n = Convert(v, map);
					if (!ReferenceEquals(n, v)) f.SetValue(c, n);
				}
		}
		static object Convert(object v, Dictionary<UnityEngine.Object, UnityEngine.Object> map)
		{
			if (v == null) return null;
			UnityEngine.Object o = v as UnityEngine.Object;
			if (o != null) { UnityEngine.Object m; return map.TryGetValue(o, out m) ? m : v; }
			// Unity instead gives the clone the event's serialized (persistent) listeners, though
			// not listeners added at runtime.
			if (v is UnityEventBase) return Activator.CreateInstance(v.GetType(), true);
			Array a = v as Array;
			if (a != null)
			{
				Array n = (Array)a.Clone();
				if (!a.GetType().GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(Convert(n.GetValue(i), map), i);
				return n;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)Activator.CreateInstance(vt);
				foreach (object e in (IList)v) l.Add(Convert(e, map));
				return l;
			}
			// A plain nested object stays shared with the original here; Unity gives the clone its
			// own copy of a serializable class field.
			return v;
		}
	}
}
