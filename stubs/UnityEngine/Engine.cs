// Stand-in for the Unity player's engine loop: the frame, lifecycle messages, coroutines, Invoke, Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal sealed class Invocation { public MonoBehaviour owner; public string name; public double time; public float rate; }

		internal static GameObject constructing;
		internal static bool creatingAsset;
		static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, double>> delayed = new List<KeyValuePair<Object, double>>();
		internal static int frame;
		internal static double time;
		internal static string guiClickNext, guiClick;
		internal static bool inGUI;

		internal const float FrameTime = 1f / 30f;
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// The root GameObjects of the scene in creation order (active or not).
		public static IList<GameObject> Roots { get { return all.Where(g => !g.destroyed && !g.asset && g.transform.parentT == null).ToList(); } }
		internal static List<GameObject> SceneObjects() { return all.Where(g => !g.destroyed && !g.asset).ToList(); }
		internal static void Register(GameObject g) { all.Add(g); }

		/// A new root placeholder GameObject (GetComponent<T> on it or under it adds a T when missing).
		public static GameObject NewPlaceholder(string name) { var g = new GameObject(name); g.placeholder = true; g.built = false; return g; }

		/// The next frame's GUI.Button/GUI.Toolbar whose caption matches answers true.
		public static void ClickGUI(string caption) { guiClickNext = caption; }

		/// The device's network as Application.internetReachability reports it (a test may take it offline).
		public static NetworkReachability InternetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;


		public static void Reset()
		{
			foreach (var g in Roots) { try { DestroyNow(g); } catch (Exception e) { Debug.LogException(e); } }
			foreach (var g in all) { g.destroyed = true; foreach (var c in g.components) c.destroyed = true; }
			all.Clear(); coroutines.Clear(); invokes.Clear(); toDestroy.Clear(); delayed.Clear();
			WWW.pending.Clear();
			Resources.cache.Clear();
			frame = 0; time = 0;
			guiClick = guiClickNext = null;
			InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Random.Reset();
			PlayerPrefs.Reload();
		}

		public static void RunFrames(int n) { for (int i = 0; i < n; i++) Frame(); }
		public static void RunSeconds(float s) { RunFrames((int)Math.Round(s * 30f)); }

		public static void Frame()
		{
			for (int pass = 0; pass < 50; pass++)
			{
				var list = Behaviours().Where(b => !b.started && b.onEnabled).ToList();
				if (list.Count == 0) break;
				foreach (var b in list)
					if (!b.started && b.onEnabled && !b.destroyed) { b.started = true; Message(b, "Start"); }
			}
			foreach (var b in Behaviours()) if (b.started && b.onEnabled && !b.destroyed) Message(b, "Update");
			WWW.FinishPending(frame);
			RunCoroutines(false);
			RunInvokes();
			foreach (var b in Behaviours()) if (b.started && b.onEnabled && !b.destroyed) Message(b, "LateUpdate");
			guiClick = guiClickNext; guiClickNext = null; inGUI = true;
			try { foreach (var b in Behaviours()) if (b.onEnabled && !b.destroyed) Message(b, "OnGUI"); }
			finally { inGUI = false; guiClick = null; }
			RunCoroutines(true);
			foreach (var d in delayed.Where(d => d.Value <= time + 1e-6).ToList()) { delayed.Remove(d); if (!toDestroy.Contains(d.Key)) toDestroy.Add(d.Key); }
			while (toDestroy.Count > 0)
			{
				var list = toDestroy.ToList(); toDestroy.Clear();
				foreach (var o in list) DestroyNow(o);
			}
			frame++;
			time += FrameTime;
		}

		static List<MonoBehaviour> Behaviours()
		{
			var list = new List<MonoBehaviour>();
			foreach (var g in all.ToArray())
				if (!g.destroyed && !g.asset)
					foreach (var c in g.components) if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
			return list;
		}

		// ---- messages by reflection ----
		static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();
		static MethodInfo[] Methods(Type t, string name)
		{
			if (methodCache.TryGetValue((t, name), out var found)) return found;
			var list = new List<MethodInfo>();
			for (var bt = t; bt != null && bt != typeof(MonoBehaviour) && bt != typeof(Behaviour) && bt != typeof(Component); bt = bt.BaseType)
				foreach (var m in bt.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition())) list.Add(m);
			return methodCache[(t, name)] = list.ToArray();
		}

		/// Calls the method named name on c (private too); hasArg picks the one-parameter form. Exceptions are logged.
		internal static object CallMethod(Component c, string name, object arg, bool hasArg, out bool found)
		{
			var ms = Methods(c.GetType(), name);
			found = ms.Length > 0;
			if (!found) return null;
			var m = ms.FirstOrDefault(x => x.GetParameters().Length == (hasArg ? 1 : 0)) ?? ms[0];
			var ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try { return m.Invoke(c, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
			catch (ArgumentException e) { Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": " + e.Message); }
			return null;
		}

		/// A message: runs the method, and when it returns IEnumerator runs it as a coroutine.
		internal static bool Message(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
		{
			var r = CallMethod(mb, name, arg, hasArg, out bool found);
			if (r is IEnumerator e && !mb.destroyed) StartCoroutine(mb, e, null);
			return found;
		}

		internal static bool Send(GameObject g, string name, object arg, bool hasArg)
		{
			if (g == null || !g.activeInHierarchy) return false;
			bool any = false;
			foreach (var c in g.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) any |= Message(mb, name, arg, hasArg);
			return any;
		}

		static List<GameObject> Subtree(GameObject g)
		{
			var list = new List<GameObject> { g };
			for (int i = 0; i < list.Count; i++) foreach (var c in list[i].transform.children) list.Add(c.gameObject);
			return list;
		}

		/// Brings the lifecycle in line with activation: Awake, OnEnable, OnDisable for g and everything under it.
		internal static void Refresh(GameObject g)
		{
			if (g.destroyed) return;
			foreach (var o in Subtree(g))
				foreach (var c in o.components.ToArray()) Refresh(o, c);
		}

		/// The lifecycle of one component: what AddComponent runs for the added component alone.
		internal static void Refresh(GameObject o, Component c)
		{
			if (!(c is MonoBehaviour mb) || mb.destroyed) return;
			if (o.Live)
			{
				if (!mb.awoken) { mb.awoken = true; Message(mb, "Awake"); }
				if (mb.destroyed || !o.Live) return;
				if (mb.enabledFlag && !mb.onEnabled) { mb.onEnabled = true; Message(mb, "OnEnable"); }
				else if (!mb.enabledFlag && mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
			}
			else if (mb.onEnabled)
			{
				mb.onEnabled = false; Message(mb, "OnDisable");
				StopCoroutines(x => x.owner == mb);
			}
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (mb.go != null && !mb.go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { owner = mb, root = routine, methodName = methodName };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.Where(which).ToList()) c.done = true;
			coroutines.RemoveAll(c => c.done);
		}

		static void Step(Coroutine co)
		{
			co.waitingFor = null; co.endOfFrame = false; co.resumeTime = 0;
			while (!co.done)
			{
				var top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.done = true; break; }
				if (co.done) break;
				if (!moved) { co.stack.Pop(); if (co.stack.Count == 0) co.done = true; continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				co.resumeFrame = frame + 1;
				if (y is WaitForSeconds w) co.resumeTime = time + w.seconds;
				else if (y is WaitForEndOfFrame) { co.endOfFrame = true; co.resumeFrame = inEndOfFrame ? frame + 1 : frame; }
				else if (y is Coroutine || y is WWW) co.waitingFor = y;
				break;
			}
		}
		static bool inEndOfFrame;

		static bool Ready(Coroutine c, bool endOfFrame)
		{
			if (c.done || c.endOfFrame != endOfFrame || frame < c.resumeFrame || time + 1e-6 < c.resumeTime) return false;
			if (c.waitingFor is Coroutine child) return child.done;
			if (c.waitingFor is WWW w) return w.isDone;
			return true;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			inEndOfFrame = endOfFrame;
			try
			{
				foreach (var c in coroutines.ToList())
				{
					if (c.owner == null || c.owner.destroyed) { c.done = true; continue; }
					if (Ready(c, endOfFrame)) Step(c);
				}
			}
			finally { inEndOfFrame = false; }
			coroutines.RemoveAll(c => c.done);
		}

		// ---- Invoke ----
		internal static void AddInvoke(MonoBehaviour mb, string name, float delay, float rate)
		{
			invokes.Add(new Invocation { owner = mb, name = name, time = time + delay, rate = rate });
		}

		static void RunInvokes()
		{
			foreach (var inv in invokes.ToList())
			{
				if (!invokes.Contains(inv)) continue;
				if (inv.owner == null || inv.owner.destroyed) { invokes.Remove(inv); continue; }
				if (time + 1e-6 < inv.time) continue;
				if (inv.rate > 0f) inv.time += inv.rate; else invokes.Remove(inv);
				CallMethod(inv.owner, inv.name, null, false, out bool found);
				if (!found) Debug.LogError("Trying to Invoke method: " + inv.owner.GetType().Name + "." + inv.name + " couldn't be called.");
			}
		}

		// ---- Destroy ----
		internal static void Destroy(Object o, float t)
		{
			if (t > 0f) delayed.Add(new KeyValuePair<Object, double>(o, time + t));
			else if (!toDestroy.Contains(o)) toDestroy.Add(o);
		}

		internal static void DestroyNow(Object o)
		{
			if (o == null || o.destroyed) return;
			if (o is GameObject g)
			{
				var objs = Subtree(g);
				foreach (var og in objs)
					foreach (var c in og.components.ToArray())
						if (c is MonoBehaviour mb && mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
				foreach (var og in objs)
					foreach (var c in og.components.ToArray())
						if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Message(mb, "OnDestroy");
				g.transform.SetParentRaw(null);
				foreach (var og in objs)
				{
					og.destroyed = true;
					foreach (var c in og.components) c.destroyed = true;
					all.Remove(og);
				}
				DropOwned(c => c.owner.go != null && c.owner.go.destroyed);
			}
			else if (o is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (o is Component comp)
			{
				if (comp is MonoBehaviour mb)
				{
					if (mb.onEnabled) { mb.onEnabled = false; Message(mb, "OnDisable"); }
					if (mb.awoken) Message(mb, "OnDestroy");
				}
				comp.destroyed = true;
				comp.go?.components.Remove(comp);
				DropOwned(c => c.owner == comp);
			}
			else o.destroyed = true;
		}

		static void DropOwned(Func<Coroutine, bool> which)
		{
			StopCoroutines(c => c.owner == null || c.owner.destroyed || which(c));
			invokes.RemoveAll(i => i.owner == null || i.owner.destroyed);
		}

		// ---- Find ----
		internal static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				var parts = name.Trim('/').Split(new[] { '/' }, 2);
				var starts = rooted ? Roots : SceneObjects();
				foreach (var g in starts)
				{
					if (g.name != parts[0] || !g.activeInHierarchy) continue;
					var t = parts.Length > 1 ? g.transform.Find(parts[1], false) : g.transform;
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		internal static IEnumerable<Object> FindObjects(Type type)
		{
			foreach (var g in SceneObjects())
			{
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) yield return g;
				foreach (var c in g.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		static readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();
		internal static Type FindType(string name)
		{
			if (typeCache.TryGetValue(name, out var t)) return t;
			foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				try { t = asm.GetTypes().FirstOrDefault(x => (x.Name == name || x.FullName == name) && typeof(Component).IsAssignableFrom(x)); }
				catch (ReflectionTypeLoadException) { }
				if (t != null) break;
			}
			return typeCache[name] = t;
		}

		// ---- serialized fields, placeholder filling, Instantiate ----
		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
		/// The fields Unity would serialize: public or [SerializeField], not static/readonly/[NonSerialized]. For the engine's own
		/// components, all their fields.
		internal static FieldInfo[] SerializedFields(Type t)
		{
			if (fieldCache.TryGetValue(t, out var fs)) return fs;
			var list = new List<FieldInfo>();
			for (var bt = t; bt != null && bt != typeof(MonoBehaviour) && bt != typeof(Behaviour) && bt != typeof(Component) && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					if (bt.Assembly == typeof(Engine).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true)) list.Add(f);
				}
			return fieldCache[t] = list.ToArray();
		}

		static readonly List<Type> fillChain = new List<Type>();
		static readonly List<GameObject> filled = new List<GameObject>();
		/// Fills the null GameObject/Transform/Component fields of a component on a placeholder with new placeholder children.
		/// Each sits in a holder of its own, as a prefab's parts sit in their containers, and the holders are returned.
		/// As with a prefab, every field is set before any of the new objects wakes (the caller's Refresh does that).
		internal static List<GameObject> Fill(Component c)
		{
			var holders = new List<GameObject>();
			var t = c.GetType();
			if (t.Assembly == typeof(Engine).Assembly) return holders;
			fillChain.Add(t);
			var prevAsset = creatingAsset;
			creatingAsset = true;
			try
			{
				foreach (var f in SerializedFields(t))
				{
					var ft = f.FieldType;
					// Unity deserializes a serialized array or list as empty, never null.
					if (ft.IsArray && ft.GetArrayRank() == 1 && f.GetValue(c) == null) { f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0)); continue; }
					if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && f.GetValue(c) == null) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
					if (ft != typeof(GameObject) && !typeof(Component).IsAssignableFrom(ft)) continue;
					if (ft.IsAbstract || ft == typeof(Component) || ft == typeof(Behaviour) || ft == typeof(MonoBehaviour) || fillChain.Contains(ft)) continue;
					if (f.GetValue(c) is Object cur && !cur.destroyed) continue;
					// A part of a prefab points at the component of that type that it sits in (a cell at its table).
					Component up = null;
					if (typeof(Component).IsAssignableFrom(ft) && ft != typeof(Transform))
						for (var p = c.transform.parentT; p != null && up == null; p = p.parentT) up = p.go.components.FirstOrDefault(x => !x.destroyed && ft.IsInstanceOfType(x));
					if (up != null) { f.SetValue(c, up); continue; }
					var holder = new GameObject(f.Name + "Holder"); holder.placeholder = true;
					var child = new GameObject(f.Name);
					filled.Add(holder); filled.Add(child); holders.Add(holder);
					holder.transform.SetParentRaw(c.transform);
					child.transform.SetParentRaw(holder.transform);
					f.SetValue(c, ft == typeof(GameObject) ? child : ft == typeof(Transform) ? child.transform : (object)child.AddComponent(ft));
				}
			}
			finally
			{
				creatingAsset = prevAsset;
				fillChain.RemoveAt(fillChain.Count - 1);
				if (fillChain.Count == 0) { foreach (var g in filled) g.asset = c.go.asset; filled.Clear(); }
			}
			return holders;
		}

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation)
		{
			if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.go;
			if (src == null)
			{
				var clone = original.Clone();
				clone.name = original.name + "(Clone)";
				return clone;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			var prev = creatingAsset;
			creatingAsset = true;
			GameObject copy;
			try { copy = CopyTree(src, null, map); }
			finally { creatingAsset = prev; }
			foreach (var kv in map)
				if (kv.Key is Component sc && !(sc is Transform))
					foreach (var f in SerializedFields(sc.GetType()))
					{
						var v = CopyValue(f.GetValue(sc), map, 0);
						if (v != Skip) f.SetValue(kv.Value, v);
					}
			copy.name = src.name + "(Clone)";
			if (position.HasValue) copy.transform.position = position.Value;
			if (rotation.HasValue) copy.transform.rotation = rotation.Value;
			foreach (var g in Subtree(copy)) g.asset = false;
			Refresh(copy);
			return map[original];
		}

		static GameObject CopyTree(GameObject src, GameObject parent, Dictionary<Object, Object> map)
		{
			var g = new GameObject(src.name) { layer = src.layer, tag = src.tag };
			g.selfActive = src.selfActive; g.built = src.built; g.copy = true; g.placeholder = parent == null ? src.IsPlaceholder : src.placeholder;   // a copied part of a placeholder stays one
			map[src] = g; map[src.transform] = g.transform;
			var t = g.transform;
			t.localPosition = src.transform.localPosition; t.localRotation = src.transform.localRotation; t.localScale = src.transform.localScale;
			if (parent != null) t.SetParentRaw(parent.transform);
			foreach (var c in src.components.ToArray())
			{
				if (c is Transform || c.destroyed) continue;
				var nc = g.AddRaw(c.GetType());
				if (c is Behaviour b) ((Behaviour)nc).enabledFlag = b.enabledFlag;
				map[c] = nc;
			}
			foreach (var ch in src.transform.children.ToArray()) if (!ch.destroyed) CopyTree(ch.gameObject, g, map);
			return g;
		}

		static readonly object Skip = new object();
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
			var t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 8) return Skip;
			if (v is Array a)
			{
				var na = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) { var e = CopyValue(a.GetValue(i), map, depth + 1); na.SetValue(e == Skip ? null : e, i); }
				return na;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var nl = (IList)Activator.CreateInstance(t);
				foreach (var e in (IList)v) { var x = CopyValue(e, map, depth + 1); nl.Add(x == Skip ? null : x); }
				return nl;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Assembly != typeof(object).Assembly)
			{
				object n;
				try { n = Activator.CreateInstance(t, true); } catch (MissingMethodException) { n = RuntimeHelpers.GetUninitializedObject(t); }
				foreach (var f in SerializedFields(t)) { var x = CopyValue(f.GetValue(v), map, depth + 1); if (x != Skip) f.SetValue(n, x); }
				return n;
			}
			return Skip;
		}
	}
}
