/*
 * Holds references to one announcement row's sprites, labels and item.
 */
using UnityEngine;

public class AnnouncementCell : MonoBehaviour 
{
	public UISprite bg;
	public UISprite readIcon;
	public UILabel title;
	public UILabel date;
	
	public AnnouncementItem item;
	
	void Start()
	{
	}	
	
	void Update()
	{
	}
}
