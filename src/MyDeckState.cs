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
