using System;

/// <summary>
/// The farmer's market, from the home screen's market button. The screen loads its offers itself
/// when it starts.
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
		onCompleted(true);
	}

	public override GUIController getController()
	{
		return ViewsManager.Instance.GetController<FarmerMarketController>();
	}
}
