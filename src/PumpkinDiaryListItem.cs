using UnityEngine;

/// <summary>
/// A diary list item holding one DiaryItem. Start caches the "Number" label and pumpkin sprite and
/// forwards clicks to OnPumpkinItemClick, which is null-checked.
/// </summary>
public class PumpkinDiaryListItem : MonoBehaviour {
    
    public DiaryItem diaryItem;
    public UIEventListener.VoidDelegate OnPumpkinItemClick;

    public UILabel lblNumber;
    public UISprite sprPumpkin;

	// Use this for initialization
	void Start () {
        UIEventListener.Get(this.gameObject).onClick += this.OnClickButton;
        GameObject pumpkinLabel = transform.FindChild("Number").gameObject;
        lblNumber = pumpkinLabel.GetComponent<UILabel>();
        GameObject pumpkinSprite = transform.FindChild("Sprite Pumpkin").gameObject;
        sprPumpkin = pumpkinSprite.GetComponent<UISprite>();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void OnGUI()
    {
        // Runs on every GUI event and rewrites the label from the current order, so it follows any
        // diaryItem change.
        this.lblNumber.text = diaryItem.order.ToString();
    }

    void OnEnable()
    {
    }

    void OnClickButton(GameObject go)
    {
        if (null != OnPumpkinItemClick)
            OnPumpkinItemClick(go);
    }
}
