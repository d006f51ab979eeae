/*
 * Runs the farmer market screen. It loads market data from the server, lays the items out four to
 * a page on a swipe scroller, and opens a confirm popup when an item is tapped. Buying checks the
 * local balance, requests a gacha, plays one animation per returned monster, then shows a result
 * popup and reloads the market. When the tutorial for place 9 is unfinished, DoTutorial runs steps
 * 4 to 10 instead, each waiting on a story, tap, response or popup close before NextTutorialStep.
 * The havePopup and isGacha flags are shared by every popup path and the back button, and
 * EnablePopup plus explicit isGacha resets release them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FarmerMarketController : GUIController
{
    public GameObject btnBack;
    public GameObject btnPoster;
    public GameObject btnHelp;
    public GameObject txtUserCrystal;
    public GameObject txtUserBonusPoint;
    public GameObject animGacha;
    public GameObject animGachaOverlay;
    /// <summary>
    /// The single overlay instance shown behind the gacha animations. ShowOverlay creates it only
    /// when this is null, and ShowAnimation destroys it when the chain ends. A destroyed Unity
    /// object compares equal to null, so the next gacha creates a fresh one.
    /// </summary>
    private GameObject animGachaOverlayObject;
    /// <summary>
    /// GachaAnimation sets the monster's x and y local scale to this value after the texture-based
    /// scaling.
    /// </summary>
    private float animMonsterSize = 410;
    /// <summary>
    /// Monsters returned by the last gacha, in the order their animations play and the result popup
    /// receives them.
    /// </summary>
    private List<MonsterStats> resultGachaMonsters;

    /// <summary>
    /// Index of the monster whose animation plays next. ApiGachaCallback resets it to 0, and each
    /// GachaAnimation increments it.
    /// </summary>
    private int resultGachaCurrentMonster;

    /// <summary>
    /// Count of resultGachaMonsters. ShowAnimation stops the chain when the index reaches this
    /// value.
    /// </summary>
    private int resultGachaTotalMonster;

    /// <summary>
    /// Place id sent with every tutorial request, and the place OnStart and the completion checks
    /// test.
    /// </summary>
    private const int PLACE_ID = 9;
    /// <summary>
    /// Share data from the last gacha response. When it is non-null and the tutorial is complete,
    /// closing the result popup offers a Facebook share.
    /// </summary>
    private ApiSocial.ShareBundle shareBundle;

    // Pop-up

    public MarketConfirmPopup popupConfirm;
    public MarketErrorPopup popupNotEnough;
    public MarketResultPopup popupResult;
    /// <summary>
    /// Set while a confirm popup is open so ShowPopupConfirm refuses a second one. Only EnablePopup
    /// clears it.
    /// </summary>
    private bool havePopup = false;

    // Poster popup
    public MarketPosterPopup popupPoster;
    public UITexture UISmallPoster;
    public UITexture UIIconPoster;

    private const string RESOURCE_PATH = "Texture/FarmerMarket/AD/";
    private const string SMALL_POSTER = "advert_bottom";
    private const string ICON_POSTER = "poster_icon";
    private const string LARGE_POSTER = "popup_poster";
    /// <summary>
    /// Horizontal spacing of market pages, so page i sits at x = 640 * (i - 1).
    /// </summary>
    private float pageWidth = 640;
    public PageScroller swipePage;
    public GameObject marketPage;
    public GameObject marketItem;
    /// <summary>
    /// Rebuilt on every ApiMarketCallback in display order. The tutorial relies on index 0 being
    /// the first item of the first page.
    /// </summary>
    private List<FarmerMarketItemController> marketItems = new List<FarmerMarketItemController>();
    /// <summary>
    /// Page objects from the last render, destroyed before each rebuild.
    /// </summary>
    private List<GameObject> marketPages = new List<GameObject>();
    public FarmerMarketModel farmerMarketData;
    private List<MarketItemModel> listMarketItemData;

    /// <summary>
    /// True from the buy tap until the result popup closes or an error or quit resets it. While
    /// set, the back button does nothing and the confirm popup's close callback keeps the popup
    /// lock.
    /// </summary>
    private bool isGacha;

    /// <summary>
    /// Only tutorial step 8 assigns this. OnShowResultPopupClosed invokes it before unlocking.
    /// </summary>
    private Action endPopupResultCallback;

    // <step id, Step>
    private Dictionary<int, Step> tutorialStep = new Dictionary<int, Step>();

    /// <summary>
    /// OnTutorial overwrites this with the server's current step and raises anything below 4 up to
    /// 4.
    /// </summary>
    private int currentTutorialStep = 4; //default step = 4, already finished first step (step 2)

    public GameObject fingerObject;
    private GameObject finger;

    /// <summary>
    /// Assigned at tutorial step 7 and run by ApiGachaCallback before the animation starts.
    /// </summary>
    private Action EndGachaCallback;

    /// <summary>
    /// Values compared with MarketItemModel.cost_type. Only CRYSTAL gets the crystals label and the
    /// bank redirect; BONUS_POINT and any other value are labelled as points.
    /// </summary>
    enum CostType
    {
        CRYSTAL = 2,
        BONUS_POINT = 5
    }

    /// <summary>
    /// Shows the spinner, sets the two poster textures, then runs OnStart. With local resources the
    /// textures arrive asynchronously, and a null load result leaves the texture unchanged.
    /// </summary>
    void Start()
    {
        ViewsManager.Instance.ShowLoadingSpiner(true, true);
        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>("FarmerMarket_Poster/" + SMALL_POSTER,
                               delegate(string url, System.Object data)
                               {

                                   if (data != null)
                                   {

                                       UISmallPoster.mainTexture = (Texture)(data as Texture2D);
                                       
                                   }
                               }
                );
            ResourceManager.Load<Texture2D>("FarmerMarket_Poster/" + ICON_POSTER,
                               delegate(string url, System.Object data)
                               {

                                   if (data != null)
                                   {

                                       UIIconPoster.mainTexture = (Texture)(data as Texture2D);

                                   }
                               }
                );
        }
        else
        {
            GUIHelper.SetTexture(UISmallPoster.gameObject, "FarmerMarket_Poster", SMALL_POSTER);
            GUIHelper.SetTexture(UIIconPoster.gameObject, "FarmerMarket_Poster", ICON_POSTER);
        }
        OnStart();

        TrackEvent.Intance.LogEvent("farmers_market", AnalyticPositionConstant.FARMERS_MARKET);
    }

    /// <summary>
    /// When the place-9 tutorial is unfinished and the server's tutorial data is already at this
    /// place, it starts the tutorial directly. Otherwise it marks step 3 complete, fetches fresh
    /// tutorial data, and then starts. Both tutorial paths return before the normal button handlers
    /// are wired, so back, help and poster stay unbound until step 10 binds back.
    /// </summary>
    private void OnStart()
    {
        #region FarmerMarket tutorial
	    if (!UserData.Instance.IsCompleteTutorial(PLACE_ID)) {
        	if (UserData.Instance.User.tutorial_data != null && UserData.Instance.User.tutorial_data.current_place_id == PLACE_ID) {
                OnTutorial();
            } else {
                ViewsManager.Instance.ShowLoadingSpiner(true, true);
                MarkCompleteTutorial(3, delegate(System.Object r){
                    GetTutorialData(delegate(System.Object response)
                    {
                        UserData.Instance.User.tutorial_data = response as TutorialModel;
                        ViewsManager.Instance.HideLoadingSpiner(false);
        	            OnTutorial();
                    });
                });
            }
            return;
        }
        #endregion
        UIEventListener.Get(btnBack).onClick = delegate(GameObject go)
        {
			SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
            // Leaving is blocked while a gacha is between the buy tap and the result popup
            // closing.
            if (isGacha) return;
            ViewsManager.Instance.ShowLoadingSpiner(true, true);
            State.setState(MainMenuState.Instance);
        };
        UIEventListener.Get(btnHelp).onClick = delegate(GameObject go)
        {
            GUIHelper.ShowHelp(DevelopmentSettings.HELP_FARMER_MARKET);
            
        };

        UIEventListener.Get(btnPoster).onClick = delegate(GameObject go)
        {
            SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
            ShowPopupPoster();
        };
	    // OnLoadDataSuccess renders the market and may also open the poster popup, which the
	    // tutorial path never does.
	    LoadData(OnLoadDataSuccess);
    }

    #region Tutorial
    /// <summary>
    /// Disables the top buttons, then requests market data with ApiMarketCallback so items are
    /// built with their buttons disabled. It then indexes the server's tutorial steps and creates a
    /// hidden local finger before dispatching the current step. LoadData is asynchronous, so
    /// DoTutorial runs before the items exist; step 4 waits on a story first.
    /// </summary>
    private void OnTutorial()
    {
        currentTutorialStep = UserData.Instance.User.tutorial_data.current_step_id;
        if (currentTutorialStep < 4) currentTutorialStep = 4;

        // disable all buttons
        EnableButton(btnBack, false);
        EnableButton(btnPoster, false);
        EnableButton(btnHelp, false);

        // setup list market item -> disable buttons
        LoadData(ApiMarketCallback);
        ViewsManager.Instance.HideLoadingSpiner();
        // get tutorial step
        foreach (Step step in UserData.Instance.User.tutorial_data.place.steps)
        {
            tutorialStep.Add(step.step_id, step);
        }
        //popup tutorial global Story
        finger = NGUITools.AddChild(gameObject, fingerObject);
        finger.SetActive(false);

        DoTutorial();
    }

    /// <summary>
    /// Dispatches on currentTutorialStep. Step 5 chains straight into 6; the others wait for a
    /// callback. The trace runs: 4 story finish, 5 highlight the first item, 6 buy tap, 7 gacha
    /// response, 8 result popup close, 9 story finish, 10 back tap. A step number outside 4 to 10
    /// matches no case and does nothing.
    /// </summary>
    private void DoTutorial()
    {
        switch (currentTutorialStep)
        {
            case 4:
                ShowGlobalStory();
                break;
            case 5: //focus 1st market item
                {
                    ShowFinger(new Vector3(-140, 230, -1000));
                    // disable all marketItems button exp first
                    foreach (FarmerMarketItemController market in marketItems)
                    {
                        EnableButton(market.image, false);
                    }
                    // Only the first item stays tappable, which needs at least one loaded item.
                    EnableButton(marketItems[0].image, true);
                    NextTutorialStep();
                }
            break;
            case 6: // 2nd: open confirm popup
                {
                    // Replaces the default handler from DisplayMarketItem on the first item only.
                    // The tutorial confirm popup hides its quit button and routes the buy tap
                    // through the tutorial.
                    marketItems[0].OnClick = (itemData) =>
                    {
                        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);

                        if (swipePage.IsScrolling)
                        {
                            return;
                        }
                        ViewsManager.Instance.HideFinger();
                        MarketConfirmPopup popup = ShowPopupConfirm(itemData, true);
                        popup.hideOnTapBackground = false;
                        //disable quit button (can only buy)
                        EnableButton(popup.btnQuit, false);
                        popup.readyCallback = delegate {
                            ShowFinger(new Vector3(-120, 0, -1000));
                        };
                        // Assigned after ShowPopupConfirm returns, so it replaces the buy listener
                        // that ShowPopupConfirm set on the same popup.
                        popup.btnGachaListener = delegate(GameObject button)
                            {
                                UIEventListener.Get(button).onClick = delegate(GameObject gacha)
                                {
                                    foreach (FarmerMarketItemController market in marketItems)
                                    {
                                        EnableButton(market.image, false);
                                    }
                                    ViewsManager.Instance.HideFinger();
                                    SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
                                    isGacha = true;
                                    popup.Hide();
                                    // do gacha on next step tutorial
                                    NextTutorialStep();
                                    RequestApiGacha(itemData, true);
                                };
                            };
                    };
                }
                break;
            case 7: //3rd: level up!
                ViewsManager.Instance.HideFinger();
                // Runs from ApiGachaCallback. It reports step 8 without waiting for the reply and
                // moves to step 8, which arms the result-popup hook.
                EndGachaCallback = () =>
                {
                    MarkCompleteTutorial(8, null);
                    NextTutorialStep();
                };
                break;
            case 8: //4th: save the game on level up result, 5th: reset tutorial data
                EnableButton(marketItems[0].image, false);
                HideFinger();
                // Fires when the level-up result popup closes. Step 9 starts only after the server
                // acknowledges step 8.
                endPopupResultCallback = () =>
                    {
                        MarkCompleteTutorial(8, delegate(System.Object response)
                            {
                                NextTutorialStep();
                            }
                        );
                    };

                break;
            case 9:
                ShowGlobalStory();
                break;
            case 10:
                // Places the shared hint finger just below the back button in world space,
                // pointing up.
                ViewsManager.Instance.ShowFingerAtGlobal(new Vector3(btnBack.transform.position.x,
                                                                btnBack.transform.position.y - 0.05f, 0), Vector3.up);
                EnableButton(btnBack, true);
                foreach (FarmerMarketItemController market in marketItems)
                {
                    EnableButton(market.image, false);
                }
                // Replaces any earlier back handler. Leaving now reports step 10 and switches to
                // the main menu only after the server replies.
                UIEventListener.Get(btnBack).onClick = delegate(GameObject go)
                {
			        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
                    if (isGacha) return;
                    ViewsManager.Instance.ShowLoadingSpiner(true, true);
                    MarkCompleteTutorial(10, delegate(System.Object response)
                    {
                        ViewsManager.Instance.HideFinger();
                        State.setState(MainMenuState.Instance);
                    });
                };
                break;
        }
    }

    /// <summary>
    /// Calling this re-enters DoTutorial synchronously, so the step code after a NextTutorialStep
    /// call runs after the next step's setup.
    /// </summary>
    private void NextTutorialStep()
    {
        currentTutorialStep++;
        DoTutorial();
    }

    private void ShowFinger(Vector3 position)
    {
        ViewsManager.Instance.ShowFingerAt(position, Vector3.up);
        // Moves the shared hint finger onto the Popup layer so it can be seen over the confirm
        // popup.
        ViewsManager.Instance.hintFinger.layer = LayerMask.NameToLayer("Popup");
    }

    private void HideFinger()
    {
        // Hides the finger object created in OnTutorial, not the ViewsManager hint finger.
        finger.SetActive(false);
    }

    /// <summary>
    /// Plays the global story attached to the current step, and OnFinishStory then advances. A
    /// missing step key throws inside the try and is swallowed. A null or empty story returns
    /// without calling NextTutorialStep, so the tutorial stays on that step.
    /// </summary>
    private void ShowGlobalStory()
    {
        GlobalStoryScene[] globalStories = null;
        try
        {
            globalStories = tutorialStep[currentTutorialStep].global_story;
        }
        catch
        {
        }
        if (globalStories == null || globalStories.Length == 0)
            return;
        StoryDialogController storyController = ViewsManager.Instance
            .GetController<StoryDialogController>(GUIType.POPUP);
        storyController.delegateFinishStory = OnFinishStory;
        storyController.ShowStory(globalStories, 0.5f, 0.5f, true, false);
    }

    #region Action/Callback

    public void OnFinishStory(GlobalStory story)
    {
        // Advances whichever story finished, without checking its contents.
        NextTutorialStep();
    }
    #endregion
    void GetTutorialData(HttpRequest.OnSuccess callback)
    {
        //get data
        ApiTutorialMark data = new ApiTutorialMark();
        data.place_id = PLACE_ID;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("data", data.ToString());
        ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place,
            OnLoadDataFailure,
            callback,
            param,
            RequestType.POST
        );
    }

    /// <summary>
    /// Posts place 9 with the given step id. The callback may be null, as step 7 passes, and
    /// failures go to OnLoadDataFailure.
    /// </summary>
    void MarkCompleteTutorial(int step, HttpRequest.OnSuccess callback)
    {
        ApiTutorialMark data = new ApiTutorialMark();
        data.place_id = PLACE_ID;
        data.step_id = step;
        Dictionary<string, string> param = new Dictionary<string, string>();
        param.Add("data", data.ToString());
        ServerApi.Instance.ReadObject<ServerApiResponse<System.Object>, System.Object>(ApiTutorialMark.Api,
            OnLoadDataFailure,
            callback,
            param,
            RequestType.POST
        );
    }
    #endregion
    // Request API from server
    void LoadData(HttpRequest.OnSuccess callback)
    {
        // The spinner stays up until ApiMarketCallback or OnLoadDataFailure hides it.
        ViewsManager.Instance.ShowLoadingSpiner(true, true);
        ServerApi.Instance.ReadObject<ServerApiResponse<FarmerMarketModel>, FarmerMarketModel>(ApiFarmerMarket.Load,
            ServerApi.EMPTY_JSON,
            OnLoadDataFailure,
            callback,
            RequestType.POST
        );
    }

    /// <summary>
    /// Renders the market, then opens the poster popup when any poster has if_read equal to 0.
    /// </summary>
    void OnLoadDataSuccess(System.Object response)
    {
        ViewsManager.Instance.HideLoadingSpiner();
        ApiMarketCallback(response);

        //Ver2
        //Load Poster popup
        List<FarmerMarketPosterModel> posterUnRead = farmerMarketData.posters.FindAll(x => x.if_read == 0);

        if (posterUnRead.Count > 0)
            {
                ShowPopupPoster();
            } 
    }

    private void UpdatePosterStatus()
    {
        //Ver2
        //Poster status list from server to load unread
        ApiFarmerMarket apiData = new ApiFarmerMarket();
        // Collects the posters whose if_read is 1. For flags 0, 1, 1 the request carries the two
        // matching poster ids, in list order.
        List<FarmerMarketPosterModel> posterRead = farmerMarketData.posters.FindAll(x => x.if_read == 1);
        apiData.poster_ids = new int[posterRead.Count];
        for (int i = 0; i < posterRead.Count; i++)
        {
            apiData.poster_ids[i] = posterRead[i].poster_id;
        }

        // Runs each time the poster popup hides, and the success handler ignores the response.
        ServerApi.Instance.ReadObject<ServerApiResponse<System.Object>, System.Object>(ApiFarmerMarket.Poster,
                                                                                        apiData.ToString(),
                                                                                        OnLoadDataFailure,
                                                                                        OnLoadPosterStatusSuccess,
                                                                                        RequestType.POST
        );
    }

    private void OnLoadPosterStatusSuccess(System.Object response)
    {
    }

    //Display user crystal
    public void DisplayUserCrystal()

    {
        // Shows both balances from the latest market data. The labels change only when
        // ApiMarketCallback replaces that data.
        txtUserCrystal.GetComponent<UILabel>().text = farmerMarketData.crystal.ToString();
        txtUserBonusPoint.GetComponent<UILabel>().text = farmerMarketData.bonus_point.ToString();
    }

    private void DisplayMarketPage()
    {
        // Integer division gives ceil(n / 4) pages. For 9 items, 8 / 4 + 1 = 3 pages. For 0 items,
        // -1 / 4 truncates to 0, giving one page that holds nothing.
        int pageCount = (listMarketItemData.Count - 1) / 4 + 1;
        swipePage.scrollWidth = pageWidth;
        swipePage.totalPage = pageCount;

        for (int i = 1; i <= pageCount; i++)
        {
            GameObject page = NGUITools.AddChild(swipePage.gameObject, marketPage);

            int firstIndex = i * 4 - 4;
            // Full pages hold 4 items and the last page holds the remainder. For 9 items, page 3
            // starts at index 8 and gets 9 - 8 = 1 item.
            int itemCount = i < pageCount ? 4 : listMarketItemData.Count - firstIndex;
            List<MarketItemModel> listItem = listMarketItemData.GetRange(firstIndex, itemCount);

            foreach (MarketItemModel item in listItem)
            {
                DisplayMarketItem(page, item);
            }

            Vector3 localPosition = page.transform.localPosition;
            // Lays the pages side by side at 0, 640, 1280 and so on, matching the scroller's
            // scrollWidth.
            localPosition.x = pageWidth * (i - 1);
            page.transform.localPosition = localPosition;

            marketPages.Add(page);
        }
    }

    private void DisplayMarketItem(GameObject page, MarketItemModel item)
    {
        GameObject go = NGUITools.AddChild(page, marketItem);
        FarmerMarketItemController controller = go.GetComponent<FarmerMarketItemController>();
        controller.marketItem = item;
        // The default tap handler ignores taps during a swipe, and ShowPopupConfirm ignores them
        // while another confirm popup is open.
        controller.OnClick = (itemData) =>
        {
            SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);

            if (swipePage.IsScrolling)
            {
                return;
            }
            ViewsManager.Instance.HideFinger();
            ShowPopupConfirm(itemData);
        };
        // Called after OnClick is assigned, since SetActive binds the image tap to it.
        controller.SetActive();
        marketItems.Add(controller);
        //disable all buttons
        if (!UserData.Instance.IsCompleteTutorial(PLACE_ID)) {
            EnableButton(controller.image, false);
        }
    }

    private void ShowPopupPoster()
    {
            // Scroll stays off while the poster is open. Hiding the popup unlocks, clears isGacha,
            // reports read posters and destroys the popup. This popup does not set havePopup, so
            // it does not block a confirm popup.
            MarketPosterPopup objPopupPoster = PopupManager.Instance.CreatePopup<MarketPosterPopup>(popupPoster);
            objPopupPoster.hideOnTapBackground = false;
            objPopupPoster.OnHide += delegate(Popup obj)
            {
                EnablePopup();
                isGacha = false;
                UpdatePosterStatus();
                //callback after closed -> destroy popup
                Destroy(objPopupPoster.gameObject);
            };
            swipePage.EnableScroll = false;

            objPopupPoster.Show();

            TrackEvent.Intance.LogEvent("farmers_market_poster", AnalyticPositionConstant.FARMERS_MARKET_POSTER);
    
    }

    private MarketConfirmPopup ShowPopupConfirm(MarketItemModel itemData, bool isTutorial = false)
    {
        // Returns null while another confirm popup is open.
        if (havePopup)
            return null;
        havePopup = true;
        swipePage.EnableScroll = false;

        MarketConfirmPopup popup = PopupManager.Instance.CreatePopup<MarketConfirmPopup>(popupConfirm);
        popup.hideOnTapBackground = false;
        // A cost_type of 2 reads as crystals, and every other value reads as points.
        string costType = itemData.cost_type == (int)CostType.CRYSTAL ? " crystals" : " points";
        popup.txtCost.text = string.Format(LocalizationText.GetText("MARKET_CONFIRM_BUY_PUMPKINS"), itemData.price, costType);

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(itemData.IconWithoutTag, DevelopmentSettings.GetDefaultResourcePath("market"),
                               delegate(string url, System.Object data)
                               {
                                   if (data != null)
                                   {

                                       popup.imgMarketItem.mainTexture = (Texture) (data as Texture2D);

                                   }
                               }
                );
        }
        else
        {
            GUIHelper.SetTexture(popup.imgMarketItem.gameObject, "FarmerMarket_PumpkinNotag", itemData.ResourceId, SetTexture.MarketItemPlaceHolder);
        }
        popup.btnGachaListener = delegate(GameObject button)
            {
                UIEventListener.Get(button).onClick = delegate(GameObject gacha)
                    {
                        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
                        // isGacha is set before Hide, so if closing runs CloseCallback the popup
                        // lock stays in place until the gacha finishes or fails.
                        isGacha = true;
                        popup.Hide();
                        RequestApiGacha(itemData, isTutorial);
                    };
            };
        popup.btnQuitListener = delegate(GameObject button)
            {
                UIEventListener.Get(button).onClick = delegate(GameObject quit)
                    {
                        SoundManager.Instance.Play(SoundManager.Instance.ButtonTap, false, false, 1.0f);
                        popup.Hide();
                        isGacha = false;
                    };
            };
        // A plain close unlocks immediately, while a close caused by buying leaves the lock for
        // OnShowResultPopupClosed or an error handler to release.
        popup.CloseCallback = delegate {
            if (isGacha) return;
            EnablePopup();
        };
        popup.Show();
        return popup;
    }

    private void ShowPopupResult()
    {
        swipePage.EnableScroll = false;

        // Scroll stays off while the result is shown. The share offer appears only outside the
        // tutorial and only when the gacha returned share data.
        MarketResultPopup popup = PopupManager.Instance.CreatePopup<MarketResultPopup>(popupResult);
        popup.ShowResult(resultGachaMonsters);
        popup.hideOnTapBackground = false;
        popup.CloseCallback = delegate
        {
            if (shareBundle != null && UserData.Instance.IsCompleteTutorial(PLACE_ID))
            {
                var box = MessageBox.Show(
                                          LocalizationText.GetText("GACHA_FB_POPUP_TITLE"),
                                          LocalizationText.GetText("GACHA_FB_POPUP_CONTENT"), 
                                          LocalizationText.GetText("COMMON_NOT_SHARE"),
                                          LocalizationText.GetText("COMMON_SHARE"),
                                          false,
                                          () => {},
                                          () => { EtcWrapper.Instance.PostFacebook(shareBundle);},
                                          null);
                box.SetTitle(LocalizationText.GetText("GACHA_FB_POPUP_TITLE"), "icon_fb");
                box.hideOnTapBackground = false;
            }
            OnShowResultPopupClosed();
        };
    }

    private void OnShowResultPopupClosed()
    {
        // The tutorial hook runs first, then the lock and the gacha flag are released.
        if (endPopupResultCallback != null) endPopupResultCallback();

        EnablePopup();
        isGacha = false;
    }

    void ShowOverlay()
    {
        if (animGachaOverlayObject != null)
            return;
        // Parented to the popup container with z 10 above the gacha prefab's own z, the same
        // offset each animation instance uses.
        animGachaOverlayObject = NGUITools.AddChild(PopupManager.Instance.popupContainer, animGachaOverlay);
        animGachaOverlayObject.transform.localPosition = new Vector3(0, 0, animGacha.transform.localPosition.z + 10);

    }
    void ShowAnimation()
    {
        // Each GachaAnimation increments the index and calls back here, forming a chain. For 3
        // monsters, indexes 0, 1 and 2 animate, and at 3 the overlay is removed, the result popup
        // opens and market data reloads to refresh the balances. With 0 monsters it goes straight
        // to the result.
        if (resultGachaCurrentMonster < resultGachaTotalMonster)
        {
            // play next animation
            StartCoroutine(GachaAnimation());
        }
        else
        {
            //animation finished
            ViewsManager.Instance.ShowLoadingSpiner(true, true);
            Destroy(animGachaOverlayObject);
            ShowPopupResult();

            LoadData(ApiMarketCallback);
        }
    }

    IEnumerator GachaAnimation()
    {
        // Spawns one animation instance for the current monster and sets its texture. In the
        // local-resource path the scaling happens inside the asynchronous load callback rather
        // than immediately.
        MonsterStats monsterStat = resultGachaMonsters[resultGachaCurrentMonster];
        GameObject go = NGUITools.AddChild(PopupManager.Instance.popupContainer, animGacha);
        go.transform.localPosition = new Vector3(0, 0, animGacha.transform.localPosition.z + 10);
        GameObject monsterObj = go.transform.FindChild("offset/monster").gameObject;

        if (DevelopmentSettings.USE_LOCAL_RESOURCE)
        {
            ResourceManager.Load<Texture2D>(monsterStat.LargeIcon,
                               DevelopmentSettings.GetDefaultResourcePath("monster"),
                               delegate(string url, System.Object data)
                               {

                                   if (data != null)
                                   {
                                       monsterObj.renderer.material.mainTexture = (Texture) (data as Texture2D);
                                       GUIHelper.ScaleMonserTexture(monsterStat, monsterObj);
                                       monsterObj.transform.localScale = monsterObj.transform.localScale * DevelopmentSettings.sMonsterScaleLarge;
                                   }
                               }
                );
        }
        else
        {
            GUIHelper.SetTexture(monsterObj, "Monster", monsterStat.ResourceId, SetTexture.MonsterPlaceHolder);

            GUIHelper.ScaleMonserTexture(monsterStat, monsterObj);
            monsterObj.transform.localScale = monsterObj.transform.localScale * DevelopmentSettings.sMonsterScaleLarge;
        }

        GameObject coneObj = go.transform.Find("offset/cone 12").gameObject;
        // The first cone takes the colour of skill 0's attribute, which requires at least one
        // skill.
        coneObj.renderer.material.SetColor("_TintColor", GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterStat.skills[0].attribute));
        int totalSkills = monsterStat.skills.Length;
        if (totalSkills >= 2)
        {
            for (int i = 1; i < totalSkills; i++)
            {
                GameObject cloneCone;
                cloneCone = NGUITools.AddChild(coneObj.transform.parent.gameObject, coneObj);
                cloneCone.transform.localScale = coneObj.transform.localScale;
                cloneCone.transform.localPosition = coneObj.transform.localPosition;
                Quaternion tmpRot = coneObj.transform.localRotation;
                // This writes the raw quaternion y component rather than an angle, so extra cones
                // get a fixed rotation that is not in degrees. Every extra cone gets the same
                // rotation.
                tmpRot.y = 10;
                cloneCone.transform.localRotation = tmpRot;
                cloneCone.renderer.material.SetColor("_TintColor", GameResourceDictionary.getInstance().ColorFromSkillAttribute(monsterStat.skills[i].attribute));
            }
        }

        // Overrides the scale set above and pushes the monster to z -150.
        monsterObj.transform.localScale = new Vector3(animMonsterSize, animMonsterSize, 1);
        monsterObj.transform.localPosition = new Vector3(0, 0, -150);

        SoundManager.Instance.Play("born");
	SoundManager.Instance.ChangeVolumeBackgroundMusic(0.3f);

        // Holds each monster for six seconds with the music lowered to 0.3, then restores full
        // volume and moves to the next monster.
        yield return new WaitForSeconds(6);
	SoundManager.Instance.ChangeVolumeBackgroundMusic(1);
        Destroy(go);
        resultGachaCurrentMonster++;
        ShowAnimation();
    }
    /// <summary>
    /// Purchase details stored when the gacha is requested and sent with the analytics event in
    /// ApiGachaCallback, which then clears them.
    /// </summary>
    private Dictionary<string, object> inputParam = new Dictionary<string, object>();
    #region API Request/Callback

    //Request api buy
    private void RequestApiGacha(MarketItemModel item, bool isTutorial = false)
    {
        //check not enough crystal
        int error = 0;
        // Checks the balance locally before calling the server. For a 300-crystal item with 250
        // crystals, error 701 shows a popup whose second button opens the bank. Cost types other
        // than 2 and 5 skip the check.
        if (item.cost_type == (int)CostType.CRYSTAL && farmerMarketData.crystal < item.price)
        {
            error = 701;
            MarketErrorPopup popup = PopupManager.Instance.CreatePopup<MarketErrorPopup>(popupNotEnough);
            popup.hideOnTapBackground = false;
            popup.message = GetError(error);
            popup.crystal = farmerMarketData.crystal.ToString();
            popup.button1Text = LocalizationText.GetText("MARKET_NOT_ENOUGH_CRYSTALS");
            popup.button2Text = "Get more";
            popup.OnHide += delegate(Popup obj)
            {
                EnablePopup();
            	isGacha = false;
            };
            popup.button1Click = delegate
            {
                EnablePopup();
            	isGacha = false;
            };
            popup.button2Click = delegate
            {
                isGacha = false;
                EnablePopup();
                ViewsManager.Instance.ShowLoadingSpiner(true, true);
                State.setState(BankState.Instance);
            };
            popup.Show();
        }
        else if (item.cost_type == (int)CostType.BONUS_POINT && farmerMarketData.bonus_point < item.price)
        {
            error = 702;
            MarketErrorPopup popup = PopupManager.Instance.CreatePopup<MarketErrorPopup>(popupNotEnough);
            popup.message = GetError(error);
            popup.crystal = farmerMarketData.crystal.ToString();
            popup.button1Text = "OK";
            popup.OnHide += delegate(Popup obj)
            {
                isGacha = false;
                EnablePopup();
            };
            popup.button1Click = delegate
            {
                isGacha = false;
                EnablePopup();
            };
            popup.Show();
        }
        // Either error popup has already been shown, and its close paths release the lock, so no
        // request is sent.
        if (error != 0)
        {
            return;
        }

        //get data
        ApiFarmerMarket data = new ApiFarmerMarket();
        data.market_id = item.market_id;
        ServerApi.Instance.ReadObject<ServerApiResponse<FarmerMarketGachaModel>, FarmerMarketGachaModel>(ApiFarmerMarket.Gacha,
            data.ToString(),
            OnLoadDataFailure,
            ApiGachaCallback,
            RequestType.POST
        );

	//TrackEvent BuyItem
        inputParam["market_id"] = item.market_id;
        inputParam["gacha_id"] = item.gacha_id;
        // Tutorial purchases are logged with cost_type 0.
        inputParam["cost_type"] = isTutorial ? 0 : item.cost_type;
        inputParam["price"] = item.price;
    }

    /// <summary>
    /// Used as the failure handler for every request here. It hides the spinner and shows a generic
    /// error, and either box action unlocks popups and clears isGacha.
    /// </summary>
    private void OnLoadDataFailure(System.Object error)
    {
        ApiError errorApi = error as ApiError;
        ViewsManager.Instance.HideLoadingSpiner();

		MessageBox p = MessageBox.Show("Error", GetError(errorApi.code), "OK", null, true, delegate()
        {
            EnablePopup();
            isGacha = false;
        }, null, delegate()
            {
            EnablePopup();
            	isGacha = false;

            }, null);
    }

    /// <summary>
    ///   Render màn hình farmer market
    /// </summary>
    /// <param name="response">Response from server</param>
    private void ApiMarketCallback(System.Object response)
    {
        ViewsManager.Instance.HideLoadingSpiner();

        // Replaces all cached market data, so both balances and the item list come from this
        // response.
        farmerMarketData = response as FarmerMarketModel;
        Debug.Log("FarmerMarket OnLoadDataSuccess: " + farmerMarketData);
        listMarketItemData = farmerMarketData.items;
        DisplayUserCrystal();
        // destroy old page before create new page
        foreach (GameObject page in marketPages)
        {
            // Old pages are destroyed and both lists cleared before rebuilding. After a reload,
            // marketItems[0] refers to a new controller.
            Destroy(page);
        }
        marketPages.Clear();
        marketItems.Clear();
        DisplayMarketPage();

        ViewsManager.Instance.HideLoadingSpiner();
        // Play global story when not normal tutorial
        if (UserData.Instance.IsCompleteTutorial(PLACE_ID) && farmerMarketData.global_stories != null
            && farmerMarketData.global_stories.Length > 0)
        {
            // Outside the tutorial, only the first attached global story plays.
            PlayGlobalStory(farmerMarketData.global_stories[0]);
        }
    }
    private void ApiGachaCallback(System.Object response)
    {
        // Resets the animation chain to the first returned monster and stores share data for the
        // result popup.
        FarmerMarketGachaModel gachaMonters = response as FarmerMarketGachaModel;
        resultGachaMonsters = gachaMonters.monsters;

        resultGachaTotalMonster = resultGachaMonsters.Count;
        resultGachaCurrentMonster = 0;
        shareBundle = gachaMonters.share_data;

        // In the tutorial this advances to step 8 before the animations start.
        if (EndGachaCallback != null) EndGachaCallback();
        ShowOverlay();
        ShowAnimation();

        Dictionary<string, object> infoTracking = new Dictionary<string, object>();
        // Logs each monster's id and level alongside the purchase details saved by
        // RequestApiGacha.
        infoTracking.Add("monsters", (from r in gachaMonters.monsters
                             select new AnalyticMonsterInfo()
                             {
                                 monster_id = r.monster_id,
                                 level = r.level
                             }).AsEnumerable().ToList());

        TrackEvent.Intance.LogEvent("farmers_market_buy",
                                    AnalyticPositionConstant.FARMERS_MARKET_BUY,
                                    inputParam,
                                    infoTracking);

        inputParam.Clear();
    }
    #endregion

    /// <summary>
    /// Releases the scroll lock and the confirm-popup guard, but not isGacha, which each caller
    /// clears itself.
    /// </summary>
    private void EnablePopup()
    {
        swipePage.EnableScroll = true;
        havePopup = false;
    }

    private void EnableButton(GameObject btn, bool enable)
    {
        GUIHelper.EnableWidgetButton(btn, enable);
    }

    private string GetError(int error)
    {
        string mess = string.Empty;
        // Code 701 maps to the not-enough-crystal text, 702 to not-enough-points, and any other
        // code, including server error codes, to the connection error text.
        switch (error)
        {
            case 701:
                mess = LocalizationText.GetText("MARKET_NOT_ENOUGH_CRYSTAL");
                break;
            case 702:
                mess = LocalizationText.GetText("MARKET_NOT_ENOUGH_POINT");
                break;
            default:
                mess = LocalizationText.GetText("CONNECTION_ERROR");
                break;
        }
        return mess;
    }

    void Update()
    {
    }
}
