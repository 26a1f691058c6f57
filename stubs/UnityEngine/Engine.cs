// Part of the stand-in for Unity: the scene graph, lifecycle messages, coroutines, Instantiate and the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class Engine
	{
		internal struct Invocation { public MonoBehaviour owner; public string method; public double due; public int frame; }

		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Coroutine> coroutines = new List<Coroutine>();
		internal static List<Invocation> invokes = new List<Invocation>();
		internal static List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		internal static bool assetMode, inFrame, endOfFrame;
		internal static int defer, buildDepth;
		static long counter;

		internal static bool building { get { return buildDepth > 0; } }

		internal static void Reset()
		{
			foreach (GameObject g in roots.ToArray()) DestroyNow(g);
			roots.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear();
			assetMode = inFrame = endOfFrame = false; defer = buildDepth = 0;
		}

		internal static void AddRoot(GameObject g)
		{
			if (!g.inScene) return;
			g.order = ++counter;
			roots.Remove(g);
			roots.Add(g);
		}

		internal static IEnumerable<GameObject> Tree(GameObject g, bool activeOnly)
		{
			if (activeOnly && !g.activeInHierarchy) yield break;
			var stack = new Stack<GameObject>();
			stack.Push(g);
			while (stack.Count > 0)
			{
				GameObject x = stack.Pop();
				if (x.destroyed || (activeOnly && !x.active)) continue;
				yield return x;
				for (int i = x.transform.children.Count - 1; i >= 0; i--) stack.Push(x.transform.children[i].gameObject);
			}
		}

		internal static List<GameObject> Objects(bool activeOnly = false) { return roots.ToArray().SelectMany(r => Tree(r, activeOnly)).ToList(); }

		static List<MonoBehaviour> Behaviours() { return Objects(true).SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList(); }

		internal static string RawPath(GameObject g) { return g.transform.parent == null ? g.name : RawPath(g.transform.parent.gameObject) + "/" + g.name; }

		// ---- lifecycle ----

		static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = new KeyValuePair<Type, string>(type, name);
			if (methods.TryGetValue(key, out MethodInfo m)) return m;
			for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsGenericMethod);
			return methods[key] = m;
		}

		internal static void Call(MonoBehaviour mb, string name, object arg = null)
		{
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) return;
			try
			{
				object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
				if (r is IEnumerator e) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void Message(GameObject g, string name, object arg, bool needReceiver)
		{
			bool found = false;
			foreach (MonoBehaviour mb in g.comps.OfType<MonoBehaviour>().ToArray())
				if (FindMethod(mb.GetType(), name) != null) { found = true; Call(mb, name, arg); }
			if (!found && needReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Sync(MonoBehaviour mb)
		{
			GameObject g = mb.go;
			if (defer > 0 || !g.inScene || mb.destroyed) return;
			if (!g.activeInHierarchy)
			{
				StopCoroutines(c => c.owner == mb);
				if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
				if (mb.destroyed || !g.activeInHierarchy) return;
			}
			if (mb.enabled != mb.enableSent) { mb.enableSent = mb.enabled; Call(mb, mb.enableSent ? "OnEnable" : "OnDisable"); }
		}

		internal static void SyncTree(GameObject g)
		{
			if (defer > 0 || !g.inScene) return;
			foreach (GameObject x in Tree(g, false).ToList())
				foreach (MonoBehaviour mb in x.comps.OfType<MonoBehaviour>().ToArray()) Sync(mb);
		}

		/// <summary>Runs a layout builder: its objects get their Awake/OnEnable only once it returns.</summary>
		internal static T Build<T>(Func<T> build, bool asAsset)
		{
			bool wasAsset = assetMode;
			assetMode |= asAsset; defer++; buildDepth++;
			try { return build(); }
			finally
			{
				assetMode = wasAsset; defer--; buildDepth--;
				if (defer == 0) foreach (GameObject r in roots.ToArray()) SyncTree(r);
			}
		}

		// ---- destroy ----

		internal static void QueueDestroy(Object o, double due) { destroyQueue.Add(new KeyValuePair<Object, double>(o, due)); }

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			// Destroying a Transform matches neither branch below and is silently ignored, whereas
			// Unity refuses it and logs an error.
			if (o is GameObject g)
			{
				List<GameObject> tree = Tree(g, false).ToList();
				var mbs = tree.SelectMany(x => x.comps.OfType<MonoBehaviour>()).ToList();
				foreach (MonoBehaviour mb in mbs) if (mb.enableSent && !mb.destroyed) { mb.enableSent = false; Call(mb, "OnDisable"); }
				foreach (MonoBehaviour mb in mbs) if (mb.awoken && !mb.destroyed) { Call(mb, "OnDestroy"); }
				foreach (GameObject x in tree) { x.destroyed = true; foreach (Component c in x.comps) c.destroyed = true; }
				StopCoroutines(c => c.owner.destroyed);
				invokes.RemoveAll(i => i.owner.destroyed);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
			}
			else if (o is Component c && !(c is Transform))
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable"); }
					if (mb.awoken) Call(mb, "OnDestroy");
					StopCoroutines(x => x.owner == mb);
					invokes.RemoveAll(i => i.owner == mb);
				}
				c.go.comps.Remove(c);
				c.destroyed = true;
			}
			else if (!(o is Component)) o.destroyed = true;
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.destroyed || !owner.go.inScene || !owner.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = name };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(Predicate<Coroutine> which)
		{
			foreach (Coroutine c in coroutines.ToArray()) if (which(c)) { c.done = true; coroutines.Remove(c); }
		}

		static void Step(Coroutine c)
		{
			bool more;
			try { more = c.routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (c.done) return;
			if (!more)
			{
				c.done = true;
				coroutines.Remove(c);
				foreach (Coroutine w in coroutines.ToArray()) if (w.wait == c && !w.done) Step(w);
				return;
			}
			object y = c.routine.Current;
			c.frame = Time.frameCount;
			c.wait = y is IEnumerator e2 ? StartCoroutine(c.owner, e2, null) : y;
			if (y is WaitForSeconds w2) c.until = Time.now + w2.seconds;
			if (y is WaitForEndOfFrame) c.frame = inFrame && !endOfFrame ? Time.frameCount : Time.frameCount + 1;
		}

		static bool Ready(Coroutine c)
		{
			object w = c.wait;
			if (w is WaitForEndOfFrame) return endOfFrame && Time.frameCount >= c.frame;
			if (endOfFrame) return false;
			if (w is Coroutine k) return k.done;
			if (w is WWW www) return www.isDone;
			if (w is AsyncOperation a) return a.isDone && Time.frameCount > c.frame;
			if (w is WaitForSeconds) return Time.frameCount > c.frame && Time.now >= c.until - 1e-6;
			return Time.frameCount > c.frame;
		}

		static void ResumeCoroutines()
		{
			foreach (Coroutine c in coroutines.ToArray()) if (!c.done && Ready(c)) Step(c);
		}

		// ---- frame ----

		static bool Live(MonoBehaviour mb) { return !mb.destroyed && mb.enabled && mb.awoken && mb.go.activeInHierarchy; }

		internal static void Frame(Action beforeUpdate, Action afterUpdate)
		{
			WWW.WaitPending(EngineHost.FrameStep);
			inFrame = true;
			Time.frameCount++;
			// deltaTime is a fixed step times timeScale rather than measured frame time as in
			// Unity, so game time advances by the same amount every frame.
			Time.deltaTime = EngineHost.FrameStep * Time.timeScale;
			Time.now += Time.deltaTime;
			try
			{
				Guard(beforeUpdate);
				var list = Behaviours();
				foreach (MonoBehaviour mb in list) if (!mb.started && Live(mb)) { mb.started = true; Call(mb, "Start"); }
				foreach (MonoBehaviour mb in list) if (mb.started && Live(mb)) Call(mb, "Update");
				Guard(afterUpdate);
				ResumeCoroutines();
				foreach (Invocation i in invokes.ToArray())
				{
					if (i.due > Time.now + 1e-6 || i.frame >= Time.frameCount) continue;
					invokes.Remove(i);
					if (i.owner.destroyed) continue;
					if (FindMethod(i.owner.GetType(), i.method) == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
					else Call(i.owner, i.method);
				}
				foreach (MonoBehaviour mb in Behaviours()) if (mb.started && Live(mb)) Call(mb, "LateUpdate");
				endOfFrame = true;
				ResumeCoroutines();
				endOfFrame = false;
				foreach (var d in destroyQueue.ToArray())
					if (d.Value <= Time.now + 1e-6) { destroyQueue.Remove(d); DestroyNow(d.Key); }
				SceneManagement.SceneManager.LoadPending();
			}
			finally
			{
				endOfFrame = inFrame = false;
				Input.EndFrame();
			}
		}

		static void Guard(Action a)
		{
			try { a?.Invoke(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		internal static void Broadcast(string message, object arg)
		{
			foreach (MonoBehaviour mb in Behaviours())
				if (!mb.destroyed) Call(mb, message, arg);
		}

		// ---- Instantiate ----

		internal static Object Clone(Object original, Vector3? position)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null)
			{
				// Objects that are neither GameObjects nor components are copied field by field,
				// with private and non-serialized fields included and reference fields shared,
				// whereas Unity's Instantiate copies only serialized data.
				var copy = (Object)MemberwiseClone.Invoke(original, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			defer++;
			try
			{
				root = CopyTree(src, null, map);
				root.name = src.name + "(Clone)";
				foreach (var pair in map.ToArray())
					if (pair.Key is Component c) Serial.Copy(c, (Component)pair.Value, map);
				if (position.HasValue) root.transform.position = position.Value;
			}
			finally { defer--; }
			SyncTree(root);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
		{
			var g = src.transform is RectTransform ? new GameObject(src.name, typeof(RectTransform)) : new GameObject(src.name);
			g.active = src.active;
			map[src] = g;
			map[src.transform] = g.transform;
			if (parent != null) { roots.Remove(g); g.transform.m_parent = parent; parent.children.Add(g.transform); }
			foreach (Component c in src.comps)
			{
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.comps.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children.ToArray()) CopyTree(child.gameObject, g.transform, map);
			return g;
		}

		internal static readonly MethodInfo MemberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
	}

	/// <summary>
	/// What Unity would serialize: public or [SerializeField] fields of plain values, engine objects, arrays,
	/// lists, UnityEvents and [Serializable] classes. Instantiate copies only these.
	/// </summary>
	internal static class Serial
	{
		static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

		static FieldInfo[] Fields(Type type)
		{
			if (cache.TryGetValue(type, out FieldInfo[] fs)) return fs;
			var list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
				list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.Where(f => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Can(f.FieldType)));
			return cache[type] = list.ToArray();
		}

		static bool Can(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return t.GetArrayRank() == 1 && Can(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Can(t.GetGenericArguments()[0]);
			return !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
		}

		internal static void Copy(object src, object dst, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in Fields(src.GetType())) f.SetValue(dst, Remap(f.GetValue(src), map));
		}

		static object Remap(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (v is Object o) return map.TryGetValue(o, out object r) ? r : o;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(Remap(a.GetValue(i), map), i);
				return n;
			}
			if (v is IList l)
			{
				var n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			if (v is UnityEventBase ev) return ev.CloneWith(d => RemapDelegate(d, map));
			object copy = Activator.CreateInstance(v.GetType(), true);
			Copy(v, copy, map);
			return copy;
		}

		static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
		{
			object target = d.Target;
			if (target is Object o) return map.TryGetValue(o, out object r) ? Delegate.CreateDelegate(d.GetType(), r, d.Method) : d;
			if (target == null || !target.GetType().IsDefined(typeof(CompilerGeneratedAttribute), false)) return d;
			object closure = Engine.MemberwiseClone.Invoke(target, null);
			foreach (FieldInfo f in closure.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (f.GetValue(closure) is Object fo && map.TryGetValue(fo, out object fr)) f.SetValue(closure, fr);
			return Delegate.CreateDelegate(d.GetType(), closure, d.Method);
		}

		/// <summary>A component written by a layout builder starts as Unity's editor would give it: no null strings, lists, events or curves.</summary>
		internal static void FillDefaults(object c)
		{
			foreach (FieldInfo f in Fields(c.GetType()))
			{
				Type t = f.FieldType;
				if (t.IsValueType || typeof(Object).IsAssignableFrom(t) || f.GetValue(c) != null) continue;
				if (t == typeof(string)) f.SetValue(c, "");
				else if (t.IsArray) f.SetValue(c, Array.CreateInstance(t.GetElementType(), 0));
				else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) f.SetValue(c, Activator.CreateInstance(t, true));
			}
		}
	}
}
