/*
 * Forwards NGUI press and drag events from an item to its UIEllipseScroll, so touching any item
 * turns the ring; the scroller is either assigned or found among the parents in Start.
 */
using UnityEngine;

public class UIEllipseScrollAction : MonoBehaviour
{
	public UIEllipseScroll ellipseScroller;
	
	void Start()
	{
		if (ellipseScroller == null)
		{
			ellipseScroller = NGUITools.FindInParents<UIEllipseScroll>(gameObject);
		}
	}

	private void OnPress(bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && ellipseScroller != null)
		{
			ellipseScroller.Press(pressed);
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && ellipseScroller != null)
		{
			ellipseScroller.Drag(delta);
		}
	}
}
