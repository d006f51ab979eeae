/*
 * Supplies a ListView with a fixed 30 items, each 455 by 114, built from friendPrefab; Start
 * registers this object as the data source. GetItemView instantiates a view only when no
 * convertView is passed, then relabels its FriendView "Position n", so recycled views show their
 * new position. The select, click, focus and hold callbacks do nothing.
 */
using UnityEngine;

public class TestListView : MonoBehaviour , IListViewDataBinding {
    public GameObject friendPrefab;
    public ListView listView;
    // The scene's views manager: the scroller reads ViewsManager.Instance's scale.
    public ViewsManager viewsManager;
    #region IListViewDataBinding implementation
    public void OnSelectedItem (int position) {
    }
    public int GetNumberItem () {
        return 30;
    }
    public float GetItemWidth () {
        return 455;
    }
    public float GetItemHeight () {
        return 114;
    }
    public void OnItemClicked (int position) {
    }
    public GameObject GetItemView (int position, GameObject convertView) {
        if (convertView == null) {
            convertView = (GameObject)Instantiate (friendPrefab);
            convertView.transform.localScale = friendPrefab.transform.localScale;
            convertView.transform.localPosition = friendPrefab.transform.localPosition;

        }
        convertView.GetComponent<FriendView> ().username.text = "Position " + position;
        return convertView;
    }
    public void OnFocus(int p) {
    }
    public void OnLostFocus(int p) {
    }
    public void OnHoldItem(int p) {
    }
    #endregion
    // Use this for initialization
    void Start () {
        listView.SetDataSource (this);
	}
}
