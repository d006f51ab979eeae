using UnityEngine;

/// <summary>
/// The pumpkin patch's garden page: reads the garden from `/garden` into the user's data and lays
/// its pumpkins out on the grid, one cell a pumpkin.
/// </summary>
public class GardenController : MonoBehaviour
{
	public GridOfPumpkin gridOfPumpkin;
	public GameObject pfPumpkinItem;

	/// <summary>
	/// Whether the next load grows the pumpkins in (each scales up from nothing). The diary turns
	/// it off when it hands back to the garden.
	/// </summary>
	public bool isPlayGrowAnimation = true;

	public void GetDataFromServer()
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiGarden, string.Empty, (error) =>
		{
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError, () => GetDataFromServer());
		}, (response) =>
		{
			UserData.Instance.User.pumpkinGarden = response as PumpkinGarden;
			ShowPumpkins();
			ViewsManager.Instance.HideLoadingSpiner();
		});
	}

	/// <summary>
	/// Each pumpkin's sprite is named after its pumpkin_id, as in the diary.
	/// </summary>
	private void ShowPumpkins()
	{
		gridOfPumpkin.Clear();
		PumpkinItem[] pumpkins = UserData.Instance.User.pumpkinGarden.pumpkins;
		if (pumpkins == null)
			return;
		for (int i = 0; i < pumpkins.Length; i++)
		{
			GameObject item = (GameObject)Instantiate(pfPumpkinItem);
			item.GetComponent<PumpkinListItem>().pumpkinItem = pumpkins[i];
			item.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().spriteName = pumpkins[i].pumpkin_id.ToString();
			gridOfPumpkin.AddChild(item, i);
			if (isPlayGrowAnimation)
			{
				item.transform.localScale = Vector3.zero;
				TweenScale.Begin(item, 0.5f, Vector3.one);
			}
		}
	}
}
