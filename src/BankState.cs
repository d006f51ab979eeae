using System;

/// <summary>
/// The bank, where crystals are bought, from the home screen and the market's "Get more". The
/// screen's purchase panel loads the packages itself when it starts.
/// </summary>
public class BankState : BaseState
{
	private static BankState _instance;
	public static BankState Instance {
		get {
			if (_instance == null) {
				_instance = new BankState();
			}
			return _instance;
		}
	}

	public override void setup(Action<bool> onCompleted, object data = null)
	{
		ViewsManager.Instance.ChangeView(this);
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<BankController>();
	}
}
