// Stand-in for NGUI's scrolling: UIDraggablePanel, UIDragPanelContents, UIDraggableCamera, UIDragCamera.
using UnityEngine;

/// <summary>A clipped panel whose contents are dragged (moving the object and the clip the other way) and keep
/// momentum after release. Subclasses hear every move through PanelDidMoveRelative and the end of Awake through onAwakeFinish.</summary>
public class UIDraggablePanel : IgnoreTimeScale
{
	public delegate void OnDragFinished();

	public Vector3 scale = new Vector3(1f, 1f, 0f);
	public float momentumAmount = 35f;
	public bool disableDragIfFits;
	public OnDragFinished onDragFinished;
	UIPanel mPanel;
	Vector3 mMomentum;
	bool mPressed;

	public UIPanel panel
	{
		get
		{
			if (mPanel == null) mPanel = NGUITools.Find<UIPanel>(gameObject);
			if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
			return mPanel;
		}
	}

	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	/// <summary>False when disableDragIfFits is set and the widgets fit inside the clip on every axis that scrolls.</summary>
	bool shouldMove
	{
		get
		{
			if (!disableDragIfFits) return true;
			Vector3 min, max;
			NGUIMath.CalculateRelativeWidgetBounds(transform, transform, out min, out max);
			Vector4 clip = panel.clipRange;
			return (scale.x != 0f && max.x - min.x > clip.z) || (scale.y != 0f && max.y - min.y > clip.w);
		}
	}

	protected void Awake()
	{
		onAwakeFinish();
	}

	public virtual void onAwakeFinish()
	{
	}

	public virtual void PanelDidMoveRelative(Vector3 relative)
	{
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		Vector4 clip = panel.clipRange;
		clip.x -= relative.x;
		clip.y -= relative.y;
		panel.clipRange = clip;
		PanelDidMoveRelative(relative);
	}

	public void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		mPressed = pressed;
		if (pressed)
		{
			mMomentum = Vector3.zero;
			SpringPanel sp = NGUITools.Find<SpringPanel>(gameObject);
			if (sp != null) sp.enabled = false;
		}
		else if (onDragFinished != null) onDragFinished();
	}

	/// <summary>Moves by the drag delta along the axes in 'scale' and builds up momentum.</summary>
	public void Drag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject) || !shouldMove) return;
		Vector3 offset = new Vector3(delta.x * scale.x, delta.y * scale.y, 0f);
		mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
	}

	protected void LateUpdate()
	{
		float delta = UpdateRealTimeDelta();
		if (mPressed) return;
		if (mMomentum.magnitude > 0.01f) MoveRelative(NGUIMath.SpringDampen(ref mMomentum, 9f, delta));
		else mMomentum = Vector3.zero;
	}
}

/// <summary>Passes presses and drags on a panel's contents to the UIDraggablePanel above it.</summary>
public class UIDragPanelContents : MonoBehaviour
{
	UIDraggablePanel mPanel;

	public UIDraggablePanel draggablePanel
	{
		get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject); return mPanel; }
		set { mPanel = value; }
	}

	protected void OnPress(bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Press(pressed);
	}

	protected void OnDrag(Vector2 delta)
	{
		if (enabled && NGUITools.GetActive(gameObject) && draggablePanel != null) draggablePanel.Drag(delta);
	}
}

public class UIDraggableCamera : MonoBehaviour
{
}

public class UIDragCamera : MonoBehaviour
{
}
