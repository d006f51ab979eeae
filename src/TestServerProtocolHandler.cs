/*
 * Debug panel that exercises server API calls from inside a Unity scene. OnGUI draws a five-tab
 * toolbar whose buttons call StartTestCase, which starts the matching coroutine; most coroutines
 * build an optional "data" body and call ServerApi.Instance.ReadObject with this component's
 * callbacks. The callbacks, the POST-body preview and caught exceptions all write to _message,
 * which OnGUI shows in a text area under the buttons. The fusion tests set request headers first
 * through setHeader, and the collection tests read JSON from Resources instead of calling the
 * server.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class TestServerProtocolHandler:MonoBehaviour
{
	/// <summary>
	/// Each value names one button; OnGUI's tab layout and StartTestCase's switch decide what it
	/// does.
	/// </summary>
	private enum TestCase
	{
		Adventure,
		Area,
		Stage,
		Dungeon,
        User,
        RegisterUser,
        MonsterStatus,
        Fusion,
        FusionEnhance,
        FusionLimitBreak,
        FusionEnherit,
        GetFriend,
        RequestFriend,
        CancelRequestFriend,
        ApproveRejectFriend,
        RemoveFriend,
        SearchFriend,
        CollectionMonster,
        CollectionSkill
	}

	/// <summary>
	/// Layout in pixels: button n on a tab sits at y = k_topMargin + n * (k_buttonHeight +
	/// k_rowSpace), e.g. the fourth button (n = 3) at 80 + 3 * 35 = 185.
	/// </summary>
	const int k_buttonWidth = 200;
	const int k_buttonHeight = 30;
	const int k_rowSpace = 5;
	const int k_leftMargin = 30;
	const int k_topMargin = 80;

	#region gui

	// The scene's session manager: ServerApi's headers read SessionManager.Instance.
	public SessionManager sessionManager;

	/// <summary>
	/// Shown in OnGUI's text area; reset by each button press and overwritten by the callbacks.
	/// </summary>
	private string _message = string.Empty;
    /// <summary>
    /// Selected tab index, written back on every OnGUI pass from GUI.Toolbar.
    /// </summary>
    private int toolbarInt;
    /// <summary>
    /// Order matters: index 0 to 4 here is the case number in OnGUI's switch.
    /// </summary>
    private string[] toolbarStrings = new string[] {"Adventure",  "Common", "Fusion", "Cafe", "Collection" };

    /// <summary>
    /// Inherit request body, parsed by Model.CreateObject into ApiFusionInherit in
    /// TestFusionInherit; it lists the base and material monsters plus the skills to carry over.
    /// </summary>
    const string k_FusionMonsterInherit = "{\"base_user_monster_id\": \"516f8e15293b880bdc47c8b8\", \"material_user_monster_id\": \"516f8e15293b880bdc47c8b9\", \"skills\": [{\"user_monster_id\": \"516f8e15293b880bdc47c8b8\", \"skill_id\": 901},{\"user_monster_id\": \"516f8e15293b880bdc47c8b8\", \"skill_id\": 904}, {\"user_monster_id\": \"516f8e15293b880bdc47c8b8\", \"skill_id\": 902}, {\"user_monster_id\": \"516f8e15293b880bdc47c8b9\", \"skill_id\": 903}, {\"user_monster_id\":\"516f8e15293b880bdc47c8b9\", \"skill_id\": 906}]}";
    /// <summary>
    /// Used as the body source by both TestFusionEnhance and TestFusionLimitBreak.
    /// </summary>
    const string k_FusionEnhanceRequest = "{\"base_user_monster_id\": \"516f8e15293b880bdc47c8b8\", \"material_user_monster_ids\": [\"516f8e15293b880bdc47c8b9\", \"516f8e16293b880bdc47c8ba\"]}";


    void StartTestCase(TestCase ts)
	{
		// Naming the case first replaces any result left by an earlier case.
		_message = "Start test case: " + ts + "\n";
		try
		{
			// RequestFriend, CancelRequestFriend, ApproveRejectFriend, RemoveFriend and
			// SearchFriend have no case here, so their buttons only reset _message.
			switch (ts)
			{
			case TestCase.Adventure:
				StartCoroutine(TestAdventure());
				break;
			case TestCase.Area:
				StartCoroutine(TestArea());
				break;
			case TestCase.Dungeon:
				StartCoroutine(TestDungeon());
				break;
			case TestCase.Stage:
				StartCoroutine(TestStage());
				break;
            case TestCase.User:
                StartCoroutine(TestCaseUserStatus());
                break;
            // RegisterUser starts the same coroutine as User; TestCaseRegisterUser is not started
            // from this switch.
            case TestCase.RegisterUser:
                StartCoroutine(TestCaseUserStatus());
                break;
            case TestCase.MonsterStatus:
                StartCoroutine(TestMonsterStatus());
                break;
            case TestCase.Fusion:
                StartCoroutine(TestFusion());
                break;
            case TestCase.FusionEnherit:
                StartCoroutine(TestFusionInherit());
                break;
            case TestCase.FusionLimitBreak:
                StartCoroutine(TestFusionLimitBreak());
                break;
            case TestCase.FusionEnhance:
                StartCoroutine(TestFusionEnhance());
                break;
            case TestCase.GetFriend:
                StartCoroutine(TestFriendList());
                break;
            case TestCase.CollectionMonster:
                StartCoroutine(TestMonsterCollection());
                break;
            case TestCase.CollectionSkill:
                StartCoroutine(TestSkillCollection());
                break;
			}

		}
		catch (Exception e)
		{
			// A caught exception replaces the case-start message with its text.
			_message = "Exception: " + e.Message;
		}
		
		
	}

	/// <summary>
	/// Unity may call this several times per frame; GUI.Button returns true only on the pass that
	/// handles the click, so each press starts one test.
	/// </summary>
	void OnGUI()
	{
        toolbarInt = GUI.Toolbar(new Rect(25, 25, 250, 30), toolbarInt, toolbarStrings);
        // Only the selected tab's buttons are drawn; rows on each tab follow the same y formula as
        // the layout constants.
        switch(toolbarInt)
        {
            case 0:
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin, k_buttonWidth, k_buttonHeight), TestCase.Adventure.ToString()))
                {
                    StartTestCase(TestCase.Adventure);
                }

                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + k_buttonHeight + k_rowSpace, k_buttonWidth, k_buttonHeight), TestCase.Area.ToString()))
                {
                    StartTestCase(TestCase.Area);
                }

                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 2, k_buttonWidth, k_buttonHeight), TestCase.Stage.ToString()))
                {
                    StartTestCase(TestCase.Stage);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 3, k_buttonWidth, k_buttonHeight), TestCase.Dungeon.ToString()))
                {
                    StartTestCase(TestCase.Dungeon);
                }
                break;
            case 1:
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin, k_buttonWidth, k_buttonHeight), TestCase.MonsterStatus.ToString()))
                {
                    StartTestCase(TestCase.MonsterStatus);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + k_buttonHeight + k_rowSpace, k_buttonWidth, k_buttonHeight), TestCase.User.ToString()))
                {
                    StartTestCase(TestCase.User);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 2, k_buttonWidth, k_buttonHeight), TestCase.RegisterUser.ToString()))
                {
                    StartTestCase(TestCase.RegisterUser);
                }
                break;
            case 2:
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin, k_buttonWidth, k_buttonHeight), TestCase.Fusion.ToString()))
                {
                    StartTestCase(TestCase.Fusion);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + k_buttonHeight + k_rowSpace, k_buttonWidth, k_buttonHeight), TestCase.FusionEnherit.ToString()))
                {
                    StartTestCase(TestCase.FusionEnherit);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 2, k_buttonWidth, k_buttonHeight), TestCase.FusionLimitBreak.ToString()))
                {
                    StartTestCase(TestCase.FusionLimitBreak);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 3, k_buttonWidth, k_buttonHeight), TestCase.FusionEnhance.ToString()))
                {
                    StartTestCase(TestCase.FusionEnhance);
                }
                break;
            case 3:
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin, k_buttonWidth, k_buttonHeight), TestCase.GetFriend.ToString()))
                {
                    StartTestCase(TestCase.GetFriend);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + k_buttonHeight + k_rowSpace, k_buttonWidth, k_buttonHeight), TestCase.RequestFriend.ToString()))
                {
                    StartTestCase(TestCase.RequestFriend);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 2, k_buttonWidth, k_buttonHeight), TestCase.CancelRequestFriend.ToString()))
                {
                    StartTestCase(TestCase.CancelRequestFriend);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 3, k_buttonWidth, k_buttonHeight), TestCase.ApproveRejectFriend.ToString()))
                {
                    StartTestCase(TestCase.ApproveRejectFriend);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 4, k_buttonWidth, k_buttonHeight), TestCase.RemoveFriend.ToString()))
                {
                    StartTestCase(TestCase.RemoveFriend);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + (k_buttonHeight + k_rowSpace) * 5, k_buttonWidth, k_buttonHeight), TestCase.SearchFriend.ToString()))
                {
                    StartTestCase(TestCase.SearchFriend);
                }
                break;
            case 4:
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin, k_buttonWidth, k_buttonHeight), TestCase.CollectionMonster.ToString()))
                {
                    StartTestCase(TestCase.CollectionMonster);
                }
                if (GUI.Button(new Rect(k_leftMargin, k_topMargin + k_buttonHeight + k_rowSpace, k_buttonWidth, k_buttonHeight), TestCase.CollectionSkill.ToString()))
                {
                    StartTestCase(TestCase.CollectionSkill);
                }
                break;
        }
        // Fills the area below the buttons, leaving a 25-pixel side margin and starting 300 pixels
        // down.
        GUI.TextArea(new Rect(25, 300, Screen.width - 50, Screen.height - 310), _message);
	}

	/// <summary>
	/// A response that is not a Model makes m null, m.ToString() throws, and the catch shows just
	/// "OnSuccess".
	/// </summary>
	public void OnSuccess(object response)
	{
		try
		{
			Model m = response as Model;
			_message = "OnSuccess:" + m.ToString();
		}
		catch (Exception)
		{
			_message = "OnSuccess";
		}
        
	}

	/// <summary>
	/// Expects a Dungeon whose my_monsters has at least one entry; a null response or an empty list
	/// throws here.
	/// </summary>
	public void OnSuccessDungeon(object response)
	{
		Dungeon m = response as Dungeon;
		_message = "OnSuccess:" + m.my_monsters[0];
		Debug.Log(_message);
	}

	/// <summary>
	/// Relies on error's ToString for the shown text and also logs it to the console.
	/// </summary>
	public void OnFailure(object error)
	{
		_message = "OnFailure: " + error.ToString();
        Debug.Log(_message);
    }
	#endregion

	#region cases
	public IEnumerator TestAdventure()
	{
		// Yielding first sends the request one frame after the click rather than inside OnGUI.
		yield return null;
		// No parameters: the dictionary overload is called with null.
		ServerApi.Instance.ReadObject<ServerApiResponse<AdventureModel>, AdventureModel>(ApiAdventure.Api,
			OnFailure, OnSuccess, null);
        
	}

	public IEnumerator TestArea()
	{
		yield return null;
		ServerApi.Instance.ReadObject<ServerApiResponse<AreaResponse>, AreaResponse>(ApiAdventure.ApiArea,
			OnFailure, OnSuccess, null);
	}

	public IEnumerator TestStage()
	{
		yield return null;
		Dictionary<string,string> dict = new Dictionary<string,string>();
		// The body is the ApiStageData's ToString output for area 1, stored under "data".
		string stageJson = new ApiStageData()
		{
			area_id = 1
		}.ToString();
        Debug.Log("post data: " + stageJson);
		dict.Add("data", stageJson);
		ServerApi.Instance.ReadObject<ServerApiResponse<StageMap>, StageMap>(ApiStageData.Api,
			OnFailure, OnSuccess, dict);

	}

	public IEnumerator TestDungeon()
	{
		yield return null;
		Dictionary<string,string> dict = new Dictionary<string,string>();
		// Requests dungeon 1011 at level 1; the result goes to OnSuccessDungeon instead of
		// OnSuccess.
		string json = new ApiDungeonData()
		{
			
			level = 1,
			dungeon_id = 1011
		}.ToString();
		dict.Add("data", json);
		Debug.Log("json: " + json);
		ServerApi.Instance.ReadObject<ServerApiResponse<Dungeon>, Dungeon>(ApiDungeonData.Api,
			OnFailure, OnSuccessDungeon, dict);
	}

	public IEnumerator TestMonsterStatus()
	{
		yield return null;
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStatusModel>, MonsterStatusModel>(ApiCommon.MonsterStatus, OnFailure, OnSuccess, null);
	}

    public IEnumerator TestCaseUserStatus() 
    {
        yield return null;
        ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiCommon.User, OnFailure, OnSuccess, null);
    }

    public IEnumerator TestCaseRegisterUser()
    {
        yield return null;
        // Calls the MonsterStatus endpoint, typed to expect a list of Area.
        ServerApi.Instance.ReadObject<ServerApiResponse<List<Area>>, List<Area>>(ApiCommon.MonsterStatus, OnFailure, OnSuccess, null);
    }
    /// <summary>
    /// Unlike the other server cases, the request is issued before the yield, so it goes out during
    /// the click's OnGUI pass.
    /// </summary>
    public IEnumerator TestFusion()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		ApiFusion data = new ApiFusion();
		dict.Add("data", data.ToString());
		ServerApi.Instance.ReadObject<ServerApiResponse<FusionModel>, FusionModel>(ApiFusion.Api, OnFailure, OnSuccess, dict);
		yield return null;
	}

    public IEnumerator TestFusionEnhance()
    {
        yield return null;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Parses the constant JSON into the typed request, then ToString produces the body that is
        // actually sent.
        ApiFusionEnhance data = Model.CreateObject<ApiFusionEnhance>(k_FusionEnhanceRequest);
        string json = data.ToString();
        dict.Add("data", json);
        // The body preview stays visible until a callback overwrites _message.
        _message = "POST: " + json;
        // Headers are set before the request so it carries the language and uuid values.
        setHeader();
        ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionEnhance.Api, OnFailure, OnSuccess, dict);
    }


    public IEnumerator TestFusionLimitBreak()
    {
        yield return null;

        Dictionary<string, string> dict = new Dictionary<string, string>();
        // Built from the enhance request constant, so limit break is tested with the same base and
        // material monster ids.
        ApiFusionLimitBreak data = Model.CreateObject<ApiFusionLimitBreak>(k_FusionEnhanceRequest);
        string json = data.ToString();
        dict.Add("data", json);
        _message = "POST: " + json;
        setHeader();
        // The body is built as ApiFusionLimitBreak and the request goes to ApiFusionLimitBreak.Api.
        ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionLimitBreak.Api, OnFailure, OnSuccess, dict);
    }

    public IEnumerator TestFusionInherit()
	{
		yield return null;

		Dictionary<string, string> dict = new Dictionary<string, string>();
		ApiFusionInherit data = Model.CreateObject<ApiFusionInherit>(k_FusionMonsterInherit);
		string json = data.ToString();
		dict.Add("data", json);
		_message = "POST: " + json;
		setHeader();
        ServerApi.Instance.ReadObject<ServerApiResponse<MonsterStats>, MonsterStats>(ApiFusionInherit.Api, OnFailure, OnSuccess, dict);
    }

	/// <summary>
	/// Passes a fixed language and uuid header pair to HttpRequest.SetHeader; used by the three
	/// tests that parse a constant body.
	/// </summary>
	void setHeader()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>() {
			{"ZERO-ACCEPT-LANGUAGE", "en"},
			{"ZERO-UUID","187"}
		};
		HttpRequest.SetHeader(dict);
	}

    /// <summary>
    /// Only yields, so the GetFriend button changes nothing but _message.
    /// </summary>
    public IEnumerator TestFriendList()
    {
        yield return null;
    }


    /// <summary>
    /// Runs without a server: the request dictionary is built, but the response comes from
    /// Resources/testData/monsterCollection and is deserialized with JsonFx. If that asset is
    /// missing, Resources.Load returns null and ta.text throws.
    /// </summary>
    public IEnumerator TestMonsterCollection()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        ApiMonsterCollection data = new ApiMonsterCollection();
        dict.Add("data", data.ToString());

        TextAsset ta = (TextAsset)Resources.Load("testData/monsterCollection", typeof(TextAsset));
        MonsterCollectionModel response = JsonFx.Json.JsonReader.Deserialize<MonsterCollectionModel>(ta.text);
        // Assumes the parsed JSON yields a non-null monsters list.
        Debug.Log("response.monsters.Count = " + response.monsters.Count);

        yield return null;
    }

    /// <summary>
    /// Same pattern as TestMonsterCollection, reading testData/skillCollection and logging the
    /// skill count.
    /// </summary>
    public IEnumerator TestSkillCollection()
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();
        ApiSkillCollection data = new ApiSkillCollection();
        dict.Add("data", data.ToString());
        
        TextAsset ta = (TextAsset)Resources.Load("testData/skillCollection", typeof(TextAsset));
        SkillCollectionModel response = JsonFx.Json.JsonReader.Deserialize<SkillCollectionModel>(ta.text);
        Debug.Log("response.skills.Count = " + response.skills.Count);

        yield return null;
    }
	#endregion

}
