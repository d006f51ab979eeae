using UnityEngine;

/// <summary>
/// Base of the touch-driven views. Turns the NGUI messages its object receives (without useCollider,
/// the pointer wherever it is pressed) into touchState (begin, move, stationary, end: one phase a
/// frame), a hold once the press has lasted
/// k_HoldThreshold seconds of game time without a swipe-long drag (OnHold), and a swipe when the
/// press ends (onSwipeCallback).
/// </summary>
public class GestureComponent : MonoBehaviour
{
	protected const float k_HoldThreshold = 0.5f;

	/// <summary>
	/// When set, subclasses follow a touch only while CheckCollider says it began on this object.
	/// </summary>
	public bool useCollider = false;

	public SwipeComponent.SwipeCallback onSwipeCallback;

	// default(TouchState) is the "no touch" value.
	protected TouchState touchState = default(TouchState);

	private bool pressed = false;
	private bool held = false;
	private float pressTime = 0;
	private Vector2 dragDelta = Vector2.zero;

	protected void Start()
	{
		touchState = default(TouchState);
		pressed = false;
	}

	protected virtual void Update()
	{
		if (!useCollider) {
			if (Input.GetMouseButtonDown(0)) {
				touchState = TouchState.begin;
			} else if (Input.GetMouseButtonUp(0)) {
				touchState = TouchState.end;
			}
		}
		float time = Time.time - pressTime;
		// Fires once for each press; a drag long enough to be a swipe is no hold.
		if (pressed && !held && time >= k_HoldThreshold && dragDelta.magnitude < SwipeComponent.k_MinSwipeDistance) {
			held = true;
			OnHold(time);
		}
	}

	/// <summary>
	/// Phases that last one frame settle after the subclasses' Update has seen them.
	/// </summary>
	void LateUpdate()
	{
		if (touchState == TouchState.end || touchState == TouchState.cancel) {
			touchState = default(TouchState);
		} else if (touchState == TouchState.begin || touchState == TouchState.move) {
			touchState = TouchState.stationary;
		}
	}

	/// <summary>
	/// NGUI sends OnPress only to the object whose collider the touch hit, so the touch is on this
	/// object's collider while it is pressed here, and on the frame it is released.
	/// </summary>
	protected bool CheckCollider()
	{
		return pressed || touchState == TouchState.end;
	}

	protected virtual void OnHold(float time)
	{
	}

	void OnPress(bool isPressed)
	{
		if (isPressed) {
			pressed = true;
			held = false;
			pressTime = Time.time;
			dragDelta = Vector2.zero;
			touchState = TouchState.begin;
		} else if (pressed) {
			pressed = false;
			touchState = TouchState.end;
			SwipeComponent.SwipeDirection direction = SwipeComponent.GetDirection(dragDelta);
			if (!held && direction != SwipeComponent.SwipeDirection.None && onSwipeCallback != null) {
				onSwipeCallback(direction);
			}
		}
	}

	void OnDrag(Vector2 delta)
	{
		if (pressed) {
			dragDelta += delta;
			touchState = TouchState.move;
		}
	}
}
