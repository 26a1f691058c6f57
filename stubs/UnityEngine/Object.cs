// Part of the stand-in for Unity: Object, GameObject, Component, Behaviour, MonoBehaviour and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	/// <summary>
	/// min and max are dropped here, unlike Unity, whose RangeAttribute keeps them in public
	/// fields.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { internal Type type; public RequireComponent(Type requiredComponent) { type = requiredComponent; } }

	public class Object
	{
		string m_name = "";
		internal bool destroyed;

		public virtual string name { get { return m_name; } set { m_name = value; } }

		static bool Dead(Object o) { return (object)o == null || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return ReferenceEquals(a, b) || (Dead(a) && Dead(b)); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object u ? this == u : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null); }
		/// <summary>
		/// The rotation argument is ignored here, while Unity applies it to the clone.
		/// </summary>
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Engine.Clone(original, position); }

		public static void Destroy(Object obj, float t = 0f) { if (obj) Engine.QueueDestroy(obj, Time.now + t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			// For a child object the stub marks its root, so the whole tree survives a scene load.
			// Unity only accepts root objects and warns on a child without keeping it.
			if (go) go.transform.root.gameObject.ddol = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			return Engine.Objects(true).SelectMany(g => g.comps).FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> comps = new List<Component>();
		internal bool active = true, inScene, ddol;
		internal long order;
		Transform m_transform;

		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			inScene = !Engine.assetMode;
			Attach(components != null && components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			Engine.AddRoot(this);
			if (components != null) foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
		}

		void Attach(Component c) { c.go = this; comps.Add(c); if (c is Transform t) m_transform = t; }

		public Transform transform { get { return m_transform; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return !destroyed && active && (m_transform.parent == null || m_transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			Engine.SyncTree(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type != typeof(RectTransform) || m_transform is RectTransform) return m_transform;
				var rt = new RectTransform();
				rt.CopyFrom(m_transform);
				comps[comps.IndexOf(m_transform)] = rt;
				m_transform.destroyed = true;
				rt.go = this;
				return m_transform = rt;
			}
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true)) if (GetComponent(r.type) == null) AddComponent(r.type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (Engine.building) Serial.FillDefaults(c);
			if (c is MonoBehaviour mb) Engine.Sync(mb);
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type) { return comps.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed); }
		public T[] GetComponents<T>() { return comps.Where(c => c is T && !c.destroyed).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return Engine.Tree(this, !includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}

		public static GameObject Find(string name)
		{
			return Engine.Objects().FirstOrDefault(g => g.activeInHierarchy && (name.Contains("/") ? ("/" + Engine.RawPath(g)).EndsWith("/" + name.TrimStart('/')) : g.name == name));
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return go.GetComponentsInChildren<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool enabled
		{
			get { return m_Enabled; }
			set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Engine.Sync(mb); }
		}
		public bool isActiveAndEnabled { get { return m_Enabled && go != null && go.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableSent, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Engine.FindMethod(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			if (m.GetParameters().Length == 0 && value != null) { Debug.LogError("Calling function " + methodName + " with 1 parameter but the function requires 0."); return null; }
			object[] args = m.GetParameters().Length == 0 ? null : new[] { value };
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
		}
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(c => c.owner == this && c.methodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, due = Time.now + time, frame = Time.frameCount }); }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal object wait;
		internal int frame;
		internal double until;
		internal bool done;
	}
}
