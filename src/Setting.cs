/// <summary>
/// Persisted user preferences, exposed as a lazily created single instance, plus fixed addresses
/// for the legal pages.
/// </summary>
public class Setting : Model
{
    static Setting _instance;
    public bool SystemNotificationEnabled;
    public bool FriendNotificationEnabled;
    public bool MusicEnabled;
    public bool SoundEffectEnabled;
    public bool ChooseSkillAuto;
    public bool HasShowedFriendNotificationHint;

    public static Setting Instance
    {
        get
        {
            if (_instance == null)
            {
                // Stored settings are tried first. The fallback turns on five options, leaves the
                // hint flag false, and saves at once so that later restores find it.
                _instance = restore<Setting>();
                if (_instance == null)
                {
                    _instance = new Setting()
                        {
                            SystemNotificationEnabled = true,
                            FriendNotificationEnabled = true,
                            MusicEnabled = true,
                            SoundEffectEnabled = true,
                            ChooseSkillAuto = true,
                        };
                    _instance.save();
                }
            }
            return _instance;
        }
    }

    public static string GetPrivacyUrl()
    {
        return "http://www.publisher.example/privacy-policy/";
    }  
    
    public static string GetTermUseUrl()
    {
        return "http://www.publisher.example/terms-of-use/";
    }
}
