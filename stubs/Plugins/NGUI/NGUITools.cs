// Stand-in for NGUI's helper classes NGUITools and NGUIMath.
using System;
using UnityEngine;

public static class NGUITools
{
	/// <summary>The T on go itself, or null; unlike GetComponent it never adds one to a placeholder.</summary>
	internal static T Find<T>(GameObject go) where T : Component
	{
		if (go == null) return null;
		foreach (T c in go.GetComponentsInChildren<T>(true))
			if (c.gameObject == go) return c;
		return null;
	}

	static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>A new child carrying a T drawn above every widget already under go.</summary>
	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Math.Max(depth, w.depth);
		GameObject child = AddChild(go);
		child.name = typeof(T).Name;
		T widget = child.AddComponent<T>();
		widget.depth = depth + 1;
		return widget;
	}

	/// <summary>Gives go a BoxCollider that covers its widgets.</summary>
	public static BoxCollider AddWidgetCollider(GameObject go)
	{
		if (go == null) return null;
		BoxCollider box = Find<BoxCollider>(go);
		if (box == null) box = go.AddComponent<BoxCollider>();
		Vector3 min, max;
		NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform, out min, out max);
		box.center = (min + max) * 0.5f;
		box.size = new Vector3(max.x - min.x, max.y - min.y, 0f);
		return box;
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++) SetLayer(t.GetChild(i).gameObject, layer);
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = Find<T>(t.gameObject);
			if (c != null) return c;
		}
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>Fraction of the way a spring of this strength closes in deltaTime.</summary>
	static float SpringLerp(float strength, float deltaTime)
	{
		return 1f - (float)Math.Exp(-strength * deltaTime);
	}

	public static float SpringLerp(float from, float to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringLerp(strength, deltaTime);
	}

	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		return from + (to - from) * SpringLerp(strength, deltaTime);
	}

	/// <summary>Decays the velocity (a per-frame amount at 60 fps) and returns the distance it covers in deltaTime.</summary>
	public static Vector3 SpringDampen(ref Vector3 velocity, float strength, float deltaTime)
	{
		Vector3 offset = velocity * (deltaTime * 60f);
		velocity *= 1f - SpringLerp(strength, deltaTime);
		return offset;
	}

	public static Vector2 SpringDampen(ref Vector2 velocity, float strength, float deltaTime)
	{
		Vector3 v = velocity;
		Vector3 offset = SpringDampen(ref v, strength, deltaTime);
		velocity = v;
		return offset;
	}

	/// <summary>Corners of the box around the widgets under child, in root's local space (rotation ignored, as UI is flat).</summary>
	internal static void CalculateRelativeWidgetBounds(Transform root, Transform child, out Vector3 min, out Vector3 max)
	{
		bool any = false;
		min = max = Vector3.zero;
		foreach (UIWidget w in child.GetComponentsInChildren<UIWidget>())
		{
			Vector2 size = w.relativeSize, off = w.pivotOffset;
			for (int i = 0; i < 4; i++)
			{
				Vector3 p = new Vector3((off.x + (i & 1)) * size.x, (off.y + (i >> 1)) * size.y, 0f);
				for (Transform t = w.transform; t != null && t != root; t = t.parent)
				{
					Vector3 s = t.localScale;
					p = new Vector3(p.x * s.x, p.y * s.y, p.z * s.z) + t.localPosition;
				}
				if (!any) { min = max = p; any = true; }
				min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
				max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
			}
		}
	}
}
