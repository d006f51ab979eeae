// Stand-in for Unity's GameObject: components, activation, messages, Find; placeholders stand for missing prefabs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool placeholder;   // stands for a prefab: GetComponent adds what is missing, AddComponent fills null fields
		internal bool asset;         // a loaded prefab, not in the scene: no lifecycle
		internal bool built;         // made at run time by the game's code, not a part of a prefab: Find makes no missing child on it
		internal bool copy;          // made by Instantiate
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			asset = Engine.creatingAsset;
			built = !Engine.creatingAsset;
			tr = (Transform)AddRaw(typeof(Transform));
			Engine.Register(this);
			foreach (var t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return selfActive && (tr.parent == null || tr.parent.gameObject.activeInHierarchy); } }
		internal bool IsPlaceholder { get { return placeholder || (tr.parent != null && tr.parent.gameObject.IsPlaceholder); } }
		internal bool Live { get { return !destroyed && !asset && activeInHierarchy; } }

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			selfActive = value;
			Engine.Refresh(this);
		}

		internal Component AddRaw(Type t)
		{
			var prev = Engine.constructing; var prevAsset = Engine.creatingAsset;
			Engine.constructing = this; Engine.creatingAsset = false;
			try { var c = (Component)Activator.CreateInstance(t, true); c.go = this; components.Add(c); return c; }
			finally { Engine.constructing = prev; Engine.creatingAsset = prevAsset; }
		}
		// A component the game adds to a copy it has not placed yet is bare, as Unity's (a cell gets its table as the table takes it).
		public Component AddComponent(Type componentType) { return Add(componentType, !(copy && tr.parent == null)); }
		internal Component Add(Type componentType, bool fill)
		{
			var c = AddRaw(componentType);
			var holders = fill && IsPlaceholder ? Engine.Fill(c) : null;
			Engine.Refresh(this, c);
			if (holders != null) foreach (var h in holders) Engine.Refresh(h);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(string className) { var t = Engine.FindType(className); return t == null ? null : AddComponent(t); }

		public Component GetComponent(Type type)
		{
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			if (IsPlaceholder && !destroyed && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour))
				return Add(type, true);
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type) { var t = Engine.FindType(type); return t == null ? null : GetComponent(t); }
		public Component[] GetComponents(Type type) { return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray(); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			var found = GetComponentsInChildren(type, includeInactive).FirstOrDefault();
			return found ?? (IsPlaceholder && (includeInactive || activeInHierarchy) ? GetComponent(type) : null);
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T), false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component[] GetComponentsInChildren(Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(type, includeInactive, list);
			return list.ToArray();
		}
		void Collect(Type type, bool includeInactive, List<Component> list)
		{
			if (destroyed || !includeInactive && !activeInHierarchy) return;
			foreach (var c in components) if (!c.destroyed && type.IsInstanceOfType(c)) list.Add(c);
			foreach (var ch in tr.children.ToArray()) ch.gameObject.Collect(type, includeInactive, list);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray(); }

		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.Send(this, methodName, value, value != null) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName) { SendMessageUpwards(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, object value) { SendMessageUpwards(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessageUpwards(string methodName, SendMessageOptions options) { SendMessageUpwards(methodName, null, options); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options)
		{
			bool any = false;
			for (var t = tr; t != null; t = t.parent) any |= Engine.Send(t.gameObject, methodName, value, value != null);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			foreach (var t in tr.GetComponentsInChildren<Transform>(false)) any |= Engine.Send(t.gameObject, methodName, parameter, parameter != null);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		public static GameObject Find(string name) { return Engine.Find(name); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.SceneObjects().Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
