/*
 * Login bonus popup. ShowRewards sorts a copy of the user's rewards by login_num and rotates it so
 * the first reward not yet passed comes first. It fills each LoginBonusReward slot and picks the
 * texts by whether today's day equals that reward's login_num. internalShow shows or hides the
 * popup and toggles the current state's PageScroller. On OK, a player who got a reward is offered
 * a Facebook share; every path hides the popup and destroys the controller 0.5 s later.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginBonusController : GUIController {
    /// <summary>
    /// Static so other code can check it; it is true from Start until the delayed destroy after OK.
    /// </summary>
    public static bool IsShowing = false;
    public UILabel title;
    public UILabel description;
    public UIButton btnOK;
    public UIPanel panelStatic;
    public LoginBonusReward[] rewards;

    public Popup popup;
	//is got reward today?
	private bool isGotReward;
    void Start()
    {
        IsShowing = true;
		UIEventListener.Get(btnOK.gameObject).onClick += OnOK;
    }

    private void OnOK(GameObject go)
    {
        // The controller is destroyed, and IsShowing cleared, 0.5 s after the popup is hidden.
        System.Action hideCallback = () =>
        {
            this.HidePopup();
            SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() =>
                    {
                        ViewsManager.Instance.DestroyViewController<LoginBonusController>();
                        IsShowing = false;
                    }, 0.5f);
        };

        if (isGotReward)
        {
            // Both dialog choices end in hideCallback, and one of them first posts the login bonus
            // share_data to Facebook.
            var message = MessageBox.Show(LocalizationText.GetText("LOGIN_BONUS_SHARE_ON_FACEBOOK_TITLE"),
                                           LocalizationText.GetText("LOGIN_BONUS_SHARE_ON_FACEBOOK"),
                                           LocalizationText.GetText("COMMON_NOT_SHARE"),
                                           LocalizationText.GetText("COMMON_SHARE"),
                                           false,
                                           () =>
                                           {
                                               hideCallback();
                                           }, () =>
                                           {

                                               EtcWrapper.Instance.PostFacebook(UserData.Instance.User.login_bonus.share_data);
                                               hideCallback();
                                           }, null); 
            message.SetTitle(LocalizationText.GetText("LOGIN_BONUS_SHARE_ON_FACEBOOK_TITLE"), "icon_fb");
            message.hideOnTapBackground = false;
        }
        else
            hideCallback();
    }

    public void ShowRewards()
    {
        _isShow = true;

        List<LoginBonusRewardModel> rewardsCopy = new List<LoginBonusRewardModel>(UserData.Instance.User.login_bonus.rewards);
		rewardsCopy.Sort((x,y) => x.login_num - y.login_num); // 小的在前

        // FindIndex returns the first reward with login_num >= day, and -1 is clamped to 0. For
        // example, login_nums 1, 3, 5, 7 with day 4 give index 2, and the slots show 5, 7, 1, 3.
        int index = rewardsCopy.FindIndex(obj => UserData.Instance.User.login_bonus.day <= obj.login_num);
        index = Mathf.Max(0, index);
        for (int i = 0, count = rewardsCopy.Count; i < count; i++)
        {
            // rewards needs at least as many slots as there are reward entries, and the list must
            // be non-empty because rewardsCopy[index] is read below.
            rewards[i].ShowReward(rewardsCopy[(index + i) % count], UserData.Instance.User.login_bonus.day);
        }

        var nextReward = rewardsCopy[index];
		// For example, day 5 with next reward login_num 5 gives the congratulations texts and the
		// share offer. Day 4 instead shows the banner with 5 - 4 = 1 day remaining.
		isGotReward = nextReward.login_num == UserData.Instance.User.login_bonus.day;
		if (!isGotReward)
		{
            title.text = LocalizationText.GetText("LOGIN_BONUS_BANNER");
			description.text = string.Format(LocalizationText.GetText("LOGIN_BONUS"), nextReward.login_num - UserData.Instance.User.login_bonus.day);
        }
        else
        {
            title.text = LocalizationText.GetText("LOGIN_BONUS_CONGRATULATIONS");
            description.text = LocalizationText.GetText("LOGIN_BONUS_GET_REWARD");
        }

        this.internalShow(true); 
    }

    private bool _isShow;
    private bool _isEnableScroller;
    public bool IsShow
    {
        get
        {
            return _isShow;
        }
    }
    private void internalShow(bool show)
    {
        _isShow = show;
        // While shown, the current state's scroller is disabled, and its previous EnableScroll is
        // saved and written back on hide. Nothing happens if there is no controller or it has no
        // PageScroller.
        GUIController controller = State.currentState.getController();
        PageScroller pageScroller = null;
        if (controller != null)
        {
            pageScroller = controller.GetComponent<PageScroller>();
            if (pageScroller != null)
            {
                if (show)
                {
                    _isEnableScroller = pageScroller.EnableScroll;
                    pageScroller.EnableScroll = false;
                }
                else
                {
                    pageScroller.EnableScroll = _isEnableScroller;
                }
            }
        }

        if (show)
        {
            this.popup.Show();
        }
        else
        {
            this.popup.Hide();
        }
    }

    public void HidePopup()
    {
        _isShow = false;
        internalShow(false);
    }

    private void OnHidePopup(Popup p)
    {
        _isShow = false;
        popup.OnHide -= this.OnHidePopup;
    }
}
