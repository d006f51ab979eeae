/*
 * Shows leader and dead badges on a row from a bit set of flags, with the empty flag overriding
 * both.
 */
using UnityEngine;

public class MonsterRowOverlay : MonoBehaviour 
{
    public const int FLAG_OVERLAY_EMPTY = 0x0001;
    public const int FLAG_OVERLAY_LEADER = 0x0002;
    public const int FLAG_OVERLAY_DEAD = 0x0004;

    public UISprite spriteDead, spriteLeader;

	bool mIsShowDead;

	void Awake()
    {
	}

    public void SetShow(int showFlags)
    {
        // For example, flags 0x0006 show both badges, while 0x0007 hides both because the empty
        // bit wins.
        if ((showFlags & FLAG_OVERLAY_EMPTY) != 0)
        {
            spriteDead.gameObject.SetActive(false);
            spriteLeader.gameObject.SetActive(false);
            return;
        }
        bool isLeader = (showFlags & FLAG_OVERLAY_LEADER) != 0;
        spriteLeader.gameObject.SetActive(isLeader);
        bool isDead = (showFlags & FLAG_OVERLAY_DEAD) != 0;
        spriteDead.gameObject.SetActive(isDead);
        // mIsShowDead mirrors the last dead state passed in; it is only written here.
        if (isDead && !mIsShowDead)
        {
            mIsShowDead = true;
        }
        else if (!isDead && mIsShowDead)
        {
            mIsShowDead = false;
        }
    }
}
