/*
 * Serializable gift list with totals and stories, whose gifts SortGifts filters into three type
 * groups.
 */
using System;
using System.Collections.Generic;
using Utl = Utility;

[Serializable]
public class GiftList : Model
{
	public List<GiftItem>	gifts;
	public int total_monsters;
	public int total_crystals;
	public int total_seed;
	public int total_bonus_points;
	public GlobalStory[] global_stories;
	
	/// <summary>
	/// For example, sortType 3 over gifts of types 1, 3 and 5 returns the type 1 and type 5 items.
	/// Any other sortType returns null, and gifts must be non-null.
	/// </summary>
	public List<GiftItem> SortGifts (int sortType) {
		List<GiftItem> targetItems = null;
		// monster
		if (sortType == 1)
			targetItems = gifts.FindAll(o => o.type == 3);
		// pumpkin item
		else if (sortType == 2)
			targetItems = gifts.FindAll(o => o.type == 4);
		// other
		else if (sortType == 3)
			targetItems = gifts.FindAll(o => o.type == 1 || o.type == 2 || o.type == 5);
		return targetItems;
	}
}
