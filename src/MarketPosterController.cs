/*
 * Builds a poster pager when the scene starts. It reads the posters from the farmer market
 * controller's model and clones pagePrefab once for each poster. Each poster image is loaded
 * either from Resources or remotely, with a spinner shown until the image arrives. The first child
 * of the indicator group serves as the dot for page 0 and as the template for the extra dots. The
 * scroller reports page changes to OnUpdatePageIndicator, which highlights the matching dot and
 * marks that poster as read. Start then jumps to the first unread poster, or marks poster 0 as
 * read when every poster is already read.
 */
using UnityEngine;

public class MarketPosterController : GUIController {

	public GameObject[] pages;
	
	public GameObject _pageIndicatorGroup;
	
	public PageScroller scroller;
	public GameObject pagePrefab;
		
	private int pageIndicatorCurrentIndex;
	
	void Start () 
	{
		FarmerMarketModel model = ((FarmerMarketController) FarmerMarketState.Instance.getController()).farmerMarketData;
		int pageCount = model.posters.Count;
		
		// With no posters, nothing is built and the scroller keeps its previous settings.
		if (pageCount <= 0) return;
		scroller.totalPage = pageCount;
		
		pages = new GameObject[pageCount];
		
		GameObject pageIndexPrefab = _pageIndicatorGroup.transform.GetChild(0).gameObject;
		
		for (int i=0; i< model.posters.Count; i++)
		{
			GameObject posterPage = Instantiate(pagePrefab) as GameObject;
	
			posterPage.transform.parent = pagePrefab.transform.parent;
			// Each page sits 768 units to the right of the previous one, so page 2 sits at the
			// prefab's position plus 1536 on x.
			posterPage.transform.localPosition = pagePrefab.transform.localPosition + new Vector3(768*i,0,0);
			posterPage.transform.localRotation = pagePrefab.transform.localRotation;
			posterPage.transform.localScale = pagePrefab.transform.localScale;
			
			posterPage.SetActive(true);
			
			pages[i] = posterPage;
			
			GameObject imgOfPoster = pages[i].transform.FindChild("Content").gameObject;
			
			GameObject pageLoading = pages[i].transform.FindChild("LoadingSpinner").gameObject;
			LoadingSpinner spinner = pageLoading.GetComponent<LoadingSpinner>();
			if (spinner != null)
			{
				spinner.StartLoading();
			}
			
			// On the remote path, the spinner is destroyed only when the callback receives a
			// texture. Otherwise the placeholder stays on screen and the spinner keeps running.
			if (!DevelopmentSettings.USE_LOCAL_RESOURCE &&  pages[i])
			{
				Texture2D placeHolder = Resources.Load("Default/poster_empty") as Texture2D;
				GUIHelper.SetTexture(imgOfPoster, "FarmerMarket_Poster", model.posters[i].poster_id.ToString(), 
					placeHolder, delegate(SetTexture setTex) {
					
						if (setTex.ResultTexture != null)
							Destroy(pageLoading);
					
					});

			}  else {
				
				string imgPath = "FarmerMarket_Poster";
				// The local path loads synchronously from Resources under
				// FarmerMarket_Poster/<poster_id>, so the spinner is removed straight away.
				Texture imgTexture = Resources.Load(imgPath + "/" + model.posters[i].poster_id.ToString()) as Texture;
				
				imgOfPoster.GetComponent<UITexture>().mainTexture = imgTexture;
				
				Destroy(pageLoading);
			}
				
			// Page 0 reuses the template dot, so only later pages clone it, each placed 25 units
			// further right.
			if (i > 0)
			{
				GameObject pageDot = Instantiate(pageIndexPrefab) as GameObject;
	
				pageDot.transform.parent = pageIndexPrefab.transform.parent;
				pageDot.transform.localPosition = pageIndexPrefab.transform.localPosition + new Vector3(25*i,0,0);
				pageDot.transform.localRotation = pageIndexPrefab.transform.localRotation;
				pageDot.transform.localScale = pageIndexPrefab.transform.localScale;
	
				GUIHelper.SetUISprite(pageDot, "page_other");
				
				pageDot.SetActive(true);
			}

		}
		
		// Shifts the whole dot row 5 units left for each page; with 4 pages, it moves 20 units
		// left.
		_pageIndicatorGroup.transform.localPosition -= new Vector3(pageCount*5,0,0);
		
		scroller.onChangedPage = OnUpdatePageIndicator;
		scroller.SetPage(0);
		
		for (int i=0; i < model.posters.Count; i++)
		{
			// The first poster with if_read 0 becomes the shown page and is marked read, and Start
			// returns early.
			if (model.posters[i].if_read == 0)
			{
				scroller.SetPage(i);
				((FarmerMarketController) FarmerMarketState.Instance.getController()).farmerMarketData.posters[i].if_read = 1;
				return;
			}
		}
		
		((FarmerMarketController) FarmerMarketState.Instance.getController()).farmerMarketData.posters[0].if_read = 1;
		
	}
	
	void OnUpdatePageIndicator(int page)
	{
		// pageIndicatorCurrentIndex starts at 0, so a change to page 0 before any other page
		// returns here and leaves the dots unchanged.
		if (pageIndicatorCurrentIndex == page)
			return;
		
		// Every dot is reset, and then the child whose index equals the page is highlighted. This
		// relies on the order of the children matching the page order.
		foreach (Transform tran in _pageIndicatorGroup.transform)
		{
			GUIHelper.SetUISprite(tran.gameObject, "page_other");
		}
		
		Transform trans = _pageIndicatorGroup.transform.GetChild(page);
		if (trans)
		{
			GUIHelper.SetUISprite(trans.gameObject, "page_current");
			pageIndicatorCurrentIndex = page;
			((FarmerMarketController) FarmerMarketState.Instance.getController()).farmerMarketData.posters[page].if_read = 1;
		}
	}
}
