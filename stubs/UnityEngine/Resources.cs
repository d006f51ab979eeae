// Stand-in for Unity's Resources: text assets from Engine.ResourcesPath, placeholders for art and prefabs (with their prefab files, PrefabFile.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".text", ".md" };
		static readonly string[] prefabExtension = { ".prefab" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null) return null;
			var type = systemTypeInstance ?? typeof(Object);
			path = path.Replace('\\', '/').Trim('/');
			string file = FindFile(path, textExtensions);
			Type kind;
			// An untyped load with no text file always yields an object, picked by a .prefab file
			// or by Guess; Unity returns null for a path that holds no asset.
			if (type == typeof(TextAsset) || type == typeof(Object) && file != null) kind = typeof(TextAsset);
			else if (type == typeof(Object)) kind = FindFile(path, prefabExtension) != null ? typeof(GameObject) : Guess(path);
			else if (typeof(Component).IsAssignableFrom(type)) kind = typeof(GameObject);
			else kind = type;
			if (kind == typeof(TextAsset) && file == null) return null;
			var key = kind.FullName + "|" + path.ToLowerInvariant();
			if (!cache.TryGetValue(key, out var o) || o.destroyed)
			{
				string last = path.Substring(path.LastIndexOf('/') + 1);
				if (kind == typeof(TextAsset)) o = new TextAsset(File.ReadAllBytes(file));
				else if (kind == typeof(GameObject))
				{
					var prev = Engine.creatingAsset;
					Engine.creatingAsset = true;
					try { var g = new GameObject(last); g.placeholder = true; o = g; PrefabFile.Apply(g, FindFile(path, prefabExtension)); }
					finally { Engine.creatingAsset = prev; }
				}
				else if (kind == typeof(Texture) || kind == typeof(Texture2D)) o = new Texture2D(2, 2);
				else if (kind == typeof(Shader)) o = Shader.Find(path);
				else if (typeof(Object).IsAssignableFrom(kind) && !kind.IsAbstract && kind.GetConstructor(Type.EmptyTypes) != null) o = (Object)Activator.CreateInstance(kind);
				else return null;
				if (!(o is GameObject)) o.name = last;
				cache[key] = o;
			}
			if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return type.IsInstanceOfType(o) ? o : null;
		}

		// An untyped Load of something that is not a text asset: sounds by folder, prefabs by folder or by a PascalCase name, else a texture.
		static Type Guess(string path)
		{
			var parts = path.Split('/');
			var folders = parts.Take(parts.Length - 1).Select(p => p.ToLowerInvariant()).ToList();
			if (folders.Any(f => f.Contains("sound") || f.Contains("audio") || f == "bgm" || f == "se" || f.Contains("music"))) return typeof(AudioClip);
			if (folders.Any(f => f.Contains("prefab"))) return typeof(GameObject);
			var last = parts[parts.Length - 1];
			if (!folders.Any(f => f.Contains("texture")) && last.All(char.IsLetter) && last.Count(char.IsUpper) >= 2 && char.IsUpper(last[0])) return typeof(GameObject);
			return typeof(Texture2D);
		}

		// The file for path (without extension) with one of the extensions, matched case-insensitively, or null.
		static string FindFile(string path, string[] extensions)
		{
			string dir = Engine.ResourcesPath;
			var parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1; i++)
			{
				if (!Directory.Exists(dir)) return null;
				var d = Directory.GetDirectories(dir).FirstOrDefault(x => string.Equals(Path.GetFileName(x), parts[i], StringComparison.OrdinalIgnoreCase));
				if (d == null) return null;
				dir = d;
			}
			if (!Directory.Exists(dir)) return null;
			var last = parts[parts.Length - 1];
			return Directory.GetFiles(dir).Where(f => string.Equals(Path.GetFileNameWithoutExtension(f), last, StringComparison.OrdinalIgnoreCase)
				&& extensions.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault();
		}
	}
}
