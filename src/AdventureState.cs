using System;

/// <summary>
/// The adventure: the area map, entered from the home menu. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class AdventureState : BaseState
{
	private static AdventureState _instance;
	public static AdventureState instance {
		get {
			if (_instance == null) {
				_instance = new AdventureState();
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
