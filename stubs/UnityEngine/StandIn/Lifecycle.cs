// Stand-in machinery: the live objects, Awake/OnEnable/OnDisable/OnDestroy as Unity sends them, and end-of-frame destroys.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
namespace StandIn
{
	internal static class Lifecycle
	{
		static readonly List<GameObject> _all = new List<GameObject>();
		internal static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
		static readonly List<KeyValuePair<UnityEngine.Object, float>> _pendingDestroy = new List<KeyValuePair<UnityEngine.Object, float>>();
		internal static List<GameObject> Live() { return _all.Where(g => !g._destroyed).ToList(); }
		internal static void Register(GameObject g) { _all.Add(g); }
		internal static Component AddComponent(GameObject g, Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (!(g._transform is RectTransform)) ReplaceTransform(g);
				return g._transform;
			}
			if (typeof(Transform).IsAssignableFrom(type)) return g._transform;
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
					if (t != null && g.GetComponent(t) == null) AddComponent(g, t);
			Component c = (Component)Activator.CreateInstance(type, true);
			c._gameObject = g;
			g._components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				FillSerialized(mb);
				Behaviours.Add(mb);
				if (g.activeInHierarchy) { Awake(mb); OnEnable(mb); }
			}
			return c;
		}
		// As Unity's serializer does for a new component: a serialized string, array or list field left null starts empty.
		static void FillSerialized(object o)
		{
			for (Type t = o.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if (f.GetValue(o) != null || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(o, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(o, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(ft));
				}
		}
		static void ReplaceTransform(GameObject g)
		{
			Transform old = g._transform;
			RectTransform rt = new RectTransform();
			rt._gameObject = g;
			rt._parent = old._parent;
			rt._children = old._children;
			rt._localPosition = old._localPosition; rt._localRotation = old._localRotation; rt._localScale = old._localScale;
			if (old._parent != null) old._parent._children[old._parent._children.IndexOf(old)] = rt;
			foreach (Transform c in rt._children) c._parent = rt;
			g._components[0] = rt;
			g._transform = rt;
			old._destroyed = true;
		}
		internal static void Awake(MonoBehaviour mb)
		{
			if (mb._awoken || mb._destroyed) return;
			mb._awoken = true;
			Messages.Run(mb, "Awake");
		}
		internal static void OnEnable(MonoBehaviour mb)
		{
			if (mb._onEnableCalled || mb._destroyed || !mb._enabled || !mb._gameObject.activeInHierarchy) return;
			mb._onEnableCalled = true;
			Messages.Run(mb, "OnEnable");
		}
		static void OnDisable(MonoBehaviour mb)
		{
			if (!mb._onEnableCalled) return;
			mb._onEnableCalled = false;
			Messages.Run(mb, "OnDisable");
		}
		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || mb._gameObject == null || !mb._gameObject.activeInHierarchy) return;
			if (mb._enabled) { Awake(mb); OnEnable(mb); } else OnDisable(mb);
		}
		internal static void SetActive(GameObject g, bool value)
		{
			if (g._activeSelf == value) return;
			bool was = g.activeInHierarchy;
			g._activeSelf = value;
			ActiveMayHaveChanged(g, was);
		}
		internal static void ActiveMayHaveChanged(GameObject g, bool wasActive)
		{
			if (g.activeInHierarchy == wasActive) return;
			List<MonoBehaviour> mbs = g._transform.Walk().SelectMany(t => t._gameObject._components.OfType<MonoBehaviour>()).ToList();
			if (wasActive)
				foreach (MonoBehaviour mb in mbs) { OnDisable(mb); Scheduler.Stop(mb, c => true); }
			else
			{
				foreach (MonoBehaviour mb in mbs) if (mb._gameObject.activeInHierarchy) { Awake(mb); OnEnable(mb); }
			}
		}
		internal static void Destroy(UnityEngine.Object obj, float t)
		{
			if (ReferenceEquals(obj, null) || obj._destroyed) return;
			_pendingDestroy.Add(new KeyValuePair<UnityEngine.Object, float>(obj, Time.time + t));
		}
		internal static void ProcessDestroys()
		{
			var due = _pendingDestroy.Where(p => p.Value <= Time.time).ToList();
			_pendingDestroy.RemoveAll(p => p.Value <= Time.time);
			foreach (var p in due) DestroyNow(p.Key);
		}
		internal static void DestroyNow(UnityEngine.Object obj)
		{
			if (ReferenceEquals(obj, null) || obj._destroyed) return;
			GameObject g = obj as GameObject;
			if (g != null)
			{
				List<GameObject> gs = g._transform.Walk().Select(t => t._gameObject).ToList();
				foreach (GameObject x in gs) foreach (MonoBehaviour mb in x._components.OfType<MonoBehaviour>().ToList()) OnDisable(mb);
				foreach (GameObject x in gs)
				{
					foreach (Component c in x._components.ToList()) DestroyComponent(c);
					x._destroyed = true;
					_all.Remove(x);
				}
				if (g._transform._parent != null) g._transform._parent._children.Remove(g._transform);
				return;
			}
			Component comp = obj as Component;
			if (comp is Transform) { UnityEngine.Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
			if (comp != null)
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null) OnDisable(mb);
				DestroyComponent(comp);
				comp._gameObject._components.Remove(comp);
				return;
			}
			obj._destroyed = true;
		}
		static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null)
			{
				Scheduler.Stop(mb, x => true);
				Scheduler.CancelInvoke(mb, null);
				if (mb._awoken) Messages.Run(mb, "OnDestroy");
				Behaviours.Remove(mb);
			}
			c._destroyed = true;
		}
		internal static void KeepOnLoad(UnityEngine.Object target)
		{
			GameObject g = target as GameObject ?? (target as Component)?._gameObject;
			if (g == null) return;
			if (g._transform._parent != null) { UnityEngine.Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects."); return; }
			// Only a flag is set here; Unity also moves the object into its own DontDestroyOnLoad
			// scene.
			g._keep = true;
		}
		internal static UnityEngine.Object[] FindAllIncludingInactive(Type type) { return Find(type, Live()).ToArray(); }
		internal static IEnumerable<UnityEngine.Object> FindAll(Type type) { return Find(type, Live().Where(g => g.activeInHierarchy).ToList()); }
		static IEnumerable<UnityEngine.Object> Find(Type type, List<GameObject> live)
		{
			if (type == typeof(GameObject)) return live.Cast<UnityEngine.Object>();
			return live.SelectMany(g => g._components.ToList()).Where(c => type.IsInstanceOfType(c) && !c._destroyed).Cast<UnityEngine.Object>();
		}
		// Scene change: every root object not kept by DontDestroyOnLoad goes, with its children.
		internal static void UnloadScene()
		{
			foreach (GameObject g in Live().Where(g => g._transform._parent == null && !g._keep)) DestroyNow(g);
		}
	}
}
