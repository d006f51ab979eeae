// Stand-in for Unity's Camera: the view settings and the screen-to-world conversion the scripts use (no rendering).
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 1f;
		public float nearClipPlane = 0.3f;
		public float depth;

		public static Camera[] allCameras { get { return Engine.FindObjects(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).ToArray(); } }

		/// An orthographic view of orthographicSize half-height centred on the camera, over the whole screen.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float aspect = Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;
			var local = new Vector3((p.x / Screen.width * 2f - 1f) * orthographicSize * aspect, (p.y / Screen.height * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
	}
}
