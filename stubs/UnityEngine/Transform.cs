// Stand-in for Unity's Transform: the hierarchy and local/world position, rotation and scale (no rendering).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 lp, ls = Vector3.one;
		Quaternion lr = Quaternion.identity;

		public Vector3 localPosition { get { return lp; } set { lp = value; } }
		public Quaternion localRotation { get { return lr; } set { lr = value; } }
		public Vector3 localScale { get { return ls; } set { ls = value; } }
		public Vector3 position
		{
			get { return parentT == null ? lp : parentT.TransformPoint(lp); }
			set { lp = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? lr : parentT.rotation * lr; }
			set { lr = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		/// <summary>
		/// Scales multiply per axis and ignore rotation; Unity derives lossyScale from the world
		/// matrix, so the two differ under a rotated parent with uneven scale.
		/// </summary>
		public Vector3 lossyScale { get { return parentT == null ? ls : Vector3.Scale(parentT.lossyScale, ls); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var v = Quaternion.Inverse(rotation) * (p - position); var s = lossyScale;
			return new Vector3(s.x == 0f ? 0f : v.x / s.x, s.y == 0f ? 0f : v.y / s.y, s.z == 0f ? 0f : v.z / s.z);
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }

		public void Rotate(Vector3 axis, float angle) { lr = lr * Quaternion.AngleAxis(angle, axis); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == this || p == parentT) return;
			Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
			SetParentRaw(p);
			if (worldPositionStays)
			{
				position = wp; rotation = wr;
				var ps = parentT == null ? Vector3.one : parentT.lossyScale;
				ls = new Vector3(ps.x == 0f ? ws.x : ws.x / ps.x, ps.y == 0f ? ws.y : ws.y / ps.y, ps.z == 0f ? ws.z : ws.z / ps.z);
			}
			if (go != null) Engine.Refresh(go);
		}
		internal void SetParentRaw(Transform p)
		{
			if (parentT != null) parentT.children.Remove(this);
			parentT = p;
			if (p != null) p.children.Add(this);
		}
		public int GetChildCount() { return children.Count; }
		/// On a placeholder a child past the last one is a part of the prefab that the caller counts on: it is made.
		public Transform GetChild(int index)
		{
			while (index >= children.Count && go.IsPlaceholder && !go.built) Find("Child" + children.Count);
			// An index past the end throws ArgumentOutOfRangeException here; Unity throws
			// UnityException.
			return children[index];
		}
		public void DetachChildren() { foreach (var c in children.ToArray()) c.SetParent(null, true); }
		/// On a placeholder a missing child is the prefab's part that the caller names: it is made.
		public Transform Find(string name) { return Find(name, true); }
		internal Transform Find(string name, bool makeOnPlaceholder)
		{
			var t = this;
			foreach (var part in name.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (var c in t.children) if (!c.destroyed && c.name == part) { next = c; break; }
				if (next == null && makeOnPlaceholder && t.gameObject.IsPlaceholder && !t.gameObject.built)
				{
					var g = new GameObject(part) { asset = t.gameObject.asset, built = false };
					g.transform.SetParentRaw(t);
					Engine.Refresh(g);
					next = g.transform;
				}
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild(string name) { return Find(name); }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}
}
