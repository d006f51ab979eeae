/*
 * Static client configuration: resource path prefixes, help page keys, monster scale factors, and
 * feature and debug flags. The static constructor runs once, before any member is first used. It
 * picks the debug flags, the API root address and the log server address from mode. It then
 * initializes EtcWrapper and, when ENABLE_API_CACHE is set, registers an announcement caching rule
 * with SimpleApiCache. The helper methods build resource paths by appending
 * Utility.StringNumber(id, 4) to a prefix.
 */
using UnityEngine;


public class DevelopmentSettings
{

	/// <summary>
	/// When the pop-up is shown, the Alpha is transitioned.
	/// </summary>
	public const bool USE_SET_PIXEL = false;
	/// <summary>
	/// Tap hide popup
	/// </summary>
	public const bool TAP_HIDE_POPUP = false; //For Android
	/// <summary>
	/// //MasterMonsterを考慮して、とりあえず4指定,gt_bank.php　val_rarity check <=", 4" for master monster
	/// </summary>
	public const int MAX_MONSTER_RARITY = 4;
	
	//モンスターのアイコンが格納されているパス名の配列です。読みに行く際、サイズ指定して読む仕様です。――――――――――――――
	public static string sMonsterImagePath = "Monster/";
	/// <summary>
	/// Each prefix is joined directly to a resource name, so it keeps its trailing slash;
	/// MonsterIcon and MonsterLargeIcon append the formatted id to these prefixes.
	/// </summary>
	public static string sMonsterIconPath = "Monster_HeadShot/";
	public static string sStatusEffectPath = "Texture/StatusEffects/";
	public static string sSkillIconPath = "SkillIcons/";
	public static string sDefaultPath = "Default/";
	public static string sProfileFrame = "Texture/ProfileFrame/";

	public static string HELP_FARMER_MARKET = "farmer_market";
	public static string HELP_LODGE = "the_lodge";
	public static string HELP_LODGE_NEWS = "the_lodge_news";
	public static string HELP_LODGE_GIFT_BOX = "the_lodge_gift_box";
	public static string HELP_LODGE_MY_TEAM = "the_lodge_my_team";
	public static string HELP_LODGE_COLLECTION = "the_lodge_collection";
	public static string HELP_MONSTER_MIX = "monster_mix";
	public static string HELP_MONSTER_INHERIT_SKILLS = "monster_mix_inherit_skills";
	public static string HELP_MONSTER_ENHANCE_SKILLS = "monster_mix_enhance_skills";
	public static string HELP_MONSTER_LIMIT_BREAK = "monster_mix_limit_break";
	public static string HELP_BANK = "bank";
	public static string HELP_BANK_CRYSTALS = "bank_crystals";
	public static string HELP_BANK_PUMPKIN_SEEDS = "bank_pumpkin_seeds";
	public static string HELP_CAFE = "cafe";
	public static string HELP_CAFE_FRIENDS = "cafe_friends";
	public static string HELP_CAFE_INVITATION = "cafe_invitation";
	public static string HELP_OTHER_DOJO = "dojo";
	public static string HELP_FIGHT_CLUB = "fright_club";

	/// <summary>
	/// These are multipliers for monster sprites; StoryDialogController scales story avatars to
	/// their size times sMonsterScaleMedium, so a size of 1 becomes 1.2.
	/// </summary>
	public static float sMonsterScaleNormal = 1f; //倍率変更
	public static float sMonsterScaleMedium = 1.2f;
	public static float sMonsterScaleLarge = 1.4f;
	
    //デバッグ時がtrue ios・androidされる時に変更必要？
    public static ServerApi.Mode mode;
	// The release (production) mode under the names the callers use.
	public static class Mode { public const ServerApi.Mode Release = ServerApi.Mode.production, PRODUCTION = ServerApi.Mode.production; }
	/// <summary>
	/// Like Mode above, ServerType only names ServerApi.Mode.production; both nested classes are
	/// distinct from the lower-case mode field that the static constructor tests.
	/// </summary>
	public static class ServerType { public const ServerApi.Mode Release = ServerApi.Mode.production; }
	public enum TutorialStep { PVP_TUTORIAL_PLACE = (int)GUIController.Place.PVP }
    public static ServerApi.Version version;

    /// <summary>
    /// These defaults hold for the local mode and for any unmatched mode, since only the dev, stage
    /// and production branches in the static constructor overwrite them.
    /// </summary>
    public static bool IsDebug = true;
    public static bool IsDebugUserUid = true;
    public static bool EnableBattleCheat = true;
    public static bool EnableCheat = true; //リリース時にはfalse

	public static bool EnableTutorial = true; //リリース時にはtrue??

	public static bool UseCrystalOnlyWhenMonsterDeath = true; // Crystal use only when all player's monster are dead during battle

    /// <summary>
    /// StoryDialogController reads this to choose between ResourceManager.Load with a default
    /// fallback path and GUIHelper.SetTexture for avatar textures.
    /// </summary>
    public static bool USE_LOCAL_RESOURCE = false;//AB device NG

	//最新ログイン画面。
	public static bool USE_NEW_LOGIN_FLOW = true;
	//テストアナリティクスを有効に。
	public static bool ENALBLE_ANALYTIC = true;
	// 不評集めてるので暫定的に off にしておく
	public const bool ENABLE_EFFECT_RECOVER_BEATING = false;
	/// <summary>
	/// A true AutoRecoverV2 new automatic recovery system using
	/// </summary>
	public const bool USE_AUTO_RECOVER_V2 = true;
	
	/// <summary>
	/// Get this value from Mashroom API
	/// </summary>
	public static bool ENABLE_GLOBAL_STORY = true;
	public static bool ENABLE_API_CACHE = true;

    public static string rootUrl = string.Empty;
	// GELF log server (GelfLog.GrayLog), chosen by mode like rootUrl.
	public static string logServerAddress = string.Empty;
	/// <summary>
	/// Static field initializers run before the static constructor body, so this port and the other
	/// initialized fields are already set when the mode branches execute.
	/// </summary>
	public static int logServerPort = GelfLog.GrayLogConfiguration._REMOTE_PORT;
	// Analytics server of the production mode (AnalyticAPI).
	public static string analyticRootUrl = "https://tools.example";

	/// <summary>
	/// Touching any static member, including assigning mode, runs this constructor first, so mode
	/// here still holds the default ServerApi.Mode value, the enum value zero; later writes to mode
	/// do not rerun these branches.
	/// </summary>
	static DevelopmentSettings() 
	{
			if( mode == ServerApi.Mode.dev )
			{
				IsDebug = true;
				IsDebugUserUid = true;
				EnableBattleCheat = true;
				EnableCheat = true;
				
				rootUrl = "http://dev-server.example";
				logServerAddress = GelfLog.GrayLogConfiguration._REMOTE_ADDRESS_DEV;
			}
			//staging
			else if( mode == ServerApi.Mode.stage )
			{
				IsDebug = true;
				IsDebugUserUid = true;
				EnableBattleCheat = true;
				EnableCheat = false;
				
				rootUrl = "http://staging-server.example";
				logServerAddress = GelfLog.GrayLogConfiguration._REMOTE_ADDRESS_STAGE;
			}
            //production
            else if (mode == ServerApi.Mode.production)
            {
                IsDebug = false;
                IsDebugUserUid = false;
                EnableBattleCheat = false;
                EnableCheat = false;

                rootUrl = "https://production-server.example";
                logServerAddress = GelfLog.GrayLogConfiguration._REMOTE_ADDRESS_PRODUCTION;
            }
			//local
			else if( mode == ServerApi.Mode.local )
			{
				// The local branch sets only the root address; the debug flags keep their initial
				// true values and logServerAddress stays empty.
				rootUrl = "http://local-server.example";
			}
		
		EtcWrapper.Instance.Initialize();

		if (ENABLE_API_CACHE) {
			// There is one rule, keyed by the announcement API name: its flags combine FLAG_ACTIVE
			// with ANNOUNCEMENT, with rule REFRESH_SOMETIME and val 300.
			var rules = new System.Collections.Generic.Dictionary<string, CacheRule>
			{
				{ApiAnnouncement.Api, new CacheRule {flag = SimpleApiCache.FLAG_ACTIVE | SimpleApiCache.ANNOUNCEMENT, rule = CacheRule.REFRESH_SOMETIME, val = 300}},
			};
			
			SimpleApiCache.Instance.Initialize(rules);
			SimpleApiCache.Instance.EnableAllRules();
		}
	} 
    
    /// <summary>
    /// Example: id 12 gives sMonsterImagePath followed by Utility.StringNumber(12, 4); the same id
    /// passed to MonsterIcon gets the sMonsterIconPath prefix instead.
    /// </summary>
    public static string MonsterLargeIcon(int monster_id)
	{
		string monster_num = Utility.StringNumber(monster_id, 4);
		return DevelopmentSettings.sMonsterImagePath + monster_num;
		
	}
	
	public static string MonsterIcon(int monster_id)
	{
		string monster_num = Utility.StringNumber(monster_id, 4);
		return DevelopmentSettings.sMonsterIconPath + monster_num;
	}
    
    public static string MonsterResourceId(int monster_id)
    {
        return Utility.StringNumber(monster_id, 4);
    }
    
    /// <summary>
    /// Example: GetDefaultResourcePath("monster") yields sDefaultPath followed by monster, which is
    /// the fallback path that StoryDialogController passes to ResourceManager.Load.
    /// </summary>
    public static string GetDefaultResourcePath(string resourceName)
	{
		return DevelopmentSettings.sDefaultPath + resourceName;
	}

	public static bool sUseStarRatingSystem = false;

	public static string APP_VERSION = "1.3";

	public static string APP_CLIENT_ID = "YOUR_CLIENT_ID";
}
