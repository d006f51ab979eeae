/*
 * Post box routes: ApiPostBoxGiftReceive pairs the gift-receive path with a user_gift_ids list,
 * while ApiPostBox only exposes the gift, receive-all and news paths.
 */
using System;
using System.Collections.Generic;

public class ApiPostBoxGiftReceive :Model {
	public List<String> user_gift_ids;
	public static string ApiReceiveGift {
		get {
			return "/post_box/gift_receive";
		}
	}
}
public class ApiPostBox : Model {
	
	public static string ApiGift {
		get {
			return "/post_box/gift";
		}
	}
	
	
	public static string ApiReceiveAllGift {
		get {
			return "/post_box/gift_receive_all";
		}
	}
	
	public static string ApiNews {
		get {
			return "/post_box/news";
		}
	}
	
	
}
