/*
 * Drives a UIEllipseScroll for testing: Awake registers the item, scale, focus and select
 * callbacks, items are built from numbered textures under Resources, and focus and select only log
 * the index.
 */
using UnityEngine;

public class TestUIEllipseScroll : MonoBehaviour
{
	public UIEllipseScroll ellipseScroll;

	void Awake()
	{
		ellipseScroll.ellipseItemAtIndex += itemAtIndex;
		ellipseScroll.ellipseItemScaleAtIndex += itemScaleAtIndex;
		ellipseScroll.didFocusEllipseItem += focusItemAtIndex;
		ellipseScroll.didSelectEllipseItem += selectItemAtIndex;
	}
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	/// <summary>
	/// Builds a new object on every call without using reuseObj; index 0 loads Deck/monster_1.
	/// </summary>
	public GameObject itemAtIndex(UIEllipseScroll e, int index, Transform reuseObj)
	{
		GameObject itemModel = new GameObject("Monster");
		
		UITexture item = itemModel.AddComponent<UITexture>();
		item.pivot = UIWidget.Pivot.Bottom;
			
		Texture texture = Resources.Load("Deck/monster_" + (index+1)) as Texture;
		item.enabled = true;
		item.material = new Material(Shader.Find("Unlit/Transparent Colored"));
		item.material.mainTexture = texture;
		item.MakePixelPerfect();
		
		return itemModel;
	}
	
	public Vector3 itemScaleAtIndex(UIEllipseScroll e, int index)
	{
		// Every item gets the same 200 by 200 scale.
		return new Vector3(200, 200, 1);
	}
	
	public void focusItemAtIndex(UIEllipseScroll e, int index)
	{
		Debug.Log("focusItemAtIndex: " + index);
	}
	
	public void selectItemAtIndex(UIEllipseScroll e, int index)
	{
		Debug.Log("selectItemAtIndex: " + index);
	}
}
