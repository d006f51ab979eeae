using System;

/// <summary>
/// The cafe: friends and invitations. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class CafeState : BaseState
{
	private static CafeState _instance;
	public static CafeState Instance {
		get {
			if (_instance == null) {
				_instance = new CafeState();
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
