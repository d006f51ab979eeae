using UnityEngine;

/// <summary>
/// Interface of ListViewDataBinding, normally, a ListView will put under a scroll view, like UIPanel
/// Different with UIScrollView, which can defined any layout in scroll view, itemView in ListView
/// should be the same as other.
///
/// UIScrollView is used for a variable container, like news, character dialog, skill description
/// ListView is used for lot of items, like monster list, inventory.
/// </summary>
public interface IListViewDataBinding 
{
    /// <summary>
    /// Returns a count only; each item is reached by position in the methods below.
    /// </summary>
    int GetNumberItem();
    /// <summary>
    /// All items share one size, so width and height take no position argument.
    /// </summary>
    float GetItemWidth();
    float GetItemHeight();

    /// <summary>
    /// Dynamic create view for list view.
    /// </summary>
    /// <param name="position"></param>
    /// <param name="convertView">convertView == null, item view is reused</param>
    /// <returns></returns>
    GameObject GetItemView(int position, GameObject convertView);

    void OnFocus(int position);

    void OnLostFocus(int position);

    void OnSelectedItem(int position);

    void OnHoldItem(int position);

    void OnItemClicked(int postition);
}
