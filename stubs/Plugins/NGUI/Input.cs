// Stand-in for NGUI's input side: UICamera (event dispatch), UIEventListener, UIButton, UIButtonScale, UIInput, UIPopupList, UISlider.
using System.Collections.Generic;
using UnityEngine;

/// <summary>Sends NGUI's touch messages to objects. Here the Player names the object instead of a ray cast.</summary>
public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 delta;
		public Vector2 totalDelta;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	/// <summary>Movement (in pixels) past which a BasedOnDelta touch is a drag, not a click.</summary>
	const float touchClickThreshold = 40f;

	public static MouseOrTouch currentTouch = new MouseOrTouch();
	static GameObject mSelected;

	/// <summary>The object that last received OnSelect(true); setting it sends OnSelect(false) to the old one and OnSelect(true) to the new.</summary>
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Send(old, "OnSelect", false);
			if (value != null) Send(value, "OnSelect", true);
		}
	}

	static void Send(GameObject go, string message, object arg)
	{
		if (go != null) go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
	}

	static void Press(GameObject go)
	{
		currentTouch = new MouseOrTouch();
		Send(go, "OnPress", true);
		selectedObject = go;
	}

	/// <summary>A tap on go: OnPress(true), OnSelect, OnPress(false), then OnClick unless the press handler turned clicks off.</summary>
	public static void SimulateClick(GameObject go)
	{
		Press(go);
		Send(go, "OnPress", false);
		if (currentTouch.clickNotification != ClickNotification.None) Send(go, "OnClick", null);
	}

	/// <summary>A drag on go by delta (pixels) in four steps: OnPress(true), OnDrag(step) x4, OnPress(false). A drag is no click:
	/// OnClick follows only when the press handler asked for BasedOnDelta and the drag stayed under touchClickThreshold.</summary>
	public static void SimulateDrag(GameObject go, Vector2 delta)
	{
		Press(go);
		Vector2 step = delta * 0.25f;
		for (int i = 0; i < 4; i++)
		{
			currentTouch.delta = step;
			currentTouch.totalDelta += step;
			Send(go, "OnDrag", step);
		}
		Send(go, "OnPress", false);
		if (currentTouch.clickNotification == ClickNotification.BasedOnDelta && currentTouch.totalDelta.magnitude < touchClickThreshold)
			Send(go, "OnClick", null);
	}
}

/// <summary>Turns the NGUI messages an object receives into delegate calls.</summary>
public class UIEventListener : MonoBehaviour
{
	public delegate void VoidDelegate(GameObject go);
	public delegate void BoolDelegate(GameObject go, bool state);
	public delegate void VectorDelegate(GameObject go, Vector2 delta);

	public VoidDelegate onClick;
	public BoolDelegate onPress;
	public VectorDelegate onDrag;

	void OnClick() { if (onClick != null) onClick(gameObject); }
	void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
	void OnDrag(Vector2 delta) { if (onDrag != null) onDrag(gameObject, delta); }

	public static UIEventListener Get(GameObject go)
	{
		UIEventListener listener = NGUITools.Find<UIEventListener>(go);
		if (listener == null) listener = go.AddComponent<UIEventListener>();
		return listener;
	}
}

public class UIButton : MonoBehaviour
{
}

/// <summary>Scales its target up while pressed (only while enabled).</summary>
public class UIButtonScale : MonoBehaviour
{
	Vector3 mScale;
	bool mDown;

	void OnPress(bool isPressed)
	{
		if (!enabled || isPressed == mDown) return;
		if (isPressed) mScale = transform.localScale;
		mDown = isPressed;
		TweenScale.Begin(gameObject, 0.2f, isPressed ? mScale * 1.05f : mScale);
	}
}

/// <summary>A text field: text is shown on its label; Submit sends functionName (OnSubmit) with the text to eventReceiver (itself if none) and calls onSubmit.</summary>
public class UIInput : MonoBehaviour
{
	public delegate void OnSubmit(string inputString);

	public UILabel label;
	public string functionName = "OnSubmit";
	public OnSubmit onSubmit;
	public GameObject eventReceiver { get; set; }
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			if (label != null) label.text = mText;
		}
	}

	public void Submit()
	{
		if (onSubmit != null) onSubmit(mText);
		GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
		if (!string.IsNullOrEmpty(functionName)) receiver.SendMessage(functionName, mText, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>A drop-down list: setting selection shows it on textLabel and notifies onSelectionChange and functionName on eventReceiver.</summary>
public class UIPopupList : MonoBehaviour
{
	public delegate void OnSelectionChange(string item);

	public List<string> items = new List<string>();
	public UILabel textLabel;
	public string functionName = "OnSelectionChange";
	public OnSelectionChange onSelectionChange;
	public GameObject eventReceiver { get; set; }
	string mSelected;

	public string selection
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			mSelected = value;
			if (textLabel != null) textLabel.text = value;
			if (onSelectionChange != null) onSelectionChange(value);
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, value, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>Losing the selection closes NGUI's open list; no list is drawn here, so there is nothing to close.</summary>
	public void OnSelect(bool isSelected)
	{
	}
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}
