/*
 * Serializable record of one gift between two users, optionally carrying a monster or a pumpkin
 * item.
 */
using System;
using Utl = Utility;

[Serializable]
public class GiftItem : Model
{
	public string	user_gift_id;
	public int		from_uid;
	public int		to_uid;
	public string	description;
	public string	name;
	public int		date;
	public int		type;
	public int		number;
	public bool		isReceived;
	public MonsterStats monster;
	public PumpkinItem pumpkin;
}
