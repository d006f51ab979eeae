/*
 * Places child objects on a grid by integer index, keeping normal items and explosion objects in
 * two dictionaries keyed by that index. Press and drag events on the parent object are hit-tested
 * in world space against the normal items. A press reports OnPressItemIndex, and a release over
 * the same index that was pressed reports OnClickItemIndex. AddChild creates both dictionaries on
 * first use, and Start must run before input is handled because it sets maxIndex.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GridOfPumpkin : MonoBehaviour {

	public float cellWidth;
	public float cellHeight;

	public int numberOfColumn;

	public int numberOfRow;

	public OnGridOfPumpkin_IndexDelegate OnPressItemIndex;
	public OnGridOfPumpkin_IndexDelegate OnClickItemIndex;


	private float startY;
	private float maxIndex;
	private float pressedIndex ;
	private Dictionary<int, GameObject> children;
    private Dictionary<int, GameObject> explosion;

	private Vector3 worldPosition;
	
	private float bottom;
	private float left;
	private float width;
	private float height;
	
	// Use this for initialization
	void Awake () {}
	
	void Start ()
	{
        GameObject go = this.gameObject.transform.parent.gameObject;
		UIEventListener.Get(go).onPress += OnGridPress;
		UIEventListener.Get(go).onDrag += OnGridDrag;
		maxIndex = numberOfRow * numberOfColumn - 1;
	}
	
	// Update is called once per frame
	void Update () {}

	/// <summary>
	/// Adding at an occupied key destroys the object already there, so each index holds at most one
	/// object.
	/// </summary>
	private void _AddKeyValueForDictionary(Dictionary<int, GameObject> dict, int key, GameObject go)
	{
		if (null == dict)
			return;
		if (dict.ContainsKey(key))
		{
			GameObject child = dict[key];
			Destroy(child);
			dict.Remove(key);
		}
		dict.Add(key, go);
	}

    public void AddChild(GameObject go, int index, bool isExplosion = false)
    {
        if(null == children)
			children = new Dictionary<int, GameObject>();
        if (null == explosion)
            explosion = new Dictionary<int, GameObject>();

		// The object is reparented under the grid and placed at its cell before it is stored, so
		// replacing a cell destroys the old object.
		go.transform.parent = this.gameObject.transform;
		go.transform.localPosition = PositionForIndex(index);
		go.transform.localScale = Vector3.one;

        if(isExplosion)
            _AddKeyValueForDictionary(explosion, index, go);
        else
            _AddKeyValueForDictionary(children, index, go);
	}

	private void OnGridPress(GameObject go, bool press)
    { 
        ProcessInput(go, press, true);
	}

	private void OnGridDrag(GameObject go, Vector2 v)
	{
		// A drag is treated as a continued press that does not change pressedIndex, so
		// OnPressItemIndex fires again as the pointer moves over items.
		ProcessInput(go, true, false);		
	}

	private bool ObjectContainPoint(GameObject go, Vector3 point)
	{
        // Axis-aligned square test around the object's world position, inclusive on the lower
        // edges and exclusive on the upper ones.
        float halfSize = 0.13645f;

        if ((go.transform.position.x - halfSize) <= point.x && (go.transform.position.x + halfSize) > point.x && (go.transform.position.y - halfSize) <= point.y && (go.transform.position.y + halfSize) > point.y)
		{
			return true;
		}
			
		return false;
	}
	
	void ProcessInput(GameObject go, bool press, bool refreshIndex)
	{
		Vector3 mousePosition = Input.mousePosition;
		
		// The pointer is projected with the first camera in Camera.allCameras at a depth of
		// nearClipPlane + 2.
		Camera camera = Camera.allCameras[0];
		
        this.worldPosition = camera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, camera.nearClipPlane + 2));
        if (null == children || children.Count == 0)
			return;
		
        // Only keys 0 to 15 are checked, and the loop stops at the first item containing the
        // point.
        for (int i = 0; i < 16; ++i)
		{
			if (!children.ContainsKey(i))
				continue;
				
			GameObject child = children[i];
			
			// A null entry ends the whole scan, not just this slot.
			if(null == child)
			{
				return;
			}

            if (this.ObjectContainPoint(child, this.worldPosition))
			{
                int childIndex = i;
				
                if (childIndex >= 0 && childIndex <= maxIndex)
				{
                    GameObject checkChildIfNull = this.ChildForIndex(childIndex);
                    if (null == checkChildIfNull)
                    {
						return;
					}
					if (press)
					{
                        if (refreshIndex)
                        {
                            this.pressedIndex = childIndex;
						}
						
						if (OnPressItemIndex != null)
						{   
                            OnPressItemIndex(checkChildIfNull, childIndex);
                        }
					}
					else
					{
                        // A click counts only when the release lands on the index recorded at
                        // press time; pressedIndex is reset to -1 on any release over an item.
                        if (childIndex == this.pressedIndex && OnClickItemIndex != null)
						{
                            OnClickItemIndex(checkChildIfNull, childIndex);
                        }
                        this.pressedIndex = -1;
					}
				}
				
				break;
			}
		}
	}

    public GameObject ChildForIndex(int index)
    {
        if(null != this.children && children.ContainsKey(index))
            return children[index];
        return null;
    }
    public GameObject ExplosionForIndex(int index)
    {
        if (null != this.explosion && explosion.ContainsKey(index))
            return explosion[index];
        return null;
    }

    IEnumerator ToucAnimation(GameObject go)
    {
        go.transform.FindChild("Sprite").gameObject.GetComponent<UISprite>().color = Color.yellow;
        yield return new WaitForSeconds(0.2f);
        Destroy(go);
    }
    
    /// <summary>
    /// The entry leaves the dictionary at once, so the index can be reused. The object is tinted
    /// yellow and destroyed 0.2 s later.
    /// </summary>
    public void RemoveChild(int index)
    {
        if (children.ContainsKey(index))
        {
            GameObject child = children[index];
            StartCoroutine(ToucAnimation(child));
            children.Remove(index);
        }
    }
    
    public void RemoveChild(GameObject go)
    {
        if(children.ContainsValue(go))
        {
            foreach( int key in children.Keys)
            {
                if(children[key] == go)
                {
                    children.Remove(key);
                    // Leaving the loop right after Remove is required, because continuing to
                    // enumerate a Dictionary after changing it throws.
                    break;
                }
            }
            Destroy(go);
        }
    }
    
    public void RemoveExplosion(int index)
    {
        if (explosion.ContainsKey(index))
        {
            GameObject child = explosion[index];
            Destroy(child);
            explosion.Remove(index);
        }
    }
    
    public void RemoveExplosion(GameObject go)
    {
        if (explosion.ContainsValue(go))
        {
            foreach (int key in explosion.Keys)
            {
                if (explosion[key] == go)
                {
                    explosion.Remove(key);
                    break;
                }
            }
            Destroy(go);
        }
    }

	public void Clear()
	{
		// Both dictionaries must exist, which AddChild ensures once it has been called.
		if(children == null || explosion == null) {
			return;
		}
		foreach(GameObject child in children.Values)
		{
			Destroy(child);
		}
		children.Clear();
        foreach(GameObject child in explosion.Values)
        {
            Destroy(child);
        }
        explosion.Clear();
	}
	
	private Vector3 PositionForIndex(int index)
	{
		// Row 0 is at the bottom, so index 0 lands in the top row. For example, with 4 rows and 4
		// columns, index 5 gives row 4 - 1 - 1 = 2 and col 1, so position (cellWidth, 2 *
		// cellHeight).
		int row = numberOfRow - index/numberOfColumn - 1;
		int col = index%numberOfColumn;
		
		if (row >= numberOfRow || col >= numberOfColumn)
		{
			Debug.LogError("Index out of bound: " + index);
			return Vector3.zero;
		}
		
		float positionX = col * cellWidth;
		float positionY = row * cellHeight;
		
		return new Vector3(positionX, positionY, 0);
}
	
	private int IndexForPosition(Vector3 v)
	{
		// Scales the offset within the grid's bounds to 4 columns and 4 rows, returning -1 beyond
		// the configured counts. The row is flipped so row 0 is the top, then index = col + row *
		// numberOfColumn.
		int col = (int)((v.x - left) / width * 4);

		if (col + 1 > numberOfColumn)
		{
			return -1;
		}

		int row = (int)((v.y - bottom) / height * 4);
		
		if (row + 1 > numberOfRow)
		{
			return -1;
		}
		
		row = numberOfRow - 1 - row;
		
		Debug.Log(">>>>>>>>>>>>>>>col : " + col + " row" + row);
		int calcIndex = col + row * numberOfColumn;
		Debug.Log(">>>>>>>>>>>>>>>IndexForPosition : " + calcIndex);
		
		return calcIndex;
	}

	void OnGUI()
	{
	}
}
