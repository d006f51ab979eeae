// Stand-in for Unity's Collider, BoxCollider and Rigidbody (no physics is simulated).
namespace UnityEngine
{
	public class Collider : Behaviour { }

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
	}

	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true;
	}
}
