// Stand-in for NGUI's input side: UICamera (event dispatch), UIEventListener, UIButton, UIButtonScale, UIInput, UIPopupList, UISlider.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>Sends NGUI's touch messages to objects. Here the Player names the object instead of a ray cast: the touch lands at its
/// place on the screen (the Input pointer follows it over the frames) and reaches what NGUI's ray would.</summary>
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
	const int dragSteps = 4;
	static readonly string[] touchMessages = { "OnPress", "OnClick", "OnDrag", "OnSelect" };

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

	/// <summary>
	/// What a touch at go's place reaches, or null when it reaches nothing (go inactive, or the collider met disabled: NGUI's ray
	/// skips those). An object with a collider takes the touch while the collider is enabled; one without (a placeholder) takes it
	/// when it hears a touch message, else the touch falls through to the first ancestor that takes it (a list under its row).
	/// </summary>
	public static GameObject TouchTarget(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			Collider c = NGUITools.Find<Collider>(t.gameObject);
			if (c != null) return c.enabled ? t.gameObject : null;
			if (Hears(t.gameObject)) return t.gameObject;
		}
		return go;
	}

	/// <summary>Whether a behaviour of go has a method for one of NGUI's touch messages.</summary>
	static bool Hears(GameObject go)
	{
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
			for (System.Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (string m in touchMessages)
					if (t.GetMethod(m, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
		return false;
	}

	/// <summary>Where go shows on the screen, in pixels: its position through the first camera (orthographic over the whole screen).</summary>
	static Vector3 ScreenPoint(GameObject go)
	{
		Camera[] cameras = Camera.allCameras;
		if (cameras.Length == 0) return new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
		Camera cam = cameras[0];
		Vector3 v = Quaternion.Inverse(cam.transform.rotation) * (go.transform.position - cam.transform.position);
		float aspect = (float)Screen.width / Screen.height;
		return new Vector3((v.x / (cam.orthographicSize * aspect) + 1f) * 0.5f * Screen.width, (v.y / cam.orthographicSize + 1f) * 0.5f * Screen.height, 0f);
	}

	static void Press(GameObject go, Vector3 at)
	{
		Engine.Pointer(at, true);
		currentTouch = new MouseOrTouch();
		Send(go, "OnPress", true);
		selectedObject = go;
		Engine.Frame();
	}

	/// <summary>The pointer goes up (seen by the next frame) and go hears OnPress(false), then OnClick when click.</summary>
	static void Release(GameObject go, Vector3 at, bool click)
	{
		Engine.Pointer(at, false);
		Send(go, "OnPress", false);
		if (click) Send(go, "OnClick", null);
	}

	/// <summary>A tap on go: a press held for one frame. False when the touch cannot reach go.</summary>
	public static bool SimulateClick(GameObject go)
	{
		return SimulateHold(go, 1);
	}

	/// <summary>A press at go's place held for the given frames (at least one): OnPress(true), OnSelect, the frames, OnPress(false),
	/// then OnClick unless the press handler turned clicks off. False when the touch cannot reach go.</summary>
	public static bool SimulateHold(GameObject go, int frames)
	{
		GameObject target = TouchTarget(go);
		if (target == null) return false;
		Vector3 at = ScreenPoint(go);
		Press(target, at);
		if (frames > 1) Engine.RunFrames(frames - 1);
		Release(target, at, currentTouch.clickNotification != ClickNotification.None);
		return true;
	}

	/// <summary>A drag from go's place by each delta (pixels) in turn, a step a frame, four to a delta: OnPress(true), OnDrag(step)
	/// each step, OnPress(false). A drag is no click: OnClick follows only when the press handler asked for BasedOnDelta and the
	/// pointer never went touchClickThreshold from the press. False when the touch cannot reach go.</summary>
	public static bool SimulateDrag(GameObject go, params Vector2[] deltas)
	{
		GameObject target = TouchTarget(go);
		if (target == null) return false;
		Vector3 at = ScreenPoint(go);
		Press(target, at);
		bool moved = false;
		foreach (Vector2 delta in deltas)
		{
			Vector2 step = delta * (1f / dragSteps);
			for (int i = 0; i < dragSteps; i++)
			{
				at += new Vector3(step.x, step.y, 0f);
				Engine.Pointer(at, true);
				currentTouch.delta = step;
				currentTouch.totalDelta += step;
				moved |= currentTouch.totalDelta.magnitude >= touchClickThreshold;
				Send(target, "OnDrag", step);
				Engine.Frame();
			}
		}
		Release(target, at, currentTouch.clickNotification == ClickNotification.BasedOnDelta && !moved);
		return true;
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
