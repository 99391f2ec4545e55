// Stand-in for UnityEngine.GameObject: holds a Transform and components, active state, tag and layer.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;
namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal List<Component> _components = new List<Component>();
		internal Transform _transform;
		internal bool _activeSelf = true;
		internal bool _keep;
		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, new Type[0]) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			_transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			StandIn.Lifecycle.Register(this);
			foreach (Type t in components)
				if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any value is accepted here, while Unity logs an error for a layer outside 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, while Unity throws when the tag is not defined in the
		/// project.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool isStatic { get; set; }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (_transform._parent == null || _transform._parent._gameObject.activeInHierarchy); } }
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
		/// <summary>
		/// This is always the active scene in this stub, while Unity gives the scene the object
		/// belongs to.
		/// </summary>
		public Scene scene { get { return SceneManager.GetActiveScene(); } }
		public void SetActive(bool value) { StandIn.Lifecycle.SetActive(this, value); }
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) { return StandIn.Lifecycle.AddComponent(this, componentType); }
		public Component GetComponent(Type type) { return _components.FirstOrDefault(c => type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { foreach (Component c in _components) if (c is T) return (T)(object)c; return default(T); }
		public T[] GetComponents<T>() { return _components.OfType<T>().ToArray(); }
		IEnumerable<Component> InChildren(bool includeInactive)
		{
			return _transform.Walk().Where(t => includeInactive || t._gameObject.activeInHierarchy).SelectMany(t => t._gameObject._components.ToList());
		}
		IEnumerable<Component> InParents(bool includeInactive)
		{
			for (Transform t = _transform; t != null; t = t._parent)
				if (includeInactive || t._gameObject.activeInHierarchy)
					foreach (Component c in t._gameObject._components.ToList()) yield return c;
		}
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return InChildren(includeInactive).OfType<T>().ToArray(); }
		public T GetComponentInParent<T>() { return InParents(false).OfType<T>().FirstOrDefault(); }
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string first = path.Split('/')[0];
				foreach (GameObject root in StandIn.Lifecycle.Live().Where(g => g._transform._parent == null && g.activeInHierarchy && g.name == first))
				{
					Transform t = path.Length == first.Length ? root._transform : root._transform.Find(path.Substring(first.Length + 1));
					if (t != null && t._gameObject.activeInHierarchy) return t._gameObject;
				}
				return null;
			}
			return StandIn.Lifecycle.Live().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { StandIn.Messages.Send(new[] { this }, methodName, value, options); }
	}
}
