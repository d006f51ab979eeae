using UnityEngine;

/// <summary>
/// Recover/revive popup: a message, the player's crystals and up to two buttons (an empty label
/// hides its button), plus a close button. For one monster button1 pays with seeds and button2
/// with crystals; each button hands this popup to its delegate.
/// </summary>
public class RecoverPopup : Popup {
	public UILabel messageLabel;
	public UILabel crystalLabel;
	public UIBaseButton button1;
	public UIBaseButton button2;
	public UIBaseButton buttonClose;

	public delegate void OnButtonClick(RecoverPopup popup);
	public OnButtonClick button1Click;
	public OnButtonClick button2Click;
	public OnButtonClick buttonCloseClick;

	public bool closeOnBtn1Click = true;
	public bool closeOnBtn2Click = true;

	/// <summary>
	/// The monster to recover; null for the other uses.
	/// </summary>
	public MonsterBase monster;

	private OnButtonClick onClickedButton;
	private bool handlersSetUp = false;

	private static RecoverPopup Create() {
		RecoverPopup popup = null;
		PopupManager manager = PopupManager.Instance;
		if (manager != null) {
			GameObject prefab = Resources.Load("prefabs/popup/RecoverPopup") as GameObject;
			popup = manager.CreatePopup<RecoverPopup>(prefab.GetComponent<RecoverPopup>());
		} else {
			Debug.LogError("Null PopupManager");
		}
		return popup;
	}

	private static RecoverPopup Setup(string message, string crystalText, string button1Text, string button2Text,
	                                  OnButtonClick btn1Delegate, OnButtonClick btn2Delegate, OnButtonClick btnCloseDelegate) {
		RecoverPopup popup = Create();
		popup.messageLabel.text = message;
		popup.crystalLabel.text = crystalText;
		popup.crystalLabel.gameObject.SetActive(!string.IsNullOrEmpty(crystalText));
		popup.button1.Init(button1Text, !string.IsNullOrEmpty(button1Text));
		popup.button2.Init(button2Text, !string.IsNullOrEmpty(button2Text));
		popup.buttonClose.gameObject.SetActive(btnCloseDelegate != null);
		popup.button1Click = btn1Delegate;
		popup.button2Click = btn2Delegate;
		popup.buttonCloseClick = btnCloseDelegate;
		popup.animationType = AnimationType.ScaleAlpha;
		return popup;
	}

	// FACTORY METHODS
	public static RecoverPopup Show(string message, string crystalText, string button1Text, string button2Text,
	                                OnButtonClick btn1Delegate, OnButtonClick btn2Delegate, OnButtonClick btnCloseDelegate,
	                                bool shouldCloseOnBtn1Click = true, bool shouldCloseOnBtn2Click = true) {
		RecoverPopup popup = Setup(message, crystalText, button1Text, button2Text, btn1Delegate, btn2Delegate, btnCloseDelegate);
		popup.closeOnBtn1Click = shouldCloseOnBtn1Click;
		popup.closeOnBtn2Click = shouldCloseOnBtn2Click;
		popup.Show();
		return popup;
	}

	/// <summary>
	/// Offers seeds (button1) only when they may be used and the player has enough, and crystals
	/// (button2) always. The caller sets the button delegates and onCanel; autoRecover was already
	/// sent with the cost request.
	/// </summary>
	public static RecoverPopup ShowRecoverPopup(MonsterBase monster, bool canUseSeed, bool autoRecover) {
		UserModel user = UserData.Instance.User;
		string action = (monster.RecoverStatus == RecoverType.Revive) ? "Revive" : "Recover";
		bool useSeed = canUseSeed && monster.seed_required > 0 && user.seed >= monster.seed_required;
		MonsterStats stats = monster as MonsterStats;
		string message = string.Format("{0} {1}?", action, stats != null ? stats.name : "this monster");
		RecoverPopup popup = Setup(message, user.crystal.ToString(),
		                           useSeed ? string.Format("{0} SEEDS", monster.seed_required) : string.Empty,
		                           string.Format("{0} CRYSTALS", monster.crystal_required),
		                           null, null, delegate(RecoverPopup me) { if (me.onCanel != null) me.onCanel(); });
		popup.monster = monster;
		popup.Show();
		return popup;
	}

	/// <summary>
	/// Only the buttons close it: a tap beside it would leave the caller waiting for an answer.
	/// </summary>
	public static RecoverPopup ShowReviveAll(string message, string button1Text, string button2Text,
	                                         OnButtonClick btn1Delegate, OnButtonClick btn2Delegate) {
		RecoverPopup popup = Setup(message, string.Empty, button1Text, button2Text, btn1Delegate, btn2Delegate, null);
		popup.hideOnTapBackground = false;
		popup.Show();
		return popup;
	}

	public void SetUpHandlers() {
		if (handlersSetUp) {
			return;
		}
		handlersSetUp = true;
		button1.Clicked += OnButton1Click;
		button2.Clicked += OnButton2Click;
		buttonClose.Clicked += OnButtonCloseClick;
	}

	private void OnButton1Click(UIBaseButton btn) {
		Choose(button1Click, closeOnBtn1Click);
	}

	private void OnButton2Click(UIBaseButton btn) {
		Choose(button2Click, closeOnBtn2Click);
	}

	private void OnButtonCloseClick(UIBaseButton btn) {
		Choose(buttonCloseClick, true);
	}

	/// <summary>
	/// A closing button's delegate runs in Close, after the hide animation; otherwise at once.
	/// </summary>
	private void Choose(OnButtonClick click, bool close) {
		if (!close) {
			if (click != null) {
				click(this);
			}
			return;
		}
		onClickedButton = click;
		Hide();
	}

	public override void Show() {
		SetUpHandlers();
		base.Show();
	}

	protected override void Close() {
		gameObject.SetActive(false);
		if (onClickedButton != null) {
			onClickedButton(this);
		}
		Destroy(gameObject);
	}
}
