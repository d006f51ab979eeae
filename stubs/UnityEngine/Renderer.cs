// Stand-in for Unity's Renderer and MeshRenderer: material slots only, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		Material[] mats = new Material[0];
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public bool castShadows, receiveShadows;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public Material sharedMaterial { get { return mats.Length > 0 ? mats[0] : null; } set { if (mats.Length == 0) mats = new Material[1]; mats[0] = value; } }
		public Material material
		{
			get { if (mats.Length == 0) mats = new[] { new Material() }; else if (mats[0] == null) mats[0] = new Material(); return mats[0]; }
			set { sharedMaterial = value; }
		}
		public Material[] sharedMaterials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
		public Material[] materials { get { return (Material[])mats.Clone(); } set { sharedMaterials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }
}
