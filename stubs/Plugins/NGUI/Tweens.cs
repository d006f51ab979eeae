// Stand-in for NGUI's tweening: IgnoreTimeScale, UITweener, TweenAlpha/Color/Position/Scale, SpringPanel.
using UnityEngine;

/// <summary>Base of behaviours that move on real time rather than scaled game time.</summary>
public class IgnoreTimeScale : MonoBehaviour
{
	float mRealTime, mRealDelta;
	bool mStarted;

	protected void OnEnable()
	{
		mStarted = false;
	}

	/// <summary>Real seconds since the previous call (0 on the first call after enabling, at most one second).</summary>
	protected float UpdateRealTimeDelta()
	{
		float now = Time.realtimeSinceStartup;
		mRealDelta = mStarted ? Mathf.Clamp(now - mRealTime, 0f, 1f) : 0f;
		mRealTime = now;
		mStarted = true;
		return mRealDelta;
	}
}

/// <summary>Moves a value from 'from' (factor 0) to 'to' (factor 1) over 'duration', forward or back.</summary>
public abstract class UITweener : IgnoreTimeScale
{
	public delegate void OnFinished(UITweener tween);

	public OnFinished onFinished;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 0f, 1f), new Keyframe(1f, 1f, 1f, 0f));
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public string callWhenFinished;
	public GameObject eventReceiver { get; set; }

	float mFactor;
	float mDirection = 1f;

	protected void Update()
	{
		float delta = ignoreTimeScale ? UpdateRealTimeDelta() : Time.deltaTime;
		mFactor += (duration > 0f ? delta / duration : 1f) * mDirection;
		if (mDirection > 0f ? mFactor >= 1f : mFactor <= 0f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			Sample(mFactor, true);
			// Reaching either end always stops the tween here, whereas NGUI's UITweener keeps
			// running when its style is Loop or PingPong.
			enabled = false;
			if (onFinished != null) onFinished(this);
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
		}
		else Sample(mFactor, false);
	}

	void Sample(float factor, bool isFinished)
	{
		// Only the animation curve shapes the factor in this stub, whereas NGUI's UITweener also
		// applies its ease method (Linear, EaseIn, EaseOut and so on).
		float f = Mathf.Clamp01(factor);
		OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Plays from the current point toward 'to' (forward) or back toward 'from'.</summary>
	public void Play(bool forward)
	{
		mDirection = forward ? 1f : -1f;
		if (forward ? mFactor >= 1f : mFactor <= 0f) mFactor = forward ? 0f : 1f;
		enabled = true;
	}

	/// <summary>The tween of type T on go (added when missing), restarted forward over 'duration' with no listeners.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = NGUITools.Find<T>(go);
		if (comp == null) comp = go.AddComponent<T>();
		comp.duration = duration;
		comp.mFactor = 0f;
		comp.mDirection = 1f;
		comp.onFinished = null;
		comp.eventReceiver = null;
		comp.callWhenFinished = null;
		comp.enabled = true;
		return comp;
	}

	/// <summary>Zero-length tweens jump to their end at once.</summary>
	protected static T Finish<T>(T comp) where T : UITweener
	{
		if (comp.duration <= 0f)
		{
			comp.mFactor = 1f;
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	/// <summary>Alpha of the widget on this object, else of its panel.</summary>
	public float alpha
	{
		get
		{
			UIWidget w = NGUITools.Find<UIWidget>(gameObject);
			if (w != null) return w.alpha;
			UIPanel p = NGUITools.Find<UIPanel>(gameObject);
			return p != null ? p.alpha : 1f;
		}
		set
		{
			UIWidget w = NGUITools.Find<UIWidget>(gameObject);
			if (w != null) { w.alpha = value; return; }
			UIPanel p = NGUITools.Find<UIPanel>(gameObject);
			if (p != null) p.alpha = value;
		}
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		alpha = from + (to - from) * factor;
	}

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		return Finish(comp);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color color
	{
		// With no widget on the object, the colour reads as white and writes are dropped, whereas
		// NGUI's TweenColor also drives a renderer's material colour or a light.
		get { UIWidget w = NGUITools.Find<UIWidget>(gameObject); return w != null ? w.color : Color.white; }
		set { UIWidget w = NGUITools.Find<UIWidget>(gameObject); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float factor, bool isFinished)
	{
		color = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
			from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
	}

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor comp = Begin<TweenColor>(go, duration);
		comp.from = comp.color;
		comp.to = color;
		return Finish(comp);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 position { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		position = from + (to - from) * factor;
	}

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return Finish(comp);
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 scale { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float factor, bool isFinished)
	{
		scale = from + (to - from) * factor;
	}

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.scale;
		comp.to = scale;
		return Finish(comp);
	}
}

/// <summary>Springs an object's local position to a target; a draggable panel on it is moved through MoveRelative.</summary>
public class SpringPanel : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	protected void Update()
	{
		float delta = UpdateRealTimeDelta();
		Vector3 before = transform.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		bool done = (after - target).magnitude < 0.01f;
		if (done) after = target;
		UIDraggablePanel drag = NGUITools.Find<UIDraggablePanel>(gameObject);
		if (drag != null) drag.MoveRelative(after - before);
		else
		{
			transform.localPosition = after;
			UIPanel panel = NGUITools.Find<UIPanel>(gameObject);
			if (panel != null) panel.clipRange = new Vector4(panel.clipRange.x - (after.x - before.x), panel.clipRange.y - (after.y - before.y), panel.clipRange.z, panel.clipRange.w);
		}
		if (done)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = NGUITools.Find<SpringPanel>(go);
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.enabled = true;
		return sp;
	}
}
