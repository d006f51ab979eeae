/*
 * Base component for the screens and popups that ViewsManager builds and caches. Its fields tell
 * ViewsManager where to parent an instance, whether to hide the main camera, and whether to
 * destroy the instance when another view replaces it. It also fetches global story data for a
 * mission category and passes the first story to the StoryDialogController. OnFinishMissionStory
 * is the hook a subclass overrides to react when that story ends.
 */
using UnityEngine;

public class GUIController : MonoBehaviour {
    /// <summary>
    /// ViewsManager parents DEFAULT under the main panel, POPUP and POPUP_NORMAL under their popup
    /// holders, and any other value under the UI root. ActiveView shows the UI root only for NGUI.
    /// </summary>
    public enum GUIType {
        NGUI,
        DEFAULT,
        POPUP,
        POPUP_NORMAL,
        NONE
    }

    public enum Place {
        UNKNOWN = 0,
        BATTLE = 1,
		/// <summary>
		/// Members without an explicit value count up from BATTLE, so ADVENTURE is 2 and HOME_MENU
		/// is 16.
		/// </summary>
		ADVENTURE,
		MIX,
		PVP,
		PROFILE,
		CAFE,
		LODGE,
		PUMPKIN_PATCH,
		FARMER_MARKET,
		TEAM,
		COLLECTION,
		GIFT,
		NEWS,
        DOJO,
        BANK,
        HOME_MENU,
		MENU = 50,
		STAGE_MAP = 60,
		DUNGEON = 61
    }
	
	public enum ScreenId
	{
		BATTLE = 1000,
		AREA = 2000,
		STATE_MAP = 2001,
		DUNGEON_MAP = 2002,
		DUNGEON_CLEARED = 2003,
		MAIN_MENU = 16000
	}

    public GUIType guiType;
    public Place placeId;
    public bool disableMainCamera;
    public bool destroyOnInvisible = true;

    public virtual void CleanUp() {
    }

    public virtual void OnFinishMissionStory(GlobalStory story) {
    }

    public virtual void LoadGlobalStory(int id , IState state) {
        // This check, repeated in the response callback, drops the request or its result once
        // another state has become current.
        if (State.currentState == state) {
            string body = "{\"mission_categories\":[" + id + "]}";
            ServerApi.Instance.ReadObject<ServerApiResponse<MissionApi>, MissionApi>(MissionApi.Api, body, (error) => {
                // Only error codes below 10 get a dialog, and its retry repeats the whole call
                // including the state check; other errors end here silently.
                if ((error as ApiError).code < 10)
                {
                    ViewsManager.Instance.ShowApiError((error) as ApiError, () =>
                    {
                        LoadGlobalStory(id, state);
                    }, null);
                }
            }, (response) => {
                if (State.currentState == state) {
                    MissionApi api = response as MissionApi;
                    if (api.global_stories != null && api.global_stories.Length > 0) {
                        PlayGlobalStory(api.global_stories[0]);
                    }
                }
            }, RequestType.POST);
        }
    }

    public virtual void PlayGlobalStory(GlobalStory story) {
        if (story != null) {
            StoryDialogController storyCon = ViewsManager.Instance.GetController<StoryDialogController>();
            storyCon.delegateFinishStory = OnFinishMissionStory;
            storyCon.ShowStory(story);
        }
    }

    public virtual void PlayGlobalStory(GlobalStory[] stories) {
        if (stories != null && stories.Length > 0) {
            PlayGlobalStory(stories[0]);
        }
    }
}
