/*
 * Shows the pumpkin diary as 8 pages of 8 slots. Each slot is filled from the user's diary by its
 * order number, and slots without an entry become dark, unclickable placeholders. Start, and
 * OnEnable on later activations, count unread entries per page for the page badges, compute the
 * completion rate and build page 1. Clicking a pumpkin marks it read locally and on the server,
 * updates the badge and slides in the detail popup. The back button starts a fade, and Update then
 * swaps to the garden page. The isAnimatingPopup flag gates close requests while a popup animates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DiaryController : MonoBehaviour
{
    /// <summary>
    /// NGUI colour markup wraps the captions, and "[-]" ends each colour; {0} takes the rarity and
    /// {1} the description, while pumpkinName's {0} takes the name.
    /// </summary>
    private const string pumpkinDescription = "[c89e1f]Rarity: as often as...[-]\n{0}\n[c89e1f]Description:[-]\n{1}";
    private const string pumpkinName = "[c89e1f]Name:[-] {0}";

    /// <summary>
    /// Every list item created by CreateOjbectFromPumpkin is recorded here, so OnPlayeDriaryChanged
    /// can destroy them.
    /// </summary>
    private List<GameObject> pumpkinObjects;
    public GameObject btnHelp;
    public GameObject pfListItem;
    public GameObject gardenPage;
    public GameObject backButton;
    public GameObject pumpkinDetailPopup;
    public GameObject pumpkinTable;
    public GameObject PagingList;
    public GameObject completionRate;
    public GameObject OverLay;
    /// <summary>
    /// Unity runs OnEnable before Start on first activation, so this stays false until Start
    /// finishes and OnEnable skips that first call.
    /// </summary>
    bool isLoad = false;
    public GameObject transitionScene;
    /// <summary>
    /// Unread counts per page, indexed by page number minus one.
    /// </summary>
    int[] notifyPerPageArray;
    /// <summary>
    /// The page number as a string, matching the names "1" to "8" of the page objects under
    /// PagingList/Page, so it can be used directly in FindChild paths.
    /// </summary>
    string CurrentActivePage;
    /// <summary>
    /// Set when a popup starts animating; OnCloseCurrentPopup ignores requests while it is set.
    /// </summary>
    private bool isAnimatingPopup = false;

    float starX = -130f, distanceX = 230;
    float startY = 250, distanceY = 150f;
    /// <summary>
    /// Countdown for the back transition in Update; it is restored to 0.2 s after each use.
    /// </summary>
    private float transitionTime = 0.2f;
    
    /// <summary>
    /// Remembered so the failure dialog's Retry can resend the same id.
    /// </summary>
    int currentPumpkinId;

    private DiaryState diaryState;

    private void Start()
    {
        // Searches for the first global story with the place and screen ids checked below; if
        // several match, only the first is used.
        GlobalStory[] storyList = UserData.Instance.User.pumpkinGarden.global_stories;
        GlobalStoryScene[] story = null;

        if (storyList != null && storyList.Length > 0)
        {
            foreach (GlobalStory iter in storyList)
            {
                if (iter.place_id == 8 && iter.screen_id == 8002)
                {
                    story = iter.global_story;
                    break;
                }
            }
        }

        UIEventListener.Get(btnHelp).onClick = (go) =>
        {
            GUIHelper.ShowHelp("pumpkin_patch");
        };

        // The story dialog opens only when the matching story has at least one scene.
        if (story != null && story.Length > 0)
        {
            StoryDialogController storyDiaglog = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
            storyDiaglog.gameObject.SetActive(true);
            storyDiaglog.delegateFinishStory = null;
            storyDiaglog.ShowStory(story, 0.5f, 0.5f, true, false);
        }

        PumpkinTransition trans = ViewsManager.Instance.GetController<PumpkinTransition>(GUIController.GUIType.NONE);
        trans.gameObject.SetActive(true);
        // These replace any overlay and transition objects set in the Inspector with the ones
        // owned by the shared transition controller.
        this.OverLay = trans.overLayPopup;
        this.transitionScene = trans.transitionScene;

        pumpkinObjects = new List<GameObject>();
        UIEventListener.Get(backButton).onClick += OnBackButton;
        DiaryItemDetailPopup detail = ViewsManager.Instance.GetController<DiaryItemDetailPopup>(GUIController.GUIType.NONE);
        // The detail popup's close button and a tap on the overlay both route to
        // OnCloseCurrentPopup, so they obey the same isAnimatingPopup gate.
        detail.btnCloseClick += this.OnCloseCurrentPopup;

        trans.closeOverLayPopup += this.OnCloseCurrentPopup;


        // CalculateNotifyPerPage only increments, so the counters must start at zero.
        notifyPerPageArray = new int[8];
        for (int i = 0; i < 8; i++)
        {
            notifyPerPageArray[i] = 0;
        }
        CalculateNotifyPerPage();
        CurrentActivePage = "1";

        // Page 1 keeps its first child active and the others turn it off; a badge is shown only
        // for a page with unread entries, with the count as its label.
        for (int i = 1; i <= 8; i++)
        {
            if (CurrentActivePage != i.ToString())
            {
                PagingList.transform.FindChild("Page/" + i.ToString()).GetChild(0).gameObject.SetActive(false);
            }
            PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").gameObject.SetActive(false);

            if (notifyPerPageArray[i - 1] > 0)
            {
                PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").gameObject.SetActive(true);
                PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").FindChild("Label").gameObject.GetComponent<UILabel>().text = notifyPerPageArray[i - 1].ToString();
            }
            UIEventListener.Get(PagingList.transform.FindChild("Page/" + i.ToString()).gameObject).onClick += OnClickPage;
        }

        CalculateCompletionRate();
        // The label shows the truncated integer percentage, for example "50%".
        completionRate.GetComponent<UILabel>().text = UserData.Instance.User.pumpkinGarden.completionRate + "%";

        SetupPage("1");
        isLoad = true;

        TrackEvent.Intance.LogEvent("pumpkin_patch_diary", AnalyticPositionConstant.PUMPKIN_PATCH_DIARY);
    }

    /// <summary>
    /// Ignored while a popup is animating, so a close cannot interrupt an open that is still in
    /// progress.
    /// </summary>
    private void OnCloseCurrentPopup(GameObject go)
    {
        if (isAnimatingPopup)
            return;

        DiaryItemDetailPopup detail = ViewsManager.Instance.GetController<DiaryItemDetailPopup>(GUIController.GUIType.NONE);
        internalShowPopup(detail.gameObject, false);
    }
    
    public void CalculateCompletionRate()
    {
        // There are 64 slots in all (8 pages of 8). For example, 10 entries give 10 / 64 * 100 =
        // 15.625, truncated to 15.
        if (UserData.Instance.User.pumpkinGarden != null)
            UserData.Instance.User.pumpkinGarden.completionRate = (int)((float)UserData.Instance.User.pumpkinGarden.diary.Count / 64 * 100);

    }
    /// <summary>
    /// Maps each unread entry's 1-based order to a zero-based page index; the multiple-of-8 branch
    /// keeps the last slot of a page on that page.
    /// </summary>
    public void CalculateNotifyPerPage()
    {
        if (UserData.Instance.User.pumpkinGarden == null)
            return;
        int diaryCount = UserData.Instance.User.pumpkinGarden.diary.Count;
        for (int i = 0; i < diaryCount; i++)
        {
            DiaryItem item = UserData.Instance.User.pumpkinGarden.diary[i];
            if (UserData.Instance.User.pumpkinGarden.diary[i].if_read == 0)
            {
                // For example, order 8 gives 8 % 8 == 0, so index 8 / 8 - 1 = 0 (page 1). Order 9
                // gives 9 / 8 = 1 (page 2).
                if (item.order % 8 == 0)
                {
                    notifyPerPageArray[item.order / 8 - 1]++;
                }
                else
                {
                    notifyPerPageArray[item.order / 8]++;
                }
            }
        }
    }
    private void OnClickPage(GameObject go)
    {
        // Clicking the page already shown does nothing, so the table is not rebuilt needlessly.
        if (go.name != CurrentActivePage)
        {
            // The old page's "active" child is switched off and the new page's first child
            // switched on.
            PagingList.transform.Find("Page/" + CurrentActivePage).FindChild("active").gameObject.SetActive(false);
            PagingList.transform.Find("Page/" + go.name).GetChild(0).gameObject.SetActive(true);
            CurrentActivePage = go.name;
            this.SetupPage(go.name);
        }
    }
    public void SetupPage(string page)
    {
        // The table is emptied before the new page's slots are added.
        foreach(Transform childTransform in pumpkinTable.transform)
        {
            Destroy(childTransform.gameObject);
        }
        int pageNumber;
        int.TryParse(page, out pageNumber);
        // For example, page "2" gives startId 8 and endId 16, so slots with orders 9 to 16 are
        // built. A string that fails to parse leaves pageNumber at 0.
        int startId = (pageNumber - 1) * 8;
        int endId = pageNumber * 8;
        int count = UserData.Instance.User.pumpkinGarden.diary.Count;


        for (int j = startId; j < endId; j++)
        {
            bool isExit = false;
            // A linear search finds the diary entry whose order equals the slot's 1-based number;
            // the first match wins.
            for (int i = 0; i < count; i++)
            {
                DiaryItem info = UserData.Instance.User.pumpkinGarden.diary[i];
                if (info.order == j + 1)
                {
                    this.CreateOjbectFromPumpkin(info, true);
                    isExit = true;
                    break;
                }
            }
            if (!isExit)
            {
                // A placeholder with pumpkin_id -1; if_read 1 keeps its NewIcon hidden.
                DiaryItem info = new DiaryItem();
                info.pumpkin_id = -1;
                info.order = j + 1;
                info.if_read = 1;
                this.CreateOjbectFromPumpkin(info, false);
            }

        }

        UITable table = pumpkinTable.GetComponent<UITable>();
        // The table is re-laid so the new items take their grid positions.
        table.repositionNow = true;
        table.Reposition();

    }

    void Update()
    {
        // After OnBackButton starts the fade, this waits 0.2 s. It then hides the diary, shows the
        // garden without its grow animation and asks the garden to reload from the server.
        if (diaryState == DiaryState.TransitionPage)
        {
            transitionTime -= Time.deltaTime;
            if (transitionTime <= 0)
            {
                this.transitionTime = 0.2f;
                this.gameObject.SetActive(false);
                this.gardenPage.GetComponent<GardenController>().isPlayGrowAnimation = false;
                this.gardenPage.SetActive(true);
                this.gardenPage.GetComponent<GardenController>().GetDataFromServer();
                this.diaryState = DiaryState.Nothing;
            }
        }
    }

    void OnEnable()
    {
        // Start already does the first setup, so this only refreshes the view on later
        // reactivations.
        if (!isLoad)
            return;
        notifyPerPageArray = new int[8];
        for (int i = 0; i < 8; i++)
        {
            notifyPerPageArray[i] = 0;
        }
        CalculateNotifyPerPage();
        CurrentActivePage = "1";
        for (int i = 1; i <= 8; i++)
        {
            // Each page's first child and badge are switched on first, then the same rules as in
            // Start switch them off, so state left from the last visit is reset.
            PagingList.transform.FindChild("Page/" + i.ToString()).GetChild(0).gameObject.SetActive(true);
            PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").gameObject.SetActive(true);
            if (CurrentActivePage != i.ToString())
            {
                PagingList.transform.FindChild("Page/" + i.ToString()).GetChild(0).gameObject.SetActive(false);
            }
            PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").gameObject.SetActive(false);

            if (notifyPerPageArray[i - 1] > 0)
            {
                PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").gameObject.SetActive(true);
                PagingList.transform.FindChild("Page/" + i.ToString()).FindChild("indicator").FindChild("Label").gameObject.GetComponent<UILabel>().text = notifyPerPageArray[i - 1].ToString();
            }
            UIEventListener.Get(PagingList.transform.FindChild("Page/" + i.ToString()).gameObject).onClick += OnClickPage;
        }

        CalculateCompletionRate();
        completionRate.GetComponent<UILabel>().text = UserData.Instance.User.pumpkinGarden.completionRate + "%";

        // Reopening the diary always returns to page 1.
        SetupPage("1");
    }

    private void OnDisable()
    {
        Debug.Log("DiaryController OnDisable");
    }

    /// <summary>
    /// Sends a POST request whose pumpkin_ids array holds just this id; the local if_read flag has
    /// already been set by UpdatePumpkinItem.
    /// </summary>
    public void PostDiaryToServer(int pumpkin_id)
    {
        currentPumpkinId = pumpkin_id;
        ApiPumpkinGarden api = new ApiPumpkinGarden();
        api.pumpkin_ids = new int[]{pumpkin_id};
        string param = api.ToString();
        ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiGardenDiary, param, this.OnGardenDiaryFailure, this.OnGardenDiarySuccess, RequestType.POST);
    }

    /// <summary>
    /// On success the reply is only logged; the local data is not touched.
    /// </summary>
    public void OnGardenDiarySuccess(object response)
    {
        Debug.Log("OnGardenDiarySuccess");
    }

    public void OnGardenDiaryFailure(object error)
    {
        Debug.Log("OnGardenDiaryFailure " + error.ToString());
        // The Retry action resends the id saved in currentPumpkinId; the other callbacks do
        // nothing.
        MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), null, "Retry", true, ()=>{
            this.PostDiaryToServer(currentPumpkinId);
        }, ()=>{}, ()=>{});
    }

    void OnBackButton(GameObject go)
    {
        // The fade starts at once, and the page switch happens later in Update once diaryState is
        // TransitionPage.
        transitionScene.SetActive(true);
        transitionScene.GetComponent<PumpkinTransitionScene>().Transition();


        this.diaryState = DiaryState.TransitionPage;
    }

    /// <summary>
    /// Tints the tapped pumpkin cyan for 0.3 s as touch feedback.
    /// </summary>
    IEnumerator ToucAnimation(GameObject go)
    {
        go.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().color = Color.cyan;
        yield return new WaitForSeconds(0.3f);
        go.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().color = Color.white;
    }

    /// <summary>
    /// Marks the first entry with this id as read, reports it to the server, and decrements the
    /// unread badge of that entry's page.
    /// </summary>
    void UpdatePumpkinItem(int pumpkinId)
    {
        int count = UserData.Instance.User.pumpkinGarden.diary.Count;
        for (int i = 0; i < count; i++)
        {
            DiaryItem info = UserData.Instance.User.pumpkinGarden.diary[i];
            if (info.pumpkin_id == pumpkinId)
            {
                UserData.Instance.User.pumpkinGarden.diary[i].if_read = 1;
                this.PostDiaryToServer(info.pumpkin_id);
                string si;
                // Page number from the 1-based order: for example, order 16 gives page 2 and order
                // 17 gives 17 / 8 + 1 = 3.
                if (info.order % 8 == 0)
                {
                    si = (info.order / 8).ToString();
                }
                else
                {
                    si = (info.order / 8 + 1).ToString();
                }

                GameObject indicator = PagingList.transform.FindChild("Page/" + si).FindChild("indicator").gameObject;
                int number;
                // The count is read back from the badge label rather than from notifyPerPageArray;
                // at 1 the badge is hidden, otherwise it shows one less.
                int.TryParse(indicator.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text, out number);
                if (number == 1)
                {
                    indicator.SetActive(false);
                }
                else
                {
                    number -= 1;
                    indicator.transform.FindChild("Label").gameObject.GetComponent<UILabel>().text = number.ToString();
                }
                break;
            }
        }
    }

    void OnPumpkinButton(GameObject go)
    {
        PumpkinDiaryListItem diaryItem = go.GetComponent<PumpkinDiaryListItem>();
        // Only unread entries hide the NewIcon and go through UpdatePumpkinItem, so an entry is
        // posted to the server only on its first opening.
        if (diaryItem.diaryItem.if_read == 0)
        {
            go.transform.FindChild("NewIcon").gameObject.SetActive(false);
            UpdatePumpkinItem(diaryItem.diaryItem.pumpkin_id);
        }

        StartCoroutine(ToucAnimation(go));
        DiaryItemDetailPopup popup = ViewsManager.Instance.GetController<DiaryItemDetailPopup>(GUIController.GUIType.NONE);
        // The order is zero-padded to two digits, so order 7 shows as "07". The sprite name is the
        // pumpkin id.
        popup.gameObject.transform.GetChild(0).FindChild("Pumpkin_ID").FindChild("Label").GetComponent<UILabel>().text = string.Format("{0}", diaryItem.diaryItem.order.ToString("D2"));
        popup.gameObject.transform.GetChild(0).FindChild("pumpkin_image").gameObject.GetComponent<UISprite>().spriteName = diaryItem.diaryItem.pumpkin_id.ToString();
        popup.gameObject.transform.GetChild(0).FindChild("PumpkinName").gameObject.GetComponent<UILabel>().text = string.Format(pumpkinName, diaryItem.diaryItem.name);
        popup.gameObject.transform.GetChild(0).FindChild("PumpkinDecription").gameObject.GetComponent<UILabel>().text = string.Format(pumpkinDescription, diaryItem.diaryItem.rarity, diaryItem.diaryItem.description);

        PumpkinTransition trans = ViewsManager.Instance.GetController<PumpkinTransition>(GUIController.GUIType.NONE);
        trans.gameObject.SetActive(true);
        // Plain assignment replaces any handlers on closeOverLayPopup, including the one added in
        // Start, so a tap on the overlay calls only OnCloseCurrentPopup.
        trans.closeOverLayPopup = this.OnCloseCurrentPopup;

        internalShowPopup(popup.gameObject, true);
    }

    /// <summary>
    /// Shows or hides the detail popup directly, with no slide animation.
    /// </summary>
    void OnHoverPumpkinButton(GameObject go, bool hover)
    {
        DiaryItemDetailPopup popup = ViewsManager.Instance.GetController<DiaryItemDetailPopup>(GUIController.GUIType.NONE);
        popup.gameObject.SetActive(hover);
    }

    void OnClosePumpkinDetailButton(GameObject go)
    {
        DiaryItemDetailPopup popup = ViewsManager.Instance.GetController<DiaryItemDetailPopup>(GUIController.GUIType.NONE);
        internalShowPopup(popup.gameObject, false);
    }

    /// <summary>
    /// Destroys every item recorded in pumpkinObjects and re-lays the table.
    /// </summary>
    public void OnPlayeDriaryChanged()
    {
        foreach(GameObject go in this.pumpkinObjects)
        {
            Destroy(go);
        }

        UITable table = pumpkinTable.GetComponent<UITable>();
        table.Reposition();
    }

    /// <summary>
    /// Creates one slot under pumpkinTable. Real entries get their pumpkin sprite and a click
    /// handler. Placeholders are tinted black and lose their collider, so they cannot be clicked.
    /// </summary>
    public void CreateOjbectFromPumpkin(DiaryItem info, bool isExist)
    {
        GameObject item = (GameObject)Instantiate(pfListItem, Vector3.zero, Quaternion.identity);
        item.transform.parent = pumpkinTable.transform;
        item.transform.localScale = new Vector3(0.93f, 0.93f, 1f);
        if (info.if_read == 0)
        {
            item.transform.FindChild("NewIcon").gameObject.SetActive(true);
        }
        else
        {
            item.transform.FindChild("NewIcon").gameObject.SetActive(false);
        }

        if (isExist)
        {
            item.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().spriteName = info.pumpkin_id.ToString();
            PumpkinDiaryListItem diary = item.GetComponent<PumpkinDiaryListItem>();
            diary.diaryItem = info;
            diary.OnPumpkinItemClick += OnPumpkinButton;
        }
        else
        {
            PumpkinDiaryListItem diary = item.GetComponent<PumpkinDiaryListItem>();
            diary.diaryItem = info;
            item.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().color = Color.black;
            item.GetComponent<BoxCollider>().enabled = false;
        }
        this.pumpkinObjects.Add(item);
    }

    /// <summary>
    /// Showing activates the overlay immediately; hiding waits 0.7 s so the overlay stays up while
    /// the popup slides out.
    /// </summary>
    IEnumerator internalShowOverLay(bool show)
    {
        if (show)
        {
            this.OverLay.SetActive(true);
        }
        else
        {
            yield return new WaitForSeconds(0.7f);
            this.OverLay.SetActive(false);
        }
    }

    /// <summary>
    /// Clears the animation gate 0.6 s after a show starts.
    /// </summary>
    IEnumerator FinishShowAnimation()
    {
        yield return new WaitForSeconds(0.6f);
        isAnimatingPopup = false;
    }

    private void internalShowPopup(GameObject popupGameObject, bool show)
    {
        // Nothing is animated while the diary itself is inactive, because coroutines cannot start
        // on an inactive object.
        if (!this.gameObject.activeSelf)
            return;

        PopupPosition popupPosition = popupGameObject.GetComponent<PopupPosition>();
        // A popup without a PopupPosition is simply toggled, without sounds, overlay or the
        // animation gate.
        if (popupPosition == null)
        {
            NGUITools.SetActive(popupGameObject, show);
            return;
        }
        // The hide path sets this flag but does not clear it. A later show clears it 0.6 s after
        // starting, so close requests are ignored between a hide and the end of the next show.
        isAnimatingPopup = true;

        StartCoroutine(internalShowOverLay(show));

        if (show)
        {
            StartCoroutine(FinishShowAnimation());
            SoundManager.Instance.Play("slidedown");

            popupGameObject.SetActive(true);
            // The callback left from a previous hide is cleared so that finishing the show does
            // not deactivate the popup.
            popupPosition.onFinished = null;
            popupPosition.Show(true);
        }
        else
        {
            SoundManager.Instance.Play("slideup");
            // Once the slide-out tween finishes, OnFinishCloseAnimation deactivates the popup.
            popupPosition.onFinished = OnFinishCloseAnimation;
            popupPosition.Show(false);
        }
    }

    /// <summary>
    /// Clears the gate first, so this close goes ahead even while an animation is running.
    /// </summary>
    private void OnButtonCloseClicked(GameObject popupGameObject, UIBaseButton button)
    {
        isAnimatingPopup = false;
        internalShowPopup(popupGameObject, false);
    }

    /// <summary>
    /// Deactivates the object of the tween that finished.
    /// </summary>
    private void OnFinishCloseAnimation(UITweener tw)
    {
        tw.gameObject.SetActive(false);
    }

    /// <summary>
    /// Nothing means idle; TransitionPage means Update is counting down to the switch to the garden
    /// page.
    /// </summary>
    private enum DiaryState
    {
        Nothing,
        TransitionPage
    }
}
