/*
 * Lazily created singleton that maps integer aliases onto a small fixed set of resource paths and
 * maps skill attribute codes to colours. The three tables are filled once in the private
 * constructor, and each lookup folds any alias into its table's key range with a modulo.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameResourceDictionary
{
    private Dictionary<int, string> mDictMonsterImages = new Dictionary<int, string>();
    private Dictionary<int, string> mDictMonsterIcons = new Dictionary<int, string>();
    private Dictionary<int, string> mDictMonsterSkillImages = new Dictionary<int, string>();

    /// <summary>
    /// Keys run 1 to 6 for monster images and icons and 1 to 5 for skill images, matching the +1 in
    /// the lookups.
    /// </summary>
    private GameResourceDictionary()
    {
        for (int i = 0; i < 6; i++)
            mDictMonsterImages.Add(i + 1, "Deck/monster_" + (i + 1));

        for (int i = 0; i < 6; i++)
            mDictMonsterIcons.Add(i + 1, "Deck/monster_icon_" + (i + 1));

        for (int i = 0; i < 5; i++)
            mDictMonsterSkillImages.Add(i + 1, "Deck/skill_" + (i + 1));
    }

    private static GameResourceDictionary sInstance = null;
    public static GameResourceDictionary getInstance()
    {
        if (sInstance == null)
        {
            sInstance = new GameResourceDictionary();
        }

        return sInstance;
    }

    public string getMonsterImageByAlias(int alias)
    {
        // Example: alias 7 gives 7 % 6 + 1 = 2, so "Deck/monster_2". A negative alias not
        // divisible by 6 gives a key of 0 or less, which the table does not hold, so the indexer
        // throws KeyNotFoundException.
        return this.mDictMonsterImages[alias % 6 + 1];
    }

    public string getSkillIconByAlias(int alias)
    {
        return this.mDictMonsterSkillImages[alias % 5 + 1];
    }

    public string getMonsterIconByAlias(int alias)
    {
        return this.mDictMonsterIcons[alias % 6 + 1];
    }

    public Color ColorFromSkillAttribute(int attribute)
    {
        // Codes 1 to 7 each map to a fixed RGB written in 0–255 steps and divided by 255; any
        // other code gives white.
        switch (attribute)
        {
            case 3:
                return new Color(165f / 255f, 201f / 255f, 28f / 255f);

            case 4:
                return new Color(102f / 255f, 245f / 255f, 248f / 255f);

            case 2:
                return new Color(24f / 255f, 173f / 255f, 228f / 255f);

            case 5:
                return new Color(255f / 255f, 202f / 255f, 30f / 255f);

            case 1:
                return new Color(226f / 255f, 98f / 255f, 0f / 255f);

            case 6:
                return new Color(227f / 255f, 46f / 255f, 252f / 255f);

            case 7:
                return new Color(209f / 255f, 194f / 255f, 63f / 255f);

            default:
                return Color.white;
        }
    }
}
