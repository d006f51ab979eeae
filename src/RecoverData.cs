/*
 * Recovery request and response models. RecoverModel.Recover posts one monster's recovery and
 * merges the response into the user's state. ReviveAllModel is a field-only response holder.
 */
using JsonFx.Json;
using System.Collections.Generic;
using UnityEngine;

public class RecoverModel : Model
{
	public int crystal;
	public int seed;
	public float current_hp;
	public float current_sp;
	public MonsterStats[] monsters;

    public static void Recover(MonsterStats monster, HttpRequest.OnFailure onFailure, HttpRequest.OnSuccess onSuccess)
    {
        Dictionary<string, string> apiParams = new Dictionary<string, string>();
        apiParams.Add("user_monster_id", monster.user_monster_id);
        apiParams.Add("type", ((int)monster.RecoverStatus).ToString());

        string param = JsonWriter.Serialize(apiParams);
        // On success, the response's crystal and seed replace the user's, and its hp and sp are
        // applied to the passed monster. Only then does SyncMonster copy that monster's values
        // into the user's own entry. onSuccess runs last and may be null.
        ServerApi.Instance.ReadObject<ServerApiResponse<RecoverModel>, RecoverModel>(ApiCommon.MonsterRecoverRevive, param, onFailure, delegate(object response) {
            var recover = response as RecoverModel;
            UserData.Instance.User.crystal = recover.crystal;
            UserData.Instance.User.seed = recover.seed;
            monster.Recover(recover.current_hp, recover.current_sp);
            UserData.Instance.User.SyncMonster(monster);
            if (onSuccess != null)
            {
                onSuccess(response);
            }
        }, RequestType.POST);
    }
}


public class ReviveAllModel : Model
{
	public int recover_status;
	public int crystal_required_per_monster;
	public int crystal_required;
	public float recover_rate;
}
