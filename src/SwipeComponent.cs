using UnityEngine;

/// <summary>
/// Tells a swipe from the NGUI drag its object receives: when the press ends, a drag of at least
/// k_MinSwipeDistance pixels is a swipe along its longer axis, sent as OnSwipe(direction) to this
/// object and the objects above it.
/// </summary>
public class SwipeComponent : MonoBehaviour
{
	public enum SwipeDirection
	{
		None,
		Left,
		Right,
		Up,
		Down
	}

	public delegate void SwipeCallback(SwipeDirection direction);

	public const float k_MinSwipeDistance = 50f;

	private Vector2 dragDelta;

	/// <summary>
	/// The swipe a drag by delta makes, e.g. (-80, 10) is Left; a drag shorter than
	/// k_MinSwipeDistance is None.
	/// </summary>
	public static SwipeDirection GetDirection(Vector2 delta)
	{
		if (delta.magnitude < k_MinSwipeDistance) {
			return SwipeDirection.None;
		}
		if (Mathf.Abs(delta.x) >= Mathf.Abs(delta.y)) {
			return delta.x < 0 ? SwipeDirection.Left : SwipeDirection.Right;
		}
		return delta.y < 0 ? SwipeDirection.Down : SwipeDirection.Up;
	}

	protected virtual void Swiped(SwipeDirection direction)
	{
		SendMessageUpwards("OnSwipe", direction, SendMessageOptions.DontRequireReceiver);
	}

	void OnPress(bool isPressed)
	{
		if (isPressed) {
			dragDelta = Vector2.zero;
			return;
		}
		SwipeDirection direction = GetDirection(dragDelta);
		if (direction != SwipeDirection.None) {
			Swiped(direction);
		}
	}

	void OnDrag(Vector2 delta)
	{
		dragDelta += delta;
	}
}
