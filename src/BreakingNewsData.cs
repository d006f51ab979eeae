/*
 * Adds nickname and avatar fields to MonsterStats entries; BreakingNewsModel wraps a list of them.
 */
using System.Collections.Generic;

public class BreakingNewsItem : MonsterStats
{
    public string nickname;
    public string avatar;
    public int avatar_type;
}

public class BreakingNewsModel : Model
{
    public List<BreakingNewsItem> monsters;
}
