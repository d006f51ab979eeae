/*
 * Serializable news list with a version, two resource strings (one for Android) and global
 * stories.
 */
using System;
using System.Collections.Generic;
using Utl = Utility;

[Serializable]
public class NewsList : Model
{
	public List<NewsItem> news;
	public int version;
	public string resource;
	public string resource_android;
	public GlobalStory[] global_stories;
}
