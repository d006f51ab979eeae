/*
 * Lays out one page per monster side by side in a PageScroller, adds a row of indicator dots when
 * there is more than one, and refreshes the title and rarity stars whenever the page changes.
 * Closing runs CloseCallback and then destroys the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MarketResultPopup : Popup {

	public UILabel txtTitle;
	
	public GameObject pfbDetailInfo;
	
	public PageIndicator pageIndicator;
	public GameObject pfbPagination;
	
	public PageScroller swipePage;
	public UISprite[] stars;
	
	public List<MonsterStats> listMonsters;
	
	private int totalMonsters;
	
	/// <summary>
	/// The width of one page
	/// </summary>
	private float pageWidth = 640;
	
	public System.Action CloseCallback;
	
	void Start () {
		
	}
	
	public void ShowResult (List<MonsterStats> monsters)
	{
		listMonsters = monsters;
		totalMonsters = listMonsters.Count;
		
		swipePage.scrollWidth = pageWidth;
		// One page per monster; scrolling is only enabled for two or more.
		swipePage.totalPage = totalMonsters;
		swipePage.onChangedPage = new PageScroller.OnChangedPage(ChangePage);
		
		if (totalMonsters > 1) {
			swipePage.EnableScroll = true;
		}
		else {
			swipePage.EnableScroll = false;
		}
		
		int count = 1;
		
		foreach (MonsterStats monsterStats in listMonsters) {
			
			if (totalMonsters > 1) {
				var tmpScale = pfbPagination.transform.localScale;
				GameObject pagination = NGUITools.AddChild(pageIndicator.gameObject, pfbPagination);
				
				pagination.transform.localScale = tmpScale;
				
				Vector3 v = Vector3.zero;
				int mid = totalMonsters / 2;
				
				// Dots are 30 units apart, offset by half the count; with 4 monsters mid is 2, so
				// the dots sit at -60, -30, 0 and 30.
				v.x = (count - 1)*30 - mid*30;
				
				pagination.transform.localPosition = v;	
			}
			
			// create UI
			GameObject obj = NGUITools.AddChild(swipePage.gameObject, pfbDetailInfo);
			
			FarmerMarketResultMonsterController controller = obj.GetComponent<FarmerMarketResultMonsterController>();
			
			controller.monsterStats = monsterStats;
			
			Vector3 pos = obj.transform.localPosition;	
			// Page n is placed at x = 640 * (n - 1), one page width apart.
			pos.x = pageWidth * (count - 1);
			
			obj.transform.localPosition = pos;
			controller.SetDetail ();
			
			count ++;
		}
			
		
		pageIndicator.setPage(0);
		
		ChangePage(0);
		
		Show();
	}
	
	
	/// <summary>
	/// Changes the page.
	/// </summary>
	/// <param name='page'>
	/// Page.
	/// </param>
	private void ChangePage (int page)
	{
		pageIndicator.setPage(page);
		// The page index reads listMonsters directly, and ShowResult calls this with 0, so the
		// list is expected to be non-empty.
		txtTitle.text = "[402b12]" + listMonsters[page].name + "[-]";
		GUIHelper.SetMonsterRarity(stars, listMonsters[page].rarity);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/// <summary>
	/// The callback runs before the object is destroyed.
	/// </summary>
	protected override void Close ()
	{
		if (CloseCallback != null) {
			CloseCallback();
		}
		
		Destroy(gameObject);
	}
}
