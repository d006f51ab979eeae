/*
 * Shared constants and enums: a limit of 30 posts, friend relation states where -1 marks the
 * player's own entry, and friend-list sort orders numbered from 1.
 */
using UnityEngine;

public class ConfigCode : ScriptableObject
{
	public const int TOTAL_POST_AVAILABLE = 30;

	#region ChatObject.cs
	public enum FriendStatus { MySelf = -1, NotFriend = 0, OutGoingRequest = 1, Friend = 2, InCommingRequest = 3, };
	#endregion

	#region ApiFriendList.cs

	public enum SortValue
	{
		/// <summary>
		/// 新近
		/// </summary>
		NEWEST = 1,
		/// <summary>
		/// 最強
		/// </summary>
		STRONGEST = 2,
		/// <summary>
		/// 突破可能
		/// </summary>
		LIMIT_BREAK = 3
	};
	#endregion
}
