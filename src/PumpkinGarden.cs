/*
 * Garden state models: DiaryItem entries and a PumpkinGarden snapshot holding counters, pumpkin
 * items, the diary list and global stories.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DiaryItem : Model
{
    public int pumpkin_id = 0;
    public int if_read;
    public string name;
    public string rarity;
    public string description;
    public int order = 0;
}

public class PumpkinGarden : Model
{
    public int seed = 0;
    public int crystal = 0;
    public int remaining = 0;
    public int hours = 0;
    public int completionRate = 0;
    public PumpkinItem[] pumpkins;
    public List<DiaryItem> diary;
    public GlobalStory[] global_stories;

}
