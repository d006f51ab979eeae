// Stand-in for Unity's Material and Shader: properties kept by name, no rendering.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		public static Shader Find(string name) { if (!shaders.TryGetValue(name, out var s)) shaders[name] = s = new Shader { name = name }; return s; }
		public bool isSupported { get { return true; } }
		public int renderQueue { get { return 3000; } }
		public static int PropertyToID(string name) { return name.GetHashCode(); }
	}

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Material() : this(Shader.Find("Diffuse")) { }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
		public Material(Material source) { shader = source.shader; name = source.name; renderQueue = source.renderQueue; props = new Dictionary<string, object>(source.props); }
		public Material(string contents) : this(Shader.Find(contents)) { }
		internal override Object Clone() { return new Material(this); }
		public Shader shader { get; set; }
		public int renderQueue { get; set; } = -1;
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Vector2 mainTextureOffset { get { return props.TryGetValue("_MainTex_ST_o", out var v) ? (Vector2)v : Vector2.zero; } set { props["_MainTex_ST_o"] = value; } }
		public Vector2 mainTextureScale { get { return props.TryGetValue("_MainTex_ST_s", out var v) ? (Vector2)v : Vector2.one; } set { props["_MainTex_ST_s"] = value; } }
		public bool HasProperty(string name) { return true; }
		public void SetColor(string name, Color value) { props[name] = value; }
		public Color GetColor(string name) { return props.TryGetValue(name, out var v) && v is Color c ? c : Color.white; }
		public void SetTexture(string name, Texture value) { props[name] = value; }
		public Texture GetTexture(string name) { return props.TryGetValue(name, out var v) ? v as Texture : null; }
		public void SetFloat(string name, float value) { props[name] = value; }
		public float GetFloat(string name) { return props.TryGetValue(name, out var v) && v is float f ? f : 0f; }
		public void SetInt(string name, int value) { props[name] = (float)value; }
		public void SetVector(string name, Vector4 value) { props[name] = value; }
		public Vector4 GetVector(string name) { return props.TryGetValue(name, out var v) && v is Vector4 f ? f : Vector4.zero; }
		public void SetTextureOffset(string name, Vector2 value) { props[name + "_o"] = value; }
		public void SetTextureScale(string name, Vector2 value) { props[name + "_s"] = value; }
		public void CopyPropertiesFromMaterial(Material m) { props = new Dictionary<string, object>(m.props); }
	}
}
