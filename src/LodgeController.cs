using System;
using UnityEngine;

public class LodgeController : GUIController
{
	public UnityEngine.GameObject backToHome;

	public UnityEngine.GameObject btnHelp;

	public UnityEngine.GameObject wgtDeck;

	public UnityEngine.GameObject wgtNews;

	public UnityEngine.GameObject wgtGift;

	public UnityEngine.GameObject wgtFusion;

	public UnityEngine.GameObject wgtProfile;

	public UnityEngine.GameObject wgtCollection;

	public UIBaseButton buttonSetting;

	private SettingController settingController;

	public LodgeController()
	{
	}

	private void Start()
	{
		UIEventListener.Get(this.wgtDeck).onClick = new UIEventListener.VoidDelegate(this.OnClickDeck);
		UIEventListener.Get(this.wgtNews).onClick = new UIEventListener.VoidDelegate(this.OnClickNews);
		UIEventListener.Get(this.wgtGift).onClick = new UIEventListener.VoidDelegate(this.OnClickGift);
		UIEventListener.Get(this.wgtFusion).onClick = new UIEventListener.VoidDelegate(this.OnClickFusion);
		UIEventListener.Get(this.wgtProfile).onClick = new UIEventListener.VoidDelegate(this.OnClickProfile);
		UIEventListener.Get(this.wgtCollection).onClick = new UIEventListener.VoidDelegate(this.OnClickCollection);
		this.buttonSetting.Clicked += new Action<UIBaseButton>(this.OnSettingClicked);
		UIEventListener.Get(this.backToHome).onClick = (UIEventListener.VoidDelegate)Delegate.Combine(UIEventListener.Get(this.backToHome).onClick, new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
		{
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			State.setState(MainMenuState.Instance, null, false, false);
		}));
		UIEventListener.Get(this.btnHelp).onClick = new UIEventListener.VoidDelegate((UnityEngine.GameObject go) =>
		{
			GUIHelper.ShowHelp(DevelopmentSettings.HELP_LODGE, null);
		});
		if (UserData.Instance.User.post_box.gifts <= 0U)
		{
			this.wgtGift.SetActive(false);
		}
		else if (UserData.Instance.User.post_box.gifts > 0U)
		{
			this.wgtGift.transform.FindChild("Idicator").gameObject.SetActive(true);
			GUIHelper.SetNotification(this.wgtGift.transform.FindChild("Idicator/Background").gameObject, this.wgtGift.transform.FindChild("Idicator/Label").GetComponent<UILabel>(), UserData.Instance.User.post_box.gifts.ToString());
		}
		if (UserData.Instance.User.post_box.news > 0U)
		{
			this.wgtNews.transform.FindChild("Idicator").gameObject.SetActive(true);
			GUIHelper.SetNotification(this.wgtNews.transform.FindChild("Idicator/Background").gameObject, this.wgtNews.transform.FindChild("Idicator/Label").GetComponent<UILabel>(), UserData.Instance.User.post_box.news.ToString());
		}
		else
		{
			this.wgtNews.transform.FindChild("Idicator").gameObject.SetActive(false);
		}
		this.SetupTutorial();
		this.settingController = ViewsManager.Instance.GetController<SettingController>(GUIController.GUIType.NONE);
	}

	private void ShowStory(GlobalStoryScene[] story, StoryDialogController.DelegateFinishStory OnFinishStory)
	{
		StoryDialogController controller = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.POPUP);
		controller.delegateFinishStory = OnFinishStory;
		controller.ShowStory(story, 0.5f, 0.5f, true, false);
	}

	private void DisableButton()
	{
		this.wgtDeck.GetComponent<BoxCollider>().enabled = false;
		this.wgtNews.GetComponent<BoxCollider>().enabled = false;
		this.wgtGift.GetComponent<BoxCollider>().enabled = false;
		this.wgtFusion.GetComponent<BoxCollider>().enabled = false;
		this.wgtProfile.GetComponent<BoxCollider>().enabled = false;
		this.wgtCollection.GetComponent<BoxCollider>().enabled = false;
		this.backToHome.GetComponent<BoxCollider>().enabled = false;
		this.btnHelp.GetComponent<BoxCollider>().enabled = false;
		this.buttonSetting.GetComponent<BoxCollider>().enabled = false;
	}

	private void Update()
	{
	}

	private void OnSettingClicked(UIBaseButton button)
	{
		this.settingController.Show();
	}

	private void OnClickDeck(UnityEngine.GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(MyDeckState.Instance, null, false, false);
	}

	private void OnClickNews(UnityEngine.GameObject go)
	{
		State.setState(NewsState.Instance, null, false, false);
	}

	private void OnClickProfile(UnityEngine.GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(ProfileState.Instance, null, false, false);
	}

	private void OnClickCollection(UnityEngine.GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(CollectionState.Instance, null, false, false);
	}

	private void OnClickGift(UnityEngine.GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(GiftState.Instance, null, false, false);
	}

	private void OnClickFusion(UnityEngine.GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(FusionState.Instance, null, false, false);
	}

	private void SetupTutorial()
	{
		if (UserData.Instance.IsTutorial)
		{
			bool showTeamTutorial = false;
			bool showMixTutorial = false;
			if (UserData.Instance.unlockedStatus != null && UserData.Instance.unlockedStatus.pumpkin > 0 && !UserData.Instance.IsCompleteTutorial((int)GUIController.Place.TEAM))
			{
				showTeamTutorial = true;
			}
			if (!showTeamTutorial && UserData.Instance.unlockedStatus != null && UserData.Instance.unlockedStatus.mix > 0 && !UserData.Instance.IsCompleteTutorial((int)GUIController.Place.MIX))
			{
				showMixTutorial = true;
			}
			if (showTeamTutorial)
			{
				this.DisableButton();
				SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(delegate
				{
					GUIHelper.EnableWidgetButton(this.wgtDeck, true, false);
					ViewsManager.Instance.ShowFingerAt(new Vector3(-180f, 90f, -100f), Vector3.up);
				}, 0.75f);
			}
			else if (showMixTutorial)
			{
				this.DisableButton();
				this.LoadMixTutorial();
			}
			else
			{
				if (!UserData.Instance.IsCompleteTutorial((int)GUIController.Place.TEAM))
				{
					this.wgtDeck.GetComponent<BoxCollider>().enabled = false;
				}
				this.LoadGlobalStory();
			}
		}
		else
		{
			this.LoadGlobalStory();
		}
	}

	private void LoadMixTutorial()
	{
		ApiTutorialMark apiTutorialMark = new ApiTutorialMark();
		apiTutorialMark.place_id = (int)GUIController.Place.MIX;
		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorial.Place, apiTutorialMark, delegate(object error)
		{
			ViewsManager.Instance.ShowApiError(error as ApiError, delegate
			{
				this.LoadMixTutorial();
			}, null);
		}, delegate(object response)
		{
			UserData.Instance.User.tutorial_data = response as TutorialModel;
			Step step = UserData.Instance.User.tutorial_data.place.FindStep(3);
			if (step != null)
			{
				this.ShowStory(step.global_story, delegate(GlobalStory s)
				{
					GUIHelper.EnableWidgetButton(this.wgtFusion, true, false);
					ViewsManager.Instance.ShowFingerAt(new Vector3(250f, 60f, -100f), Vector3.up);
				});
			}
			else
			{
				GUIHelper.EnableWidgetButton(this.wgtFusion, true, false);
				ViewsManager.Instance.ShowFingerAt(new Vector3(420f, 0f, -100f), Vector3.up);
			}
		}, RequestType.POST);
	}

	private void LoadGlobalStory()
	{
		if (State.currentState == LodgeState.Instance)
		{
			string text = "{\"mission_categories\":[" + 11 + "]}";
			ServerApi.Instance.ReadObject<ServerApiResponse<MissionApi>, MissionApi>(MissionApi.Api, text, delegate(object error)
			{
				if ((error as ApiError).code < 10)
				{
					ViewsManager.Instance.ShowApiError(error as ApiError, delegate
					{
						this.LoadGlobalStory();
					}, null);
				}
			}, delegate(object response)
			{
				if (State.currentState == LodgeState.Instance)
				{
					MissionApi missionApi = response as MissionApi;
					if (missionApi.global_stories != null && missionApi.global_stories.Length > 0)
					{
						this.PlayGlobalStory(missionApi.global_stories[0]);
					}
				}
			}, RequestType.POST);
		}
	}

	public override void PlayGlobalStory(GlobalStory story)
	{
		StoryDialogController controller = ViewsManager.Instance.GetController<StoryDialogController>(GUIController.GUIType.NONE);
		controller.delegateFinishStory = new StoryDialogController.DelegateFinishStory(this.OnFinishGlobalStory);
		controller.ShowStory(story, false);
	}

	private void OnFinishGlobalStory(GlobalStory story)
	{
	}
}
