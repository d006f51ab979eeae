using System;
using System.Collections;
using UnityEngine;

public class NewsController : GUIController
{
	protected const float CAMERA_MASS = 1f;

	protected const float CAMERA_STIFFNESS = 80f;

	protected const float CAMERA_DAMPING = 20f;

	private const float CAMERA_MOVE_NO_CLICK = 2f;

	private const float CAMERA_DURATION_MOVE = 1f;

	protected const float MOUSE_POSITION_FILTER_COEFFICIENT = 0.5f;

	private const float k_DesignWidth = 640f;

	private const float NOISE_THREAHOLD = 20f;

	public UnityEngine.GameObject btnHelp;

	public UnityEngine.GameObject backToHome;

	private UnityEngine.GameObject pageContentListObject;

	public int totalPage;

	public UnityEngine.GameObject _pageIndicatorGroup;

	public UnityEngine.GameObject pfPageIndicator;

	private bool finishLoading;

	protected float cameraScale;

	protected float cameraForce;

	protected float cameraSpeed;

	protected float cameraPosition;

	protected float cameraPositionMax;

	protected int cameraPageTarget;

	private bool isTurnPageAnimation;

	private bool canSwipe;

	private int pageIndicatorFirstSpriteIndex;

	private int pageIndicatorCurrentIndex;

	protected Vector3 mousePosition;

	public UnityEngine.GameObject scrollObject;

	private float screenWidth;

	private int currentPage;

	public UILabel lblDate;

	public UILabel lblPageNum;

	private float cameraMove;

	public NewsController()
	{
	}

	public static void CheckUnreadNews()
	{
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			UnityEngine.GameObject pageListPrefab = Resources.Load("News/PageContentList") as UnityEngine.GameObject;
			NewsController.OnLoadNews("News/PageContentList", pageListPrefab);
		}
		else
		{
			ResourceManager.Load<UnityEngine.GameObject>("News", "PageContentList", new Responder(new ResultHandler(NewsController.OnLoadNews), null));
		}
	}

	private static void OnLoadNews(string url, object response)
	{
		UnityEngine.GameObject pageListPrefab = response as UnityEngine.GameObject;
		if (pageListPrefab == null)
		{
			return;
		}
		int unreadCount = 0;
		for (int i = 0; i < pageListPrefab.transform.GetChildCount(); i++)
		{
			string name = pageListPrefab.transform.GetChild(i).gameObject.name;
			if (PlayerPrefs.GetInt("NEWS_" + name) == 0)
			{
				unreadCount++;
			}
		}
		if (UserData.Instance.User.post_box != null)
		{
			UserData.Instance.User.post_box.news = (uint)unreadCount;
		}
	}

	public bool CheckClickBehavior()
	{
		return Mathf.Abs(this.cameraForce) <= 20f;
	}

	public void ActiveScrollView()
	{
		float ratio = (float)UnityEngine.Screen.width / k_DesignWidth;
		this.screenWidth = (float)UnityEngine.Screen.width / ratio;
		this.cameraPositionMax = (float)(this.totalPage - 1) * this.screenWidth;
		this.cameraScale = ratio;
		this.finishLoading = true;
	}

	private void Start()
	{
		UIEventListener.Get(this.backToHome).onClick = (UIEventListener.VoidDelegate)Delegate.Combine(UIEventListener.Get(this.backToHome).onClick, new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
		{
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			State.setState(LodgeState.Instance, null, false, false);
		}));
		UIEventListener.Get(this.btnHelp).onClick = new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_LODGE_NEWS, null);
		});
		this._pageIndicatorGroup.SetActive(false);
		this.SetupNews();
		TrackEvent.Intance.LogEvent("news", AnalyticPositionConstant.NEWS, null, null);
	}

	private void Update()
	{
		if (!this.finishLoading)
		{
			return;
		}
		if (this.isTurnPageAnimation)
		{
			return;
		}
		if (this.scrollObject == null)
		{
			return;
		}
		this.cameraForce = 0f;
		if (Input.GetMouseButtonDown(0))
		{
			this.mousePosition = Input.mousePosition;
			this.canSwipe = true;
		}
		else if (Input.GetMouseButton(0))
		{
			Vector3 filteredPosition = this.mousePosition * MOUSE_POSITION_FILTER_COEFFICIENT + Input.mousePosition * (1 - MOUSE_POSITION_FILTER_COEFFICIENT);
			this.cameraMove = (this.mousePosition - filteredPosition).x / this.cameraScale;
			if (Time.deltaTime > 0)
			{
				this.cameraForce += (this.cameraMove / Time.deltaTime - this.cameraSpeed) * CAMERA_MASS / Time.deltaTime;
			}
			this.mousePosition = filteredPosition;
			if (Mathf.Abs(this.cameraForce) > 20f && this.canSwipe)
			{
				if (this.cameraMove > 0f && !this.isTurnPageAnimation && this.pageIndicatorCurrentIndex <= this.totalPage - 2)
				{
					this.isTurnPageAnimation = true;
					base.StartCoroutine(this.TurnPageUpLeft());
					this.canSwipe = false;
				}
				else if (this.cameraMove < 0f && !this.isTurnPageAnimation && this.pageIndicatorCurrentIndex > 0)
				{
					this.isTurnPageAnimation = true;
					base.StartCoroutine(this.TurnPageUpRight());
					this.canSwipe = false;
				}
			}
		}
		else if (Input.GetMouseButtonUp(0))
		{
			float cameraEstimatePosition = this.cameraSpeed * CAMERA_DURATION_MOVE;
			if (cameraEstimatePosition > this.screenWidth)
			{
				this.cameraPageTarget++;
			}
			else if (cameraEstimatePosition < -this.screenWidth)
			{
				this.cameraPageTarget--;
			}
			else
			{
				this.cameraPageTarget = Mathf.RoundToInt(this.cameraPosition / this.screenWidth);
			}
			this.cameraPageTarget = Mathf.Clamp(this.cameraPageTarget, 0, this.totalPage);
		}
		else
		{
			this.cameraForce += ((float)this.cameraPageTarget * this.screenWidth - this.cameraPosition) * CAMERA_STIFFNESS - this.cameraSpeed * CAMERA_DAMPING;
		}
		if (this.cameraForce != 0f)
		{
			this.cameraSpeed += this.cameraForce * Time.deltaTime / CAMERA_MASS;
			this.cameraPosition += this.cameraSpeed * Time.deltaTime;
			if ((double)this.cameraPosition < 0.0)
			{
				this.cameraPosition = 0f;
			}
			else if (this.cameraPosition > this.cameraPositionMax)
			{
				this.cameraPosition = this.cameraPositionMax;
			}
		}
	}

	public IEnumerator TurnPageUpRight()
	{
		iTween.MoveTo(this.scrollObject.transform.GetChild(this.pageIndicatorCurrentIndex - 1).gameObject, iTween.Hash(new object[]
		{
			"x",
			0f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			"easeOutSine"
		}));
		yield return new WaitForSeconds(0.5f);
		this.isTurnPageAnimation = false;
		this.pageIndicatorCurrentIndex--;
		this.UpdatePageIndicators();
		yield break;
	}

	public IEnumerator TurnPageUpLeft()
	{
		iTween.MoveTo(this.scrollObject.transform.GetChild(this.pageIndicatorCurrentIndex).gameObject, iTween.Hash(new object[]
		{
			"x",
			-640f,
			"time",
			0.5f,
			"islocal",
			true,
			"easetype",
			"easeOutSine"
		}));
		yield return new WaitForSeconds(0.5f);
		this.isTurnPageAnimation = false;
		this.pageIndicatorCurrentIndex++;
		this.UpdatePageIndicators();
		yield break;
	}

	protected int GetPageIndicatorCurrent()
	{
		return Mathf.Clamp(Mathf.RoundToInt(this.cameraPosition / this.screenWidth), 0, this.totalPage - 1);
	}

	private void UpdatePageIndicators()
	{
		if (this.pageContentListObject.transform.GetChildCount() > this.pageIndicatorCurrentIndex)
		{
			string name = this.pageContentListObject.transform.GetChild(this.pageIndicatorCurrentIndex).gameObject.name;
			if (PlayerPrefs.GetInt("NEWS_" + name) == 0)
			{
				if (UserData.Instance.User.post_box.news > 0U)
				{
					UserData.Instance.User.post_box.news -= 1U;
				}
				PlayerPrefs.SetInt("NEWS_" + name, 1);
				PlayerPrefs.Save();
			}
			foreach (Transform indicator in this._pageIndicatorGroup.transform)
			{
				GUIHelper.SetUISprite(indicator.gameObject, "page_other", true);
			}
			GUIHelper.SetUISprite(this._pageIndicatorGroup.transform.GetChild(this.pageIndicatorCurrentIndex).gameObject, "page_current", true);
		}
	}

	public void SetupNews()
	{
		if (DevelopmentSettings.USE_LOCAL_RESOURCE)
		{
			UnityEngine.GameObject pageListPrefab = Resources.Load("News/PageContentList") as UnityEngine.GameObject;
			this.OnBundleResultHandler("News/PageContentList", pageListPrefab);
		}
		else
		{
			ResourceManager.Load<UnityEngine.GameObject>("News", "PageContentList", new Responder(new ResultHandler(this.OnBundleResultHandler), new FaultHandler(this.OnBundleFailHandler)));
		}
	}

	private void OnBundleResultHandler(string url, object response)
	{
		UnityEngine.GameObject pageListPrefab = response as UnityEngine.GameObject;
		if (pageListPrefab == null)
		{
			return;
		}
		UnityEngine.GameObject pageList = UnityEngine.Object.Instantiate(pageListPrefab) as UnityEngine.GameObject;
		if (pageList == null)
		{
			MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), null, "OK", true, delegate
			{
			}, delegate
			{
			}, delegate
			{
			}, null, false);
			return;
		}
		Transform newsContent = base.transform.FindChild("Center_Container").FindChild("News_Content");
		pageList.transform.parent = newsContent;
		this.pageContentListObject = pageList;
		for (int i = 0; i < pageList.transform.GetChildCount(); i++)
		{
			Transform page = pageList.transform.GetChild(i);
			page.FindChild("Background").gameObject.GetComponent<UITexture>().mainTexture = (Resources.Load("Texture/News/BG_page-1") as Texture2D);
			page.FindChild("Background").gameObject.GetComponent<UITexture>().MakePixelPerfect();
			page.FindChild("Background").gameObject.transform.localScale = new Vector3(640f, page.FindChild("Background").gameObject.transform.localScale.y, 1f);
		}
		float firstIndicatorX = (float)(pageList.transform.GetChildCount() / 2 * -30);
		for (int j = 0; j < pageList.transform.GetChildCount(); j++)
		{
			UnityEngine.GameObject indicator = UnityEngine.Object.Instantiate(this.pfPageIndicator) as UnityEngine.GameObject;
			indicator.transform.parent = this._pageIndicatorGroup.transform;
			indicator.transform.localScale = Vector3.one;
			indicator.transform.localPosition = new Vector3((float)(j * 30) + firstIndicatorX, 0f, 0f);
		}
		pageList.SetActive(true);
		base.gameObject.GetComponent<NewsController>().scrollObject = pageList;
		pageList.transform.localPosition = new Vector3(0f, -511f, 0f);
		pageList.transform.localScale = Vector3.one;
		this._pageIndicatorGroup.SetActive(true);
		GUIHelper.SetUISprite(this._pageIndicatorGroup.transform.GetChild(0).gameObject, "page_current", true);
		if (this.pageContentListObject.transform.GetChildCount() > 0)
		{
			this.totalPage = this.pageContentListObject.transform.GetChildCount();
			string name = this.pageContentListObject.transform.GetChild(0).gameObject.name;
			if (PlayerPrefs.GetInt("NEWS_" + name) == 0)
			{
				if (UserData.Instance.User.post_box.news > 0U)
				{
					UserData.Instance.User.post_box.news -= 1U;
				}
				PlayerPrefs.SetInt("NEWS_" + name, 1);
				PlayerPrefs.Save();
			}
		}
		this.ActiveScrollView();
	}

	private void OnBundleFailHandler(string url, object error)
	{
		MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), null, "OK", true, delegate
		{
		}, delegate
		{
		}, delegate
		{
		}, null, false);
	}
}
