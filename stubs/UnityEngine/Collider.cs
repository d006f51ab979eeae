// Stand-in for Unity's Collider, BoxCollider and Rigidbody (no physics is simulated).
namespace UnityEngine
{
	public class Collider : Behaviour
	{
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic, useGravity = true, detectCollisions = true;
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f;
		public void AddForce(Vector3 force) { velocity += force / mass; }
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
	}
}
