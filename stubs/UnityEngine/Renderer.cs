// Stand-in for Unity's Renderer and MeshRenderer: one material, nothing is drawn.
namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		Material mat;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}

	public class MeshRenderer : Renderer { }
}
