/*
 * Field-only Model subclasses that Model's JsonFx helpers fill from JSON: an avatar profile, an
 * event id and status, and event points and rewards.
 */
using JsonFx.Json;

public class AvatarProfile : Model
{
    public int monster_id;
    public string facebook_avatar;
}

public class GameEvent : Model
{
    public int event_id;
    public int event_status;
}

public class EventInfo : Model
{
    public int event_point;
    public int event_remain_point;
    public int event_page_num;
    public float event_friend_bonus_rate;
    public DungeonResultPumpkin[] event_rewards;
    public DungeonResultPumpkin[] event_complete_rewards;
}
