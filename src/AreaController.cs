using UnityEngine;

/// <summary>
/// The area map (prefab AdvAreaMap): one tile an area, the child of areaContainer named "Area" and
/// the area's id, shown by its AreaDisplay; an open tile leads to that area's stage map, the back
/// button to the home village.
/// </summary>
public class AreaController : GUIController
{
	public GameObject areaContainer;
	public GameObject backButton;

	/// <summary>
	/// Shows the areas of the answer on their tiles; areas the map has no tile for are left out.
	/// </summary>
	public void Display(AreaResponse response)
	{
		UIEventListener.Get(backButton).onClick = OnBack;
		if (response == null || response.areas == null) return;
		foreach (Area area in response.areas)
		{
			Transform tile = areaContainer.transform.FindChild("Area" + area.area_id);
			if (tile == null) continue;
			AreaDisplay display = tile.GetComponent<AreaDisplay>();
			display.onAreaClick = OnAreaClick;
			display.UpdateDisplay(area);
		}
	}

	private void OnAreaClick(GameObject go)
	{
		AreaDisplay display = go.transform.parent.GetComponent<AreaDisplay>();
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		StageState.instance.areaId = display.areaInfo.area_id;
		EventManager.Instance.UpdateCurrentAreaId(display.areaInfo.area_id);
		State.setState(StageState.instance);
	}

	private void OnBack(GameObject go)
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(MainMenuState.Instance);
	}
}
