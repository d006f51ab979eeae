/// <summary>
/// The lodge's news pages. The screen loads its pages and read flags itself when it starts.
/// </summary>
public class NewsState : BaseState
{
	private static NewsState _instance;
	public static NewsState Instance {
		get {
			if (_instance == null) {
				_instance = new NewsState();
			}
			return _instance;
		}
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<NewsController>();
	}
}
