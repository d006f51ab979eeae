// Stand-in for what a real prefab holds beyond its placeholder: a plain prefab file `Resources/<path>.prefab` that the engine
// applies when it first makes the placeholder of that path (and so to each copy Instantiate makes of it).
//
// The file is a JSON object. Each key names a component reached from the prefab's root: a component type, then a chain of
// fields (`PumpkinController.garden.gridOfPumpkin`), where `:Type` takes another component on the object reached
// (`CollectionController.tableView:UIPanel`), a number takes that slot of an array or list (`Popup.slots.0`) and `/path`
// goes on to the part at that path below the object reached, made there as on any placeholder
// (`BankController.purchaseComponent/PurchasePackage1/price:UILabel`, `HelpController/swipe:BoxCollider` for a part no field
// names). Each value is an object whose keys set that component's fields or properties:
// - numbers, booleans, strings (an enum by name or number), an array of numbers for a vector, colour or rect, `null` to leave
//   a field empty as the prefab does;
// - for a GameObject, Transform or Component field: the path of a part below that component's object (`.` is the object
//   itself, a leading `../` its parent, a leading `/` the prefab's root), made there as a placeholder part carrying the
//   field's type; a list of paths for an array or list of them;
// - `"active": false` keeps the object a template (inactive).
// A part made for a field replaces the placeholder the engine had filled it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	static class PrefabFile
	{
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// Applies the prefab file of a placeholder prefab made for path, where there is one.
		internal static void Apply(GameObject root, string file)
		{
			if (file == null) return;
			using (var doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				foreach (var entry in doc.RootElement.EnumerateObject())
				{
					try { SetAll(Reach(root, entry.Name), entry.Value); }
					catch (Exception e) when (!(e is InvalidDataException)) { throw new InvalidDataException(file + ": " + entry.Name + ": " + e.Message, e); }
				}
			}
		}

		/// The object a key names: `Type(/path)?(.field(/path)?)*(:Type)?` from the root, each `/path` a part below the object
		/// reached, each `:Type` a component on the object reached.
		static object Reach(GameObject root, string key)
		{
			object cur = null;
			foreach (var seg in key.Split('.'))
			{
				var parts = seg.Split(':');
				var path = parts[0].Split(new[] { '/' }, 2);
				if (cur == null) cur = ComponentOf(root, path[0]);
				else if (path[0].Length > 0) cur = cur is IList list && int.TryParse(path[0], out var n) ? list[n] : Get(cur, path[0]);
				if (path.Length > 1 && cur != null) cur = GameObjectOf(cur).transform.Find(path[1])?.gameObject;
				for (int i = 1; i < parts.Length; i++) cur = ComponentOf(GameObjectOf(cur), parts[i]);
				if (cur == null) throw new InvalidDataException(key + ": " + seg + " is empty");
			}
			return cur;
		}

		static Component ComponentOf(GameObject g, string typeName)
		{
			var t = Engine.FindType(typeName);
			if (t == null) throw new InvalidDataException("no component type " + typeName);
			return g.GetComponent(t);
		}

		static GameObject GameObjectOf(object o) { return o as GameObject ?? (o as Component)?.gameObject; }

		static object Get(object o, string name)
		{
			var f = Field(o.GetType(), name);
			if (f != null) return f.GetValue(o);
			var p = o.GetType().GetProperty(name, Members);
			if (p == null) throw new InvalidDataException(o.GetType().Name + " has no field " + name);
			return p.GetValue(o);
		}

		static FieldInfo Field(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				var f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		static void SetAll(object target, JsonElement values)
		{
			foreach (var v in values.EnumerateObject())
			{
				if (v.Name == "active" && GameObjectOf(target) != null) { GameObjectOf(target).SetActive(v.Value.GetBoolean()); continue; }
				var f = Field(target.GetType(), v.Name);
				var p = f == null ? target.GetType().GetProperty(v.Name, Members) : null;
				if (f == null && p == null) throw new InvalidDataException(target.GetType().Name + " has no field " + v.Name);
				var type = f != null ? f.FieldType : p.PropertyType;
				var old = f != null ? f.GetValue(target) : p.CanRead ? p.GetValue(target) : null;
				var value = Convert(v.Value, type, target);
				if (f != null) f.SetValue(target, value); else p.SetValue(target, value);
				DropFilled(target, v.Name, old, value);
			}
		}

		static object Convert(JsonElement v, Type type, object owner)
		{
			if (v.ValueKind == JsonValueKind.Null) return null;
			if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var et = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
				var items = v.EnumerateArray().Select(e => Convert(e, et, owner)).ToList();
				if (type.IsArray) { var a = Array.CreateInstance(et, items.Count); for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i); return a; }
				var l = (IList)Activator.CreateInstance(type);
				foreach (var x in items) l.Add(x);
				return l;
			}
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var at = GameObjectOf(owner).transform;
				var path = v.GetString();
				if (path.StartsWith("/")) { while (at.parentT != null) at = at.parentT; path = path.Substring(1); }
				for (; path.StartsWith("../"); path = path.Substring(3)) at = at.parentT;
				var part = path == "." || path.Length == 0 ? at : at.Find(path);
				if (part == null) throw new InvalidDataException("no part " + path);
				return type == typeof(GameObject) ? part.gameObject : type == typeof(Transform) ? part : (object)part.gameObject.GetComponent(type);
			}
			if (type.IsEnum) return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt32());
			if (v.ValueKind == JsonValueKind.Array)
				return Activator.CreateInstance(type, v.EnumerateArray().Select(e => (object)e.GetSingle()).ToArray());
			if (type == typeof(string)) return v.GetString();
			if (type == typeof(bool)) return v.GetBoolean();
			return System.Convert.ChangeType(v.GetDouble(), type, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// The placeholder part the engine filled a field with (`<field>Holder/<field>`) goes when the file sets that field.
		static void DropFilled(object target, string field, object old, object value)
		{
			var owner = target as Component;
			var g = GameObjectOf(old);
			if (owner == null || g == null || ReferenceEquals(old, value)) return;
			var holder = g.transform.parentT;
			if (holder == null || holder.name != field + "Holder" || holder.parentT != owner.transform) return;
			foreach (var kept in (value as IList)?.Cast<object>() ?? new[] { value })
				for (var t = GameObjectOf(kept)?.transform; t != null; t = t.parentT) if (t == holder) return;
			Engine.DestroyNow(holder.gameObject);
		}
	}
}
