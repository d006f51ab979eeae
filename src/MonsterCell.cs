/*
 * Drives one monster card in a list: it times presses to flag a long hold, toggles the info panel
 * with a matching background tint, and stretches the card between a collapsed and an expanded
 * layout. UpdateScale always hides the info panel first, so SetDisplayMonsterInfo(true) has to be
 * called after a rescale to show it again.
 */
using UnityEngine;

public class MonsterCell : MonoBehaviour
{
	/// <summary>
	/// Background y-scale bounds and content y-offset bounds that UpdateScale interpolates between.
	/// </summary>
	public const float BG_HEIGHT_TO = 240;
	public const float BG_HEIGHT_FROM = 110;
    public const float MOVE_CONTENT_FROM = 0f;
    public const float MOVE_CONTENT_TO = 30f;

    public UISlicedSprite background;
    // widgets
    public UITexture frame;
    public UITexture avatar;
    public UITexture[] skills;
    public UISprite[] level_progress_texture;
    public UILabel monsterName, level, hp, sp;
    public UILabel[] level_skills;

    public GameObject monsterDetail;
    public GameObject monsterInfo;

    /// <summary>
    /// Press bookkeeping: time_press is stamped on press, inUse makes a release count only after a
    /// matching press, and delta_time holds the last measured press length.
    /// </summary>
    float time_press;
    bool inUse;
    float delta_time;
    public bool inHold;

    void Awake()
    {
        SetDisplayMonsterInfo(false);

        UIEventListener.Get(gameObject).onPress = (GameObject go, bool isPressed) =>
        {
            if (isPressed)
            {
                time_press = Time.realtimeSinceStartup;
                inUse = true;
                inHold = false;
            }
            else
            {
                if (inUse)
                {
                    delta_time = Time.realtimeSinceStartup - time_press;
                    // Only a release more than half a second after the press counts as a hold, and
                    // every new press clears inHold again.
                    if (delta_time > 0.5f)
                    {
                        inHold = true;
                    }
                    inUse = false;
                }
            }
        };
    }

    public void SetDisplayMonsterInfo(bool bDisplay)
    {
        monsterInfo.SetActive(bDisplay);
        // The info object is still activated above; only the tint is skipped when the background
        // is already white.
        if (bDisplay && background.color == Color.white) return; // already display
        background.color = bDisplay ? Color.white : new Color(186f/255f, 150f/255f, 107f/255f);
    }

    public void UpdateScale(float s)
    {
        SetDisplayMonsterInfo(false);
        // Mathf.Lerp clamps s to 0..1, so s=0.5 moves both panels to y=15 and sets the background
        // y scale to 175.
        float contentOffset = Mathf.Lerp(MOVE_CONTENT_FROM, MOVE_CONTENT_TO, s);
        Vector3 lp = monsterDetail.transform.localPosition;
        lp.y = contentOffset;
        monsterDetail.transform.localPosition = lp;
        lp = monsterInfo.transform.localPosition;
        lp.y = contentOffset;
        monsterInfo.transform.localPosition = lp;

        float backgroundHeight = Mathf.Lerp(BG_HEIGHT_FROM, BG_HEIGHT_TO, s);
        Vector3 bgScale = background.cachedTransform.localScale;
        bgScale.y = backgroundHeight;
        background.cachedTransform.localScale = bgScale;
    }
}
