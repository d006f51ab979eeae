/*
 * Serializable news entry identified by its id, with a read-state flag.
 */
using System;
using Utl = Utility;

[Serializable]
public class NewsItem : Model
{
	public string	news_id;
	public int 		if_read;	//0 > unread, 1 > read
}
