/*
 * Shows one help topic with swipeable sibling pages. Start puts every help item that shares the
 * starting item's parent into pageList, finds the starting item's position, shows its text and
 * builds one dot indicator per page. Swipes move the current index within pageList, refresh the
 * dots and show the new content; a swipe up or the close button runs ClosePopupCallback. helpItem
 * and helpItemList must be set before Start.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HelpPopup : Popup
{
    /// <summary>
    /// Help Content Page indicators
    /// </summary>
    public GameObject pageIndicatorGroup;

    /// <summary>
    /// Help Content Page indicator prefab
    /// </summary>
    public GameObject pageIndicatorPrefab;

    /// <summary>
    /// Close the help detail popup
    /// </summary>
    public Action ClosePopupCallback;

    /// <summary>
    /// Active the help list popup
    /// </summary>
    public Action GoToIndexPageCallBack;

    public GameObject btnClose;

    public HelpItemList helpItemList;

    public UILabel categoryName;

    public List<HelpItem> pageList;

    public int parent_id;
    public HelpItem helpItem;
    /// <summary>
    /// Index into pageList of the page on screen; the swipe handlers keep it between 0 and Count -
    /// 1.
    /// </summary>
    public int pageIndicatorCurrentIndex;
    void Start()
    {
        UIEventListener.Get(btnClose).onClick = delegate { if (this.ClosePopupCallback != null) this.ClosePopupCallback(); };
        this.parent_id = helpItem.parent_id;
        this.pageList = new List<HelpItem>();
        createPageList(parent_id);

        // If the starting item is not in pageList, the index keeps its current value.
        for (int i = 0; i < pageList.Count; i++)
        {
            if (pageList[i].help_id == helpItem.help_id)
            {
                pageIndicatorCurrentIndex = i;
                break;
            }
        }
        ShowDetail(helpItem.help_id);
        ShowPageList();
    }
    void Update()
    {
        
    }

    /// <summary>
    /// Destroy the Help detail popup
    /// </summary>
    protected override void Close()
    {
        Destroy(gameObject);
    }

    #region Help Detail Page
    /// <summary>
    /// Update the indicators of the help content page
    /// </summary>
    void UpdatePageIndicators()
    {
        // Resets every dot to page_other, then marks the dot at the current index. This relies on
        // the dots being children in page order.
        foreach (Transform child in this.pageIndicatorGroup.transform)
        {
            GUIHelper.SetUISprite(child.gameObject, "page_other", true);
        }
        GUIHelper.SetUISprite(this.pageIndicatorGroup.transform.GetChild(this.pageIndicatorCurrentIndex).gameObject, "page_current", true);
    }
    /// <summary>
    /// Pop the next page
    /// </summary>
    private void OnSwipeLeft()
    {
        // At the last page the swipe is ignored and nothing is redrawn.
        if (this.pageIndicatorCurrentIndex < this.pageList.Count - 1)
        {
            this.pageIndicatorCurrentIndex = this.pageIndicatorCurrentIndex + 1;
        }
        else
        {
            return;
        }
        if (this.pageIndicatorCurrentIndex >= this.pageList.Count) return;
        this.UpdatePageIndicators();
        this.ShowDetail(this.pageList[this.pageIndicatorCurrentIndex].help_id);
    }

    /// <summary>
    /// Pop the last page
    /// </summary>
    private void OnSwipeRight()
    {
        // At the first page the index stays 0, but the dots and content are still redrawn.
        if (this.pageIndicatorCurrentIndex > 0)
        {
            this.pageIndicatorCurrentIndex = this.pageIndicatorCurrentIndex - 1;
        }
        if (this.pageIndicatorCurrentIndex < 0) return;
        this.UpdatePageIndicators();
        this.ShowDetail(this.pageList[this.pageIndicatorCurrentIndex].help_id);
    }
    private void OnSwipeUp()
    {
        if (this.ClosePopupCallback != null)
            this.ClosePopupCallback();
    }
    /// <summary>
    /// Show the detail of help page
    /// </summary>
    /// <param name="parent_id">Help page parent id</param>
    public void ShowDetail(int parent_id)
    {
        // Collects, in list order, the content of the item with this help_id and of all its
        // children, one line each. The matching item's category_name goes into the header; the
        // argument is a help_id despite its name.
        UILabel content = this.gameObject.transform.FindChild("TxtContent").gameObject.GetComponent<UILabel>();
        string contentString = string.Empty;
        for (int i = 0; i < helpItemList.help.Count; i++)
        {
            HelpItem help = helpItemList.help[i];
            if (help.parent_id == parent_id)
            {
                contentString += help.content + "\n";
            }
            if (help.help_id == parent_id)
            {
                contentString += help.content + "\n";
                this.categoryName.text = help.category_name;
            }
        }
        content.text = contentString;
    }
    #endregion

    #region Help Indicators
    /// <summary>
    /// Create all pages that relative to the page.
    /// </summary>
    /// <param name="help_id">Help_id.</param>
    public void createPageList(int help_id)
    {
        // Clears the list and refills it with the items whose parent_id equals help_id, in
        // helpItemList order.
        if (this.pageList != null && this.pageList.Count > 0)
        {
            for (int i = this.pageList.Count - 1; i >= 0; i--)
            {
                this.pageList.RemoveAt(i);
            }
        }
        for (int i = 0; i < helpItemList.help.Count; i++)
        {
            HelpItem help = helpItemList.help[i];
            if (help.parent_id == help_id)
            {
                pageList.Add(help);
            }
        }

    }
    /// <summary>
    /// Create the help page indicators.
    /// </summary>
    void ShowPageList()
    {
        this.pageIndicatorGroup.SetActive(true);
        // The existing dots are gathered into a list first and destroyed afterwards, not while the
        // transform is being enumerated.
        List<GameObject> childList = new List<GameObject>();
        foreach (Transform child1 in pageIndicatorGroup.transform)
        {
            childList.Add(child1.gameObject);
        }
        childList.ForEach(child1 =>
        {
            Destroy(child1);
        });
        // Dots sit 30 units apart, starting at (Count / 2) * -30 with integer division: 5 pages
        // give -60 to 60, and 4 pages give -60 to 30.
        int startPos = (pageList.Count / 2) * (-30);
        for (int i = 0; i < pageList.Count; i++)
        {
            GameObject go = GameObject.Instantiate(pageIndicatorPrefab) as GameObject;
            go.layer = LayerMask.NameToLayer("Popup");
            go.transform.parent = this.pageIndicatorGroup.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(i * 30 + startPos, 0, 0);
            if (pageIndicatorCurrentIndex == i)
            {
                // Only the current dot is set here; the others keep the prefab's sprite.
                GUIHelper.SetUISprite(go, "page_current", true);
            }

        }
    }
    #endregion
}
