/// <summary>
/// Conditions that select which story is shown.
/// </summary>
public class StoryContext : Model
{
    /// <summary>
    /// タイプ(1:なし、2:特別な施設、3:名前いり施設)
    /// </summary>
    public int situation_type;

    /// <summary>
    /// 施設レベル・ダンジョンクリアステージ
    /// </summary>
    public int situation_value;
}

/// <summary>
/// A story tied to one place and screen. UserModel.GetGlobalStory picks the first match.
/// </summary>
public class GlobalStory : Model
{
    public GlobalStoryScene[] global_story;
    public StoryContext situation;

    /// <summary>
    /// 場所ID
    /// </summary>
    public int place_id;

    /// <summary>
    /// 画面ID
    /// </summary>
    public int screen_id;
}

public class GlobalStoryScene : Model
{
    public GlobalStoryCharacter[] characters;
    /// <summary>
    /// Narration lines for this scene.
    /// </summary>
    public string[] narrations;
}

public class GlobalStoryCharacter : Model
{
    /// <summary>
    /// モンスターID
    /// </summary>
    public int monster_id;

    /// <summary>
    /// 0 = サブキャラ , 1 = メインキャラ
    /// </summary>
    public int main;

    /// <summary>
    /// -1 = 左 , 1 = 右
    /// </summary>
    public int offset;

    /// <summary>
    /// キャラクター名
    /// </summary>
    public string name;

    /// <summary>
    /// サイズ
    /// </summary>
    public int size = 200;
}
