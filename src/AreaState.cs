using System;

/// <summary>
/// The area map, where an area is chosen; the stage map goes back to it. Its screen (AreaController) is wired by the screen's own work; until then it shows none.
/// </summary>
public class AreaState : BaseState
{
	private static AreaState _instance;
	public static AreaState instance {
		get {
			if (_instance == null) {
				_instance = new AreaState();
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
