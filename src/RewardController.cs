/*
 * Builds a horizontally scrolling set of image pages chosen by displayMode, with one indicator dot
 * per page. Start picks an image source and list of file names per mode, and SetupPages clones
 * pagePrefab and the first indicator dot for each image, loading textures either from local
 * Resources or through GUIHelper.SetTexture. The PageScroller then reports page changes to
 * OnUpdatePageIndicator, which moves the highlighted dot. The farmer-market mode adds no pages.
 */
using UnityEngine;

public class RewardController : GUIController 
{
	public GameObject[] pages;
	public GameObject _pageIndicatorGroup;
	public PageScroller scroller;
	public GameObject pagePrefab;
	/// <summary>
	/// Index of the highlighted dot; it starts at 0 to match scroller.SetPage(0).
	/// </summary>
	private int pageIndicatorCurrentIndex;
	public DisplayMode displayMode;

	void Start ()
	{
		SetupDisplayMode (displayMode);
	}

	void SetupDisplayMode(DisplayMode mode){
		switch (mode) {
		case DisplayMode.PVPRewardPoster:
			SetupPVPPoster ();

			break;
		case DisplayMode.FarmerMarketPoster:
			SetupFarmerMarketPoster ();

			break;
		case DisplayMode.CandyHuntingNews:
			SetupCandyHuntingNews ();

			break;
		case DisplayMode.BattleGuide:
			SetupBattleGuide ();

			break;
		}
	}

	void SetupPVPPoster ()
	{
		// Pages are built only when the arena and its reward id list are both present.
		if(PvPState.Instance.pvpData.arena != null && PvPState.Instance.pvpData.arena.reward_resource_ids != null){
			SetupPages ("PVP_Reward", PvPState.Instance.pvpData.arena.reward_resource_ids.ToArray());
		}
	}

	void SetupFarmerMarketPoster ()
	{
	}

	void SetupCandyHuntingNews ()
	{
		string resourcePath = DevelopmentSettings.USE_LOCAL_RESOURCE ? "Event/CandyHunting" : "CandyHuntingNews";

		SetupPages (resourcePath, EventManager.Instance.NewsPages);
	}

	void SetupBattleGuide ()
	{
		string resourcePath = DevelopmentSettings.USE_LOCAL_RESOURCE ? ResourceManager.localResourcePath + "/BattleTutorial" : "BattleTutorial";
		string[] images = {
			"battle_guide_0",
			"battle_guide_1",
			"battle_guide_2",
			"battle_guide_3"
		};
		SetupPages (resourcePath, images);
	}

	/// <summary>
	/// Creates one page per file name. With no file names, it returns before the scroller or the
	/// indicators are touched.
	/// </summary>
	void SetupPages(string resourcePath, string[] fileNames)
	{
		int pageCount = fileNames.Length;

		if (pageCount <= 0) { return; }

		scroller.totalPage = pageCount;

		pages = new GameObject[pageCount];
		// The group's first child serves as page 0's dot and as the template for the rest, so the
		// dot count equals the page count.
		GameObject pageIndicatorPrefab = _pageIndicatorGroup.transform.GetChild(0).gameObject;
		for (int i = 0; i < pages.Length; i++) {
			GameObject page = Instantiate (pagePrefab) as GameObject;
			
			page.transform.parent = pagePrefab.transform.parent;
			// Pages are placed 768 units apart; with four pages they sit at x offsets 0, 768, 1536
			// and 2304.
			page.transform.localPosition = pagePrefab.transform.localPosition + new Vector3(768 * i, 0, 0);
			page.transform.localRotation = pagePrefab.transform.localRotation;
			page.transform.localScale = pagePrefab.transform.localScale;
			page.SetActive (true);
			
			pages [i] = page;

			GameObject pageContent = pages [i].transform.FindChild ("Content").gameObject;
			GameObject pageLoading = pages [i].transform.FindChild ("LoadingSpinner").gameObject;
			LoadingSpinner spinner = pageLoading.GetComponent<LoadingSpinner> ();
			if (spinner != null) {
				spinner.StartLoading ();
			}

			// A remote load removes the spinner only when a texture arrives, so a failed load
			// keeps spinning; a local load removes it right away.
			if (!DevelopmentSettings.USE_LOCAL_RESOURCE && pages [i]) {
				GUIHelper.SetTexture (pageContent, resourcePath, fileNames[i], null, delegate(SetTexture setTex) {
					if (setTex.ResultTexture != null) {
						Destroy (pageLoading);
					}
				});
			} else {
				Texture tex = Resources.Load (resourcePath + "/" + fileNames [i]) as Texture;
				pageContent.GetComponent<UITexture> ().mainTexture = tex;
				Destroy (pageLoading);
			}

			// Dots are placed 25 units apart. The group then moves left by 5 units per page, so
			// four pages shift it by 20.
			if (i > 0) {
				GameObject pageIndication = Instantiate (pageIndicatorPrefab) as GameObject;

				pageIndication.transform.parent = pageIndicatorPrefab.transform.parent;
				pageIndication.transform.localPosition = pageIndicatorPrefab.transform.localPosition + new Vector3(25 * i, 0, 0);
				pageIndication.transform.localRotation = pageIndicatorPrefab.transform.localRotation;
				pageIndication.transform.localScale = pageIndicatorPrefab.transform.localScale;
				
				GUIHelper.SetUISprite(pageIndication, "page_other", true);
				pageIndication.SetActive (true);
			}
		}
		
		_pageIndicatorGroup.transform.localPosition -= new Vector3(5 * pageCount, 0, 0);

		scroller.SetPage (0);
		scroller.onChangedPage = OnUpdatePageIndicator;
	}
	
	void OnUpdatePageIndicator(int page)
	{
		// Repeated reports for the page already highlighted are ignored.
		if (pageIndicatorCurrentIndex == page) { return; }
		
		foreach (Transform child in _pageIndicatorGroup.transform) {
			GUIHelper.SetUISprite(child.gameObject, "page_other", true);
		}
		
		// Every dot is reset first, and then only the dot at the page's child index is marked
		// current.
		Transform ptr = _pageIndicatorGroup.transform.GetChild (page);
		if (ptr) {
			GUIHelper.SetUISprite (ptr.gameObject, "page_current", true);
			pageIndicatorCurrentIndex = page;
		}
	}
}
