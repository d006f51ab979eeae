/*
 * Turns presses on one item into select or hold calls on its scroller. A press held still for over
 * 0.3 seconds fires OnHoldEllipseItem once, and a click selects the item only if the hold timer
 * stayed under that mark.
 */
using UnityEngine;

public class UIEllipseScrollItem : MonoBehaviour
{
	public UIEllipseScroll ellipseScroller;
	public int index;

	private bool hold_started = false;

	private float time_hold = 0.0f;
	private Vector3 hold_pos = Vector3.zero;

	
	void Start()
	{
		if (ellipseScroller == null)
		{
			ellipseScroller = NGUITools.FindInParents<UIEllipseScroll>(gameObject);
		}

		UIEventListener.Get(gameObject).onPress = delegate(GameObject go, bool isPressed)
		{
			if (isPressed)
			{
				time_hold = 0f;
				hold_started = true;
				hold_pos = Input.mousePosition;
			}
			else
			{
				hold_started = false;
			}
		};
	}		
	
	void Update()
	{
		if (hold_started)
		{
			// Any pointer movement since the press cancels the hold.
			if (hold_pos == Input.mousePosition)
			{
				time_hold += Time.deltaTime;
				
				if (time_hold > 0.3f)
				{
					hold_started = false;
					OnHoldItem();
				}
			}
			else
			{
				hold_started = false;
			}
		}
	}

	private void OnClick()
	{
		// time_hold is reset only on press, so a click ending a completed hold does not also
		// select.
		if (ellipseScroller != null && time_hold < 0.3f)
		{
			ellipseScroller.SelectEllipseItem(index);
		}
	}
	
	private void OnHoldItem()
	{
		if (ellipseScroller != null)
		{
			ellipseScroller.OnHoldEllipseItem(index);
		}
	}
}
