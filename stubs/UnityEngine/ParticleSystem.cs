// Stand-in for Unity's ParticleSystem: its start colour only (nothing is emitted).
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}
}
