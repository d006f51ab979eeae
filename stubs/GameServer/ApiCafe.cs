// Stands in for the game server's cafe: friends, friend requests, the player search and invitation codes, kept per player.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	public partial class GameServer
	{
		/// <summary>A list of uids kept in the player's Data[name] (made on first use): "friends", or "friend_requests" (the requests sent).</summary>
		static JArray UidList(PlayerState pl, string name)
		{
			if (!(pl.Data[name] is JArray)) pl.Data[name] = new JArray();
			return (JArray)pl.Data[name];
		}

		static bool Has(JArray uids, int uid) { return uids.Any(x => (int)x == uid); }

		static void Drop(JArray uids, int uid)
		{
			foreach (JToken x in uids.Where(x => (int)x == uid).ToList()) x.Remove();
		}

		int FriendsMax { get { return (int)State.Data["cafe"]["friends_max_num"]; } }

		/// <summary>The players who asked <paramref name="pl"/> to be friends.</summary>
		PlayerState[] Incoming(PlayerState pl)
		{
			return State.Players.Values.Where(p => Has(UidList(p, "friend_requests"), pl.Uid)).ToArray();
		}

		/// <summary>ConfigCode.FriendStatus of <paramref name="other"/> seen by <paramref name="pl"/>: -1 oneself, 0 none, 1 asked, 2 friend, 3 asking.</summary>
		public int FriendStatus(PlayerState pl, PlayerState other)
		{
			if (pl == other) return -1;
			if (Has(UidList(pl, "friends"), other.Uid)) return 2;
			if (Has(UidList(pl, "friend_requests"), other.Uid)) return 1;
			return Has(UidList(other, "friend_requests"), pl.Uid) ? 3 : 0;
		}

		/// <summary>The player's invitation code: its uid in base 36, upper case.</summary>
		public static string InviteCode(PlayerState pl)
		{
			string code = "";
			for (int n = pl.Uid; n > 0; n /= 36) code = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ"[n % 36] + code;
			return code;
		}

		PlayerState Other(int uid)
		{
			PlayerState p = State.PlayerByUid(uid);
			if (p == null) throw new ApiException(404, "No player " + uid);
			return p;
		}

		/// <summary>FriendModel of a player; last_login is the day of its last counted login.</summary>
		JObject FriendModel(PlayerState p)
		{
			JObject leader = p.Monster((string)p.CurrentDeck["leader"]);
			long day = (long?)p.Data["login_bonus"]?["last_day"] ?? -1;
			return new JObject
			{
				["uid"] = p.Uid, ["uuid"] = p.User["uuid"], ["nickname"] = p.User["nickname"], ["facebook_id"] = p.User["facebook_id"],
				["avatar_type"] = p.User["avatar_type"], ["avatar"] = leader == null ? "" : ((int)leader["monster_id"]).ToString(),
				["friend_num"] = UidList(p, "friends").Count, ["max_friend_num"] = FriendsMax,
				["last_login"] = day < 0 ? "" : DateTimeOffset.FromUnixTimeSeconds(day * 86400).ToString("yyyy-MM-dd")
			};
		}

		/// <summary>FriendListModel of the caller: friends, requests received and sent, the limit.</summary>
		[Api("/friends")]
		JToken Friends(Request r)
		{
			PlayerState pl = r.Player;
			JArray friends = UidList(pl, "friends");
			return new JObject
			{
				["friends_max_num"] = FriendsMax, ["current_friends_num"] = friends.Count, ["friends_exceed_num"] = Math.Max(0, friends.Count - FriendsMax),
				["friends"] = new JArray(friends.Select(x => FriendModel(Other((int)x)))),
				["request_incoming"] = new JArray(Incoming(pl).Select(FriendModel)),
				["request_outgoing"] = new JArray(UidList(pl, "friend_requests").Select(x => FriendModel(Other((int)x)))),
				["global_stories"] = new JArray()
			};
		}

		/// <summary>Makes two players friends (each under the limit) and drops their requests to each other; keeps the /user counts.</summary>
		void MakeFriends(PlayerState a, PlayerState b)
		{
			foreach (PlayerState p in new[] { a, b })
				if (UidList(p, "friends").Count >= FriendsMax) throw new ApiException(400, p.User["nickname"] + " has the most friends there can be");
			UidList(a, "friends").Add(b.Uid);
			UidList(b, "friends").Add(a.Uid);
			Drop(UidList(a, "friend_requests"), b.Uid);
			Drop(UidList(b, "friend_requests"), a.Uid);
		}

		/// <summary>Sets UserModel.friend_num and num_requested_friend of every player after a change.</summary>
		void SyncFriendCounts()
		{
			foreach (PlayerState p in State.Players.Values)
			{
				p.User["friend_num"] = UidList(p, "friends").Count;
				p.User["num_requested_friend"] = Incoming(p).Length;
			}
		}

		/// <summary>Runs a change for each of the friend_uids, then answers the caller's friend list.</summary>
		JToken EachFriendUid(Request r, Action<PlayerState, PlayerState> change)
		{
			JArray uids = r.Data["friend_uids"] as JArray;
			if (uids == null || uids.Count == 0) throw new ApiException(400, "friend_uids is required");
			foreach (JToken uid in uids) change(r.Player, Other((int)uid));
			SyncFriendCounts();
			return Friends(r);
		}

		/// <summary>Sends a friend request; a request to someone who already asked makes them friends.</summary>
		[Api("/friend/request")]
		JToken FriendRequest(Request r)
		{
			return EachFriendUid(r, (pl, other) =>
			{
				int status = FriendStatus(pl, other);
				if (status == -1 || status == 2) throw new ApiException(400, "Cannot ask " + other.User["nickname"] + " to be a friend");
				if (status == 3) MakeFriends(pl, other);
				else if (status == 0) UidList(pl, "friend_requests").Add(other.Uid);
			});
		}

		[Api("/friend/request_cancel")]
		JToken FriendRequestCancel(Request r)
		{
			return EachFriendUid(r, (pl, other) =>
			{
				if (FriendStatus(pl, other) != 1) throw new ApiException(400, "No request to " + other.User["nickname"]);
				Drop(UidList(pl, "friend_requests"), other.Uid);
			});
		}

		/// <summary>Answers requests received: respond_type 1 accepts (they become friends), any other value declines.</summary>
		[Api("/friend/respond")]
		JToken FriendRespond(Request r)
		{
			bool accept = (int?)r.Data["respond_type"] == 1;
			return EachFriendUid(r, (pl, other) =>
			{
				if (FriendStatus(pl, other) != 3) throw new ApiException(400, "No request from " + other.User["nickname"]);
				if (accept) MakeFriends(pl, other);
				else Drop(UidList(other, "friend_requests"), pl.Uid);
			});
		}

		[Api("/friend/remove")]
		JToken FriendRemove(Request r)
		{
			return EachFriendUid(r, (pl, other) =>
			{
				if (FriendStatus(pl, other) != 2) throw new ApiException(400, other.User["nickname"] + " is not a friend");
				Drop(UidList(pl, "friends"), other.Uid);
				Drop(UidList(other, "friends"), pl.Uid);
			});
		}

		/// <summary>FriendModel of the player whose uid is the first of friend_uids (404 when there is none).</summary>
		[Api("/friend/search")]
		JToken FriendSearch(Request r)
		{
			JToken uid = (r.Data["friend_uids"] as JArray)?.FirstOrDefault();
			if (uid == null) throw new ApiException(400, "friend_uids is required");
			return FriendModel(Other((int)uid));
		}

		/// <summary>An invitation code of another player makes the caller and that player friends.</summary>
		[Api("/social/invite")]
		JToken SocialInvite(Request r)
		{
			string code = ((string)r.Data["code"] ?? "").Trim().ToUpperInvariant();
			PlayerState pl = r.Player, inviter = State.Players.Values.FirstOrDefault(p => InviteCode(p) == code);
			if (inviter == null || inviter == pl || FriendStatus(pl, inviter) == 2) throw new ApiException(400, "Invalid invitation code");
			MakeFriends(pl, inviter);
			SyncFriendCounts();
			return new JObject { ["friend_uid"] = inviter.Uid };
		}
	}
}
