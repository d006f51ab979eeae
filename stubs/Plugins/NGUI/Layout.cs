// Stand-in for NGUI's layout containers UIGrid and UITable.
using System.Collections.Generic;
using UnityEngine;

static class LayoutChildren
{
	/// <summary>The children of t to lay out, by name when sorted.</summary>
	public static List<Transform> Collect(Transform t, bool sorted, bool hideInactive, List<Transform> list)
	{
		list.Clear();
		for (int i = 0; i < t.childCount; i++)
		{
			Transform c = t.GetChild(i);
			if (c != null && (!hideInactive || c.gameObject.activeSelf)) list.Add(c);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		return list;
	}
}

/// <summary>Places children on fixed-size cells, left to right then downward (or the reverse for Vertical).</summary>
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	readonly List<Transform> mList = new List<Transform>();

	protected void Start() { repositionNow = true; }

	protected void LateUpdate()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		int x = 0, y = 0;
		foreach (Transform t in LayoutChildren.Collect(transform, sorted, hideInactive, mList))
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}

/// <summary>Places children by the size of their widgets in rows of 'columns' cells (0: one row), each row below
/// (or above) the last, with padding around every cell.</summary>
public class UITable : MonoBehaviour
{
	public enum Direction { Down, Up }

	public int columns = 1;
	public Direction direction = Direction.Down;
	public Vector2 padding = Vector2.zero;
	public bool sorted;
	public bool hideInactive = true;
	public bool repositionNow;
	readonly List<Transform> mChildren = new List<Transform>();

	/// <summary>The children placed by the last Reposition.</summary>
	public List<Transform> children { get { return mChildren; } }

	protected void Start() { repositionNow = true; }

	protected void LateUpdate()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		LayoutChildren.Collect(transform, sorted, hideInactive, mChildren);
		int n = mChildren.Count, cols = columns > 0 ? columns : Mathf.Max(1, n), rows = (n + cols - 1) / cols;
		Vector3[] min = new Vector3[n], max = new Vector3[n];
		float[] width = new float[cols], height = new float[rows];
		for (int i = 0; i < n; i++)
		{
			// Bounds in the table's space, then taken relative to the child's own position.
			NGUIMath.CalculateRelativeWidgetBounds(transform, mChildren[i], out min[i], out max[i]);
			min[i] -= mChildren[i].localPosition;
			max[i] -= mChildren[i].localPosition;
			width[i % cols] = Mathf.Max(width[i % cols], max[i].x - min[i].x);
			height[i / cols] = Mathf.Max(height[i / cols], max[i].y - min[i].y);
		}
		float y = 0f;
		for (int r = 0; r < rows; r++)
		{
			float x = 0f;
			for (int c = 0; c < cols && r * cols + c < n; c++)
			{
				int i = r * cols + c;
				Transform t = mChildren[i];
				float py = direction == Direction.Down ? -y - padding.y - max[i].y : y + padding.y - min[i].y;
				t.localPosition = new Vector3(x + padding.x - min[i].x, py, t.localPosition.z);
				x += width[c] + padding.x * 2f;
			}
			y += height[r] + padding.y * 2f;
		}
	}
}
