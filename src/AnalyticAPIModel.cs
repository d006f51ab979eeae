/*
 * Data shapes for analytic events. An AnalyticObject captures one event: its name, the user's ids
 * from UserData.Instance.User, a numeric position, caller-supplied input and output parameters,
 * and a UserStatus snapshot of the user's progress and device taken at construction. The small
 * monster and skill classes are plain field holders.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Xml.Serialization;

public class AnalyticObject
{
    public string eventName;
    public string sessionId;
    public string uuid;
    public int uid;
    public int positionId;
    public UserStatus userStatus;
    public Dictionary<string, object> inputParams;
    public Dictionary<string, object> outputParams;

    /// <summary>
    /// Requires UserData.Instance.User to be set; sessionId is not assigned here and stays null.
    /// </summary>
    public AnalyticObject(string eventName, AnalyticPositionConstant positionId, Dictionary<string, object> inputParams, Dictionary<string, object> outputParams)
    {
        this.eventName = eventName;
        this.uuid = UserData.Instance.User.uuid;
        this.uid = UserData.Instance.User.uid;
        this.positionId = (int)positionId;
        // A supplied dictionary is used itself, not copied, so the caller's dictionary gains
        // "event_time", and Add throws if that key is already present.
        this.inputParams = inputParams == null ? new Dictionary<string, object>() : inputParams;
        this.inputParams.Add("event_time", CurrentMilisecond());
       
        this.outputParams = outputParams == null ? new Dictionary<string, object>() : outputParams;
        UserStatus status = new UserStatus();
        status.uid = UserData.Instance.User.uid;
        status.spend_mobacoin = UserData.Instance.User.use_crystal_num;
        status.crystal = UserData.Instance.User.crystal;
        status.seed = UserData.Instance.User.seed;
        status.sum = UserData.Instance.User.SumMonsterStrength;
        status.monster_num = UserData.Instance.User.monsters.Count;
        status.friend_num = UserData.Instance.User.friend_num;
        // Without a current or latest dungeon, the stage and dungeon ids fall back to 0.
        status.current_stage_id = UserData.Instance.User.current_dungeon != null ? UserData.Instance.User.current_dungeon.stage_id : 0;
        status.lastest_stage_id = UserData.Instance.User.latest_dungeon != null ? UserData.Instance.User.latest_dungeon.stage_id : 0;
        status.lastest_dungeon_id = UserData.Instance.User.latest_dungeon != null ? UserData.Instance.User.latest_dungeon.dungeon_id : 0;
        // Scaled by 1000 into the long field.
        status.addtime = UserData.Instance.User.addtime * 1000;
        status.device_model_type = Utility.GetAnalyticDeviceModelType();
        status.timezone = Utility.GetTimeZoneOffsetInHour();
        status.device_model = SystemInfo.deviceModel;
        userStatus = status;
    }

    /// <summary>
    /// Leaves every field at its default: null dictionaries and no userStatus.
    /// </summary>
    public AnalyticObject() { }

    public static long CurrentMilisecond()
    {
        // Milliseconds between the Unix epoch and local DateTime.Now, rounded to a whole number;
        // because Now is local, a device at UTC+2 yields 7,200,000 more than the UTC-based count.
        return (long)Math.Round((DateTime.Now - new DateTime(1970, 1, 1)).TotalMilliseconds);
    }
}

public class UserStatus 
{
    public int uid;
    public int spend_mobacoin;
    public int crystal;
    public int seed;
    public int sum;
    public int monster_num;
    public int friend_num;
    public int current_stage_id;
    public int lastest_stage_id;
    public int lastest_dungeon_id;
    public long addtime;
    public int device_model_type;
    public int timezone;
    public string device_model;
}

class AnalyticMonsterInfo
{
    public int monster_id;
    public int level;
}

class AnalyticBaseMonsterSkillInfo { 
    public int skill_id;
    public int level;
}

class AnalyticCharacterMonster
{
    public string user_monster_id;
    public int monster_id;
    public int level;
}
