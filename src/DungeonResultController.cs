/*
 * Plays the post-dungeon result sequence as a chain of callbacks and coroutines. Each non-null
 * pumpkin gacha entry shows for six seconds in turn, then the result popup, then any event candy
 * rewards, then each monster's learned skills and awaken-skill choice. Finally the choices are
 * posted and user data is refetched before the completion callback fires. Progress lives in index
 * fields (gachaAnimationStep, monsterAnimationIndex, monsterCount) that each step advances and the
 * next call resumes from. ShowResult is the entry point and must run first because it stores the
 * result and creates postData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DungeonResultController : MonoBehaviour
{
    public delegate void OnAnimationComplete();

    public GameObject container = null;
    public GameObject overlayPrefab = null;
    public GameObject gachaAnimPrefab = null;
    public GameObject starEffectPrefab = null;
    public GameObject levelUpEffectPrefab = null;
    public GameObject awakenSkillPrefab = null;
    public GameObject learningSkillPrefab = null;
    /// <summary>
    /// Gacha reward textures are loaded once in Awake and reused for every non-monster gacha entry.
    /// </summary>
    private Texture2D gachaSeedTex = null;
    private Texture2D gachaCrystalTex = null;
    private Texture2D gachaCandyTex = null;
    private GameObject overlayObject = null;

    private OnAnimationComplete completeCallback = null;
    private DungeonResult result = null;
    private Dungeon dungeon = null;

    private int resultStep = 0;
    private int gachaAnimationStep = 0;
    private int monsterAnimationIndex = 0;
    private MonsterStats currentMonster = null;
    /// <summary>
    /// Collects one awaken-skill choice per prompted monster; stays null when no monster has an
    /// awaken skill, which later decides whether anything is posted.
    /// </summary>
    private AwakenSkillConfirmation postData;
    /// <summary>
    /// Next free slot in postData.monsters, advanced by AddConfirmationPostData.
    /// </summary>
    private int monsterCount;

    void Awake()
    {
        gachaSeedTex = Resources.Load("Texture/Adventure/gacha_seed") as Texture2D;
        gachaCrystalTex = Resources.Load("Texture/Adventure/gacha_crystal") as Texture2D;
        gachaCandyTex = Resources.Load("Texture/Adventure/gacha_candy") as Texture2D;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    void CreateOverlay()
    {
        // Only one overlay is ever created, even if ShowResult runs again.
        if (overlayObject != null) return;

        overlayObject = NGUITools.AddChild (gameObject, overlayPrefab);
        overlayObject.SetActive (true);
        overlayObject.transform.localPosition = new Vector3 (0f, 0f, -50f);
        overlayObject.layer = PopupManager.Instance.gameObject.layer;
        UIEventListener.Get(overlayObject).onClick += OnClickBackground;
    }

    public void ShowResult(Dungeon dungeon, DungeonResult result, OnAnimationComplete callback)
    {
        this.dungeon = dungeon;
        this.result = result;
        this.completeCallback = callback;

        // postData.monsters is sized by the same awaken_skill test that ShowSkillAnimationMonster
        // uses before asking for a choice. For example, 4 monsters of which 2 have awaken skills
        // give a 2-slot array.
        if (result.monsters != null && result.monsters.Length > 0)
        {
            int haveAwakenSkillMonsterCount = 0;
            foreach (MonsterStats m in result.monsters)
                if (m.awaken_skill != null)
                    haveAwakenSkillMonsterCount++;

            if (haveAwakenSkillMonsterCount > 0)
            {
                postData = new AwakenSkillConfirmation ();
                postData.dungeon_id = result.dungeon_id;
                postData.level = result.level;
                postData.monsters = new MonsterAwakenSkill[haveAwakenSkillMonsterCount];
            }
        }

        // Activation comes before the coroutines start, since StartCoroutine needs an active
        // GameObject.
        gameObject.SetActive (true);
        enabled = true;
        CreateOverlay ();

        StartAnimation ();
    }

    void StartAnimation()
    {
        // Show gacha animation.
        ShowGachaAnimation ();
    }

    void OnClickBackground(GameObject go)
    {
    }

    void ShowGachaAnimation()
    {
        // Scans from the saved step, skipping null entries; the first non-null entry starts its
        // coroutine and returns. That coroutine calls this method again when done, so entries play
        // one after another. The step is incremented on read, so a resumed call starts at the next
        // entry; once the array is exhausted the result dialog is shown.
        while (gachaAnimationStep < result.pumpkin_gachas.Length)
        {
            DungeonResultPumpkin pumpkin = result.pumpkin_gachas[this.gachaAnimationStep++];
            if (pumpkin != null)
            {
                if (pumpkin.pumpkin_type == (int)DungeonResultPumpkinType.Crystal)
                {
                    StartCoroutine(ExcuteGachaAnimation(GachaAnimationType.Crystal, pumpkin.crystal));
                }
                else if (pumpkin.pumpkin_type == (int)DungeonResultPumpkinType.Seed)
                {
                    StartCoroutine(ExcuteGachaAnimation(GachaAnimationType.Seed, pumpkin.seed));
                }
                else if (pumpkin.pumpkin_type == (int)DungeonResultPumpkinType.Monster)
                {
                    StartCoroutine(ExcuteGachaAnimation(GachaAnimationType.Monster, pumpkin.monster));
                }
                else if (pumpkin.pumpkin_type == (int)DungeonResultPumpkinType.Candy)
                {
                    StartCoroutine(ExcuteGachaAnimation(GachaAnimationType.Candy, pumpkin.event_point));
                }
                return;
            }
        }

        ShowResultDialog();
    }

    /// <summary>
    /// Builds one gacha popup from the prefab. Monster entries show the monster image scaled from
    /// its size; other entries show a fixed-size reward texture with a "+N" label. obj must be a
    /// MonsterStats for Monster and a boxed int otherwise, because the casts below assume it.
    /// </summary>
    IEnumerator ExcuteGachaAnimation(GachaAnimationType type, object obj)
    {
        GameObject go = NGUITools.AddChild(PopupManager.Instance.popupContainer, gachaAnimPrefab);
        go.transform.localPosition = new Vector3(0f, -20f, -200f);

        GameObject monsterObj = go.transform.FindChild("offset/monster").gameObject;
        GameObject textObj = go.transform.FindChild("offset/text_combo").gameObject;

        if (type == GachaAnimationType.Monster)
        {
            textObj.SetActive(false);
            int size = 256;
            
            MonsterStats ms = (MonsterStats)obj;
            
            if (ms != null && ms.size > 0)
            {
                // The cast truncates; a null monster or a size of 0 keeps the 256 default.
                size = (int)((float) ms.size * DevelopmentSettings.sMonsterScaleLarge);
            }
            
            monsterObj.transform.localScale = new Vector3(size, size, 1f);

            if (DevelopmentSettings.USE_LOCAL_RESOURCE)
            {
                Texture2D tex = Resources.Load(ms.LargeIcon) as Texture2D;

                // If there is no monster image in the resource folder, use placeholder.
                if (tex == null)
                {
                    tex = Resources.Load(DevelopmentSettings.GetDefaultResourcePath("monster")) as Texture2D;
                }

                monsterObj.renderer.material.mainTexture = tex;
            }
            else
            {
                GUIHelper.SetTexture(monsterObj, "Monster", ms.ResourceId, SetTexture.MonsterPlaceHolder);
            }
        }
        else
        {
            int number = (int)obj;
            textObj.SetActive(true);
            UILabel lblText = textObj.GetComponent<UILabel>();
            lblText.text = "+" + number;

            if (type == GachaAnimationType.Crystal)
            {
                monsterObj.transform.localScale = new Vector3(309, 256, 1);
                monsterObj.renderer.material.mainTexture = gachaCrystalTex;
                // Colour components are 0–255 values divided by 255 to fit Unity's 0–1 range.
                lblText.color = new Color(90f / 255f, 175f / 255f, 240f / 255f); 
            }
            else if (type == GachaAnimationType.Seed)
            {
                monsterObj.transform.localScale = new Vector3(309, 256, 1);
                monsterObj.renderer.material.mainTexture = gachaSeedTex;
                lblText.color = new Color(116f / 255f, 152f / 255f, 15f / 255f);
            }
            else if (type == GachaAnimationType.Candy)
            {
                monsterObj.transform.localScale = new Vector3(309, 256, 1);
                monsterObj.renderer.material.mainTexture = gachaCandyTex;
                lblText.color = new Color(245f / 255f, 53f / 255f, 6f / 255f);
            }
        }

        // Music is ducked to 0.3 for the six-second display and restored to full volume before the
        // popup is destroyed and the next entry starts.
        SoundManager.Instance.ChangeVolumeBackgroundMusic(0.3f);
        SoundManager.Instance.Play("born");

        yield return new WaitForSeconds(6f);
        
        SoundManager.Instance.ChangeVolumeBackgroundMusic(1f);

        Destroy(go);
        ShowGachaAnimation();
    }

    void ShowResultDialog()
    {
        DungeonResultPopup.Show(result, OnResultPopupClosed);
    }

    void OnResultPopupClosed()
    {
        // Candies gained in the event's area may reach the event's rewards: they are received and shown first.
        if (EventManager.Instance.IsInEventArea && result.Point > 0)
        {
            // A failed request still continues to ShowAwakenSkill, so an error only skips the
            // reward popup. The popup appears when either reward array has entries; for example, 0
            // rewards plus 1 completion reward still shows it.
            ServerApi.Instance.ReadObject<ServerApiResponse<EventInfo>, EventInfo>(ServerApi.GetApiUrl(ServerApiType.EventReward), (Model)null, (error) => ShowAwakenSkill(), (response) => {
                EventInfo info = response as EventInfo;
                if (info.event_rewards.Length + info.event_complete_rewards.Length > 0)
                    CandyRewardPopup.Show(info, ShowAwakenSkill);
                else
                    ShowAwakenSkill();
            });
            return;
        }
        ShowAwakenSkill();
    }

    void ShowAwakenSkill()
    {
        ShowNextMonsterAnimation ();
    }

    void ShowNextMonsterAnimation ()
    {
        // Works like the gacha loop. It skips monsters with neither learned nor awaken skills,
        // starts one coroutine for the first match and returns. currentMonster is what the awaken
        // popups read later, and each route through a monster ends by calling back here.
        while (result.monsters != null && monsterAnimationIndex < result.monsters.Length)
        {
            MonsterStats monster = result.monsters[monsterAnimationIndex++];
            if (monster.HasLearnSkill || monster.HasAwakenSkill)
            {
                currentMonster = monster;
                StartCoroutine(ShowSkillAnimationMonster (currentMonster));
                return;
            }
        }

        // Reached when every monster is handled: post the awaken choices if postData exists,
        // otherwise refetch user data directly. Both routes end in FetchUserData.
        if (result.monsters == null || monsterAnimationIndex >= result.monsters.Length)
        {
            if(postData != null) PostAwakenSkillConfirmation ();
            else
            {
                ViewsManager.Instance.ShowLoadingSpiner(true, true);
                FetchUserData ();
            }
        }
    }

    void PostAwakenSkillConfirmation()
    {
        ViewsManager.Instance.ShowLoadingSpiner(true, true);
        Dictionary<string, string> parameters = new Dictionary<string, string>();

        // postData's ToString output is sent as the single "data" form field of a POST.
        string jsonData = postData.ToString ();
        parameters.Add ("data", jsonData);

        ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ServerApi.GetApiUrl(ServerApiType.DungeonAwakenSkill),
            OnPostAwakenSkillConfirmationFailure, OnPostAwakenSkillConfirmationSucces, parameters, RequestType.POST);
    }
    
    void FetchUserData()
    {
        // This is the only place completeCallback is invoked. On failure, Retry repeats the fetch
        // and Quit closes the application.
        UserData.Instance.FetchUserData((success) => {
            if (!success) {
                ViewsManager.Instance.HideLoadingSpiner(true);
                MessageBox.Show("Error", LocalizationText.GetText("SOMETHING_WRONG"), "Retry", "Quit", false, () => {
                    FetchUserData();
                }, () => {
                    Application.Quit();
                });
            } else {
                completeCallback();
            }
        });
    }

    /// <summary>
    /// Shows each learned skill for six seconds, destroying each popup before the next. Then it
    /// either asks about the awaken skill or moves on to the next monster.
    /// </summary>
    IEnumerator ShowSkillAnimationMonster(MonsterStats monster)
    {
        GameObject go = null;

        if (monster.HasLearnSkill)
        {
            int skillCount = 0;
            while (skillCount < monster.learn_skills.Length)
            {
                go = NGUITools.AddChild(container, learningSkillPrefab);
                go.layer = PopupManager.Instance.gameObject.layer;
                go.transform.localPosition = new Vector3(0f, 20, -200);
                DungeonSkillAnimation sa = go.GetComponent<DungeonSkillAnimation>();
                // Fields are set right after AddChild, and DungeonSkillAnimation reads them in its
                // Start, which runs later, so they are in place in time.
                sa.monsterInfo = getMonsterFromId(monster.user_monster_id);
                sa.learningSkill = monster.learn_skills [skillCount];
                yield return new WaitForSeconds(6f);
                Destroy(go);
                go = null;
                skillCount++;
            }
        }

        if (monster.awaken_skill != null)
        {
            ShowSkillAwakenNoticePopup(monster);
        }
        else
        {
            ShowNextMonsterAnimation ();
        }
    }

    void ShowSkillAwakenNoticePopup(MonsterStats monster)
    {
        // The localized message is filled with the current skill name first and the awakened skill
        // name second.
        string noticeText = string.Format (LocalizationText.GetText ("AWAKEN_SKILL_NOTICE_MESSAGE"), monster.awaken_skill.current_skill.name, monster.awaken_skill.awaken_skill.name);

        MonsterStats monsterType = this.getMonsterFromId (monster.user_monster_id);
        AwakenSkillNoticePopup.Show (noticeText, monsterType, OnClosedNoticePopup);
    }

    /// <summary>
    /// Closing the notice leads to the accept/decline popup for the same currentMonster.
    /// </summary>
    void OnClosedNoticePopup()
    {
        AwakenSkillPopup.Show(currentMonster.awaken_skill, OnConfirmNoAwakenSkill, OnConfirmYesAwakenSkill);
    }

    void OnConfirmNoAwakenSkill()
    {
        AddConfirmationPostData (currentMonster, false);
        ShowNextMonsterAnimation ();
    }

    void OnConfirmYesAwakenSkill()
    {
        // The choice is recorded before the animation plays. postData exists here because this
        // monster has an awaken skill, which made ShowResult create it.
        AddConfirmationPostData (currentMonster, true);

        StartCoroutine (ShowAwakenSkillAnimation ());
    }

    IEnumerator ShowAwakenSkillAnimation()
    {
        GameObject go = NGUITools.AddChild(container, awakenSkillPrefab);
        go.layer = PopupManager.Instance.gameObject.layer;
        go.transform.localPosition = new Vector3(0f, 100, -200);
        DungeonSkillAnimation sa = go.GetComponent<DungeonSkillAnimation>();
        sa.monsterInfo = getMonsterFromId(currentMonster.user_monster_id);
        sa.awakenSkillInfo = currentMonster.awaken_skill;
        yield return new WaitForSeconds(5f);
        Destroy(go);

        ShowNextMonsterAnimation ();
    }

    void AddConfirmationPostData(MonsterStats monster, bool accept)
    {
        MonsterAwakenSkill choice = new MonsterAwakenSkill ();
        choice.user_monster_id = monster.user_monster_id;
        choice.current_skill_id = monster.awaken_skill.current_skill.skill_id;
        choice.awaken_skill_id = monster.awaken_skill.awaken_skill.skill_id;
        // Acceptance is sent as 1 and refusal as 0.
        choice.awaken_accept = accept ? 1 : 0;

        postData.monsters [monsterCount++] = choice;
    }

    void OnPostAwakenSkillConfirmationFailure(object error)
    {
        // Retry reruns the whole post, with a new spinner and a fresh parameters dictionary.
        ViewsManager.Instance.HideLoadingSpiner(false);

        MessageBox.Show ("Error", LocalizationText.GetText ("CONNECTION_ERROR"), "Retry", "Quit", false, () => {
            PostAwakenSkillConfirmation ();
        }, () => {
            Application.Quit();
        });
    }

    void OnPostAwakenSkillConfirmationSucces(object resposne)
    {
        FetchUserData ();
    }

    /// <summary>
    /// Looks up the user's own copy of the monster by user_monster_id; the skill animations display
    /// that copy.
    /// </summary>
    MonsterStats getMonsterFromId(string Id)
    {
        return UserData.Instance.User.getMonsterByID(Id);
    }
}
