using System;

/// <summary>
/// The team editor. Its screen reads the user's decks as it starts.
/// </summary>
public class MyDeckState : BaseState
{
	private static MyDeckState _instance;
	public static MyDeckState Instance {
		get {
			if (_instance == null) {
				_instance = new MyDeckState();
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

	public override bool cleanup()
	{
		((MyDeckController)getController()).CleanUp();
		return true;
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<MyDeckController>();
	}
}
