/*
 * Help entries and their list; the list's is_replace is a string initialised to "false", not a
 * bool.
 */
using System.Collections.Generic;
using UnityEngine;

public class HelpItem : Model
{
    public int help_id;
    /// <summary>
    /// タイプによって色が変わります。
    /// </summary>
    public string category_code;
    public string category_name;
    public int parent_id;
    public string content;
}

public class HelpItemList : Model
{
    public List<HelpItem> help;
    public string is_replace = "false";
    public int last_updated;
}
