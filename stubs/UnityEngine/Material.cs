// Stand-in for Unity's Material and Shader: properties kept by name, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// An unknown name makes and caches a new Shader here, so this never gives null. Unity's
		/// Shader.Find gives null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name }; return s; }
	}

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		internal Material() : this(Shader.Find("Diffuse")) { }
		internal override Object Clone() { return new Material(this); }
		public Shader shader { get; set; }
		public Texture mainTexture { get { return props.TryGetValue("_MainTex", out var v) ? v as Texture : null; } set { props["_MainTex"] = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string name, Color value) { props[name] = value; }
		Color GetColor(string name) { return props.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
	}
}
