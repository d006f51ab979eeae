using System;

/// <summary>
/// The bank, where crystals are bought. Its screen is wired by the screen's own work; until then it shows none.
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
		ViewsManager.Instance.HideLoadingSpiner();
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return null;
	}
}
