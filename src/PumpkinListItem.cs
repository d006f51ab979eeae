using UnityEngine;

/// <summary>
/// Forwards the item's UI events to optional delegates. A press is forwarded only on press-down,
/// and every drag is reported with the flag set to true.
/// </summary>
public class PumpkinListItem : MonoBehaviour {

    public PumpkinItem pumpkinItem;
    public UIEventListener.VoidDelegate OnPumpkinItemClick;
    public UIEventListener.VoidDelegate OnPumpkinItemPressed;
    public UIEventListener.BoolDelegate OnPumpkinItemDrag;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(this.gameObject).onClick += this.OnClickButton;
        UIEventListener.Get(this.gameObject).onPress += OnPressButton;
        UIEventListener.Get(this.gameObject).onDrag += this.OnDragButton;
	}

    private void OnClickButton(GameObject go)
    {
        if (null != OnPumpkinItemClick)
            OnPumpkinItemClick(go);
    }

    private void OnPressButton(GameObject go, bool hover)
    {
        if(hover && null != OnPumpkinItemPressed)
            OnPumpkinItemPressed(go);
    }

    private void OnDragButton(GameObject go, Vector2 v)
    {
        if(null != OnPumpkinItemDrag)
            OnPumpkinItemDrag(go, true);
    }
}
