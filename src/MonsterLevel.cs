/// <summary>
/// 次レベルへの経験値割合、レベル、現在ＨＰを格納したMonsterLevelモデル.
/// </summary>
public class MonsterLevel : Model
{
    /// <summary>
    /// モンスターの次レベルへの経験値割合
    /// </summary>
    public int next_level_exp_rate;

    /// <summary>
    /// モンスターのレベル
    /// </summary>
    public int level;
    
    /// <summary>
    /// 現在のhp
    /// </summary>
    public int current_hp;

    public float ExpPercent {
        get {
            // The server sends the rate as a whole percentage, so 45 becomes 0.45.
            return next_level_exp_rate * 1.0f / 100.0f;
        }
    }

    public bool IsMonstersDead
    {
        get
        {
            return current_hp <= 0;
        }
    }
}
