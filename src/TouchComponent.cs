using UnityEngine;

/// <summary>
/// Touch area of a popup: a swipe on it sends OnSwipeUp, OnSwipeDown, OnSwipeLeft or OnSwipeRight
/// to this object and the objects above it, so the popup that holds it closes or turns its page.
/// </summary>
public class TouchComponent : SwipeComponent
{
	protected override void Swiped(SwipeDirection direction)
	{
		SendMessageUpwards("OnSwipe" + direction, SendMessageOptions.DontRequireReceiver);
	}
}
