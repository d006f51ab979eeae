using System;

/// <summary>
/// The farmer's market. Its screen is wired by the screen's own work; until then it shows none.
/// </summary>
public class FarmerMarketState : BaseState
{
	private static FarmerMarketState _instance;
	public static FarmerMarketState Instance {
		get {
			if (_instance == null) {
				_instance = new FarmerMarketState();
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
