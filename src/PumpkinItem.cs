/*
 * Serializable pumpkin entry with display fields and an optional linked MonsterStats, which is
 * null until assigned.
 */
using System;
using UnityEngine;
[Serializable]
public class PumpkinItem : Model
{
    public int type;
    public int pumpkin_id = 0;
    public int number;
    public int status = 0;
    public string name;
    public string rarity;
    public string description;
    public string icon_url;
    public int order = 0;

    public MonsterStats monster = null;
}
