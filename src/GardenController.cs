using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pumpkin patch's garden page: reads the garden from `/garden` into the user's data, shows the
/// balances and the time the crop still needs, and lays the ripe pumpkins out on the grid, one cell a
/// pumpkin. Grow plants a 1 or 8 hour crop (`/garden_grow`); with a crop still in the patch a hold-up
/// warning comes first and going on throws it away (`/reset_garden`). Tapping a pumpkin picks it
/// (`/garden_collect`) and shows what was inside.
/// </summary>
public class GardenController : MonoBehaviour
{
	public GridOfPumpkin gridOfPumpkin;
	public GameObject pfPumpkinItem;
	public GameObject btnGrow;
	public UILabel lblSeed;
	public UILabel lblCrystal;
	public UILabel lblRemaining;

	/// <summary>
	/// Whether the next load grows the pumpkins in (each scales up from nothing). The diary turns
	/// it off when it hands back to the garden.
	/// </summary>
	public bool isPlayGrowAnimation = true;

	/// <summary>
	/// Seconds the crop still needs, counted each frame from its end time; at 0 the garden is read
	/// again to show the ripe pumpkins.
	/// </summary>
	private float remaining;
	private float endTime;

	private void Start()
	{
		UIEventListener.Get(btnGrow).onClick = OnClickGrow;

		GrowGardenPopup grow = ViewsManager.Instance.GetController<GrowGardenPopup>(GUIController.GUIType.POPUP);
		UIEventListener.Get(grow.oneHourButton).onClick = (go) => Grow(1);
		UIEventListener.Get(grow.eightHourButton).onClick = (go) => Grow(8);
		grow.btnCloseClick = (go) => grow.gameObject.SetActive(false);

		HoldupPopup holdup = ViewsManager.Instance.GetController<HoldupPopup>(GUIController.GUIType.POPUP);
		UIEventListener.Get(holdup.cancelHoldupButton).onClick = (go) => holdup.gameObject.SetActive(false);
		UIEventListener.Get(holdup.continueHoldUpButton).onClick = OnContinueHoldup;
	}

	private void Update()
	{
		if (remaining <= 0)
			return;
		remaining = endTime - Time.realtimeSinceStartup;
		ShowRemaining();
		if (remaining <= 0)
		{
			isPlayGrowAnimation = true;
			GetDataFromServer();
		}
	}

	public void GetDataFromServer()
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiGarden, string.Empty, (error) =>
		{
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError, () => GetDataFromServer());
		}, OnGarden);
	}

	/// <summary>
	/// Every garden call answers the whole garden: it is kept in the user's data and shown.
	/// </summary>
	private void OnGarden(object response)
	{
		PumpkinGarden garden = response as PumpkinGarden;
		UserData.Instance.User.pumpkinGarden = garden;
		SyncUser(garden);
		lblSeed.text = garden.seed.ToString();
		lblCrystal.text = garden.crystal.ToString();
		remaining = garden.remaining;
		endTime = Time.realtimeSinceStartup + remaining;
		ShowRemaining();
		ShowPumpkins();
		ViewsManager.Instance.HideLoadingSpiner();
	}

	/// <summary>
	/// The balances follow the garden, and so does the user's pumpkin status that the home screen's
	/// growth bar reads: the crop was planted hours * 3600 - remaining seconds before this answer's
	/// server time.
	/// </summary>
	private void SyncUser(PumpkinGarden garden)
	{
		UserModel user = UserData.Instance.User;
		user.seed = garden.seed;
		user.crystal = garden.crystal;
		user.pumpkin = new UserModel.PumpkinStatus();
		user.pumpkin.hours = garden.hours;
		user.pumpkin.start_date = (int)(ServerApi.Instance.ServerTime - (garden.hours * 3600 - garden.remaining));
		user.pumpkin.CalculatePumpkinProgress();
	}

	private void ShowRemaining()
	{
		int seconds = Mathf.CeilToInt(Mathf.Max(0, remaining));
		lblRemaining.text = seconds > 0 ? string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds / 60 % 60, seconds % 60) : string.Empty;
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
			PumpkinListItem listItem = item.GetComponent<PumpkinListItem>();
			listItem.pumpkinItem = pumpkins[i];
			listItem.OnPumpkinItemClick = OnClickPumpkin;
			item.transform.FindChild("Sprite Pumpkin").gameObject.GetComponent<UISprite>().spriteName = pumpkins[i].pumpkin_id.ToString();
			gridOfPumpkin.AddChild(item, pumpkins[i].order);
			if (isPlayGrowAnimation)
			{
				item.transform.localScale = Vector3.zero;
				TweenScale.Begin(item, 0.5f, Vector3.one);
			}
		}
	}

	/// <summary>
	/// Planting throws away a crop still in the patch (hours above 0 until its last pumpkin is
	/// picked), so that case asks first.
	/// </summary>
	private void OnClickGrow(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		if (UserData.Instance.User.pumpkinGarden.hours > 0)
			ViewsManager.Instance.GetController<HoldupPopup>(GUIController.GUIType.POPUP).gameObject.SetActive(true);
		else
			ViewsManager.Instance.GetController<GrowGardenPopup>(GUIController.GUIType.POPUP).gameObject.SetActive(true);
	}

	private void OnContinueHoldup(GameObject go)
	{
		ViewsManager.Instance.GetController<HoldupPopup>(GUIController.GUIType.POPUP).gameObject.SetActive(false);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiResetGarden, string.Empty, (error) =>
		{
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnContinueHoldup(go));
		}, (response) =>
		{
			OnGarden(response);
			ViewsManager.Instance.GetController<GrowGardenPopup>(GUIController.GUIType.POPUP).gameObject.SetActive(true);
		});
	}

	private void Grow(int hours)
	{
		ViewsManager.Instance.GetController<GrowGardenPopup>(GUIController.GUIType.POPUP).gameObject.SetActive(false);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ApiPumpkinGarden api = new ApiPumpkinGarden();
		api.time = hours;
		ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiGardenGrow, api.ToString(), (error) =>
		{
			ViewsManager.Instance.HideLoadingSpiner();
			if ((error as ApiError).message == "NOT_ENOUGH_SEED")
				MessageBox.Show("Error", LocalizationText.GetText("NOT_ENOUGH_SEED"), "OK", null, true, delegate { }, delegate { }, delegate { });
			else
				ViewsManager.Instance.ShowApiError(error as ApiError, () => Grow(hours));
		}, (response) =>
		{
			OnGarden(response);
			TrackEvent.Intance.LogEvent(AnalyticEventName.PUMPKIN_PATCH_PLANT, AnalyticPositionConstant.PUMPKIN_PATCH_PLANT);
		});
	}

	/// <summary>
	/// The pumpkin is sent by its cell (order). A monster inside joins the user's roster as the
	/// garden listed it.
	/// </summary>
	private void OnClickPumpkin(GameObject go)
	{
		PumpkinItem pumpkin = go.GetComponent<PumpkinListItem>().pumpkinItem;
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ApiPumpkinGarden api = new ApiPumpkinGarden();
		api.pumpkins = new List<int> { pumpkin.order };
		ServerApi.Instance.ReadObject<ServerApiResponse<PumpkinGarden>, PumpkinGarden>(ApiPumpkinGarden.ApiGardenCollect, api.ToString(), (error) =>
		{
			ViewsManager.Instance.HideLoadingSpiner();
			ViewsManager.Instance.ShowApiError(error as ApiError, () => OnClickPumpkin(go));
		}, (response) =>
		{
			if (pumpkin.type == (int)DungeonResultPumpkinType.Monster)
				UserData.Instance.User.monsters.Add(pumpkin.monster);
			isPlayGrowAnimation = false;
			OnGarden(response);
			ShowReward(pumpkin);
			TrackEvent.Intance.LogEvent(AnalyticEventName.PUMPKIN_PATCH_COLLECT, AnalyticPositionConstant.PUMPKIN_PATCH_COLLECT);
		});
	}

	/// <summary>
	/// Seeds and crystals are told in a box, a monster in the new-monster popup.
	/// </summary>
	private void ShowReward(PumpkinItem pumpkin)
	{
		if (pumpkin.type == (int)DungeonResultPumpkinType.Monster)
		{
			NewMonsterPopup popup = ViewsManager.Instance.GetController<NewMonsterPopup>(GUIController.GUIType.NONE);
			popup.lblMonsterName.text = pumpkin.monster.name;
			popup.lblLV.text = pumpkin.monster.level.ToString();
			popup.lblHP.text = pumpkin.monster.hp.ToString();
			popup.lblSP.text = pumpkin.monster.sp.ToString();
			popup.lblAttack.text = pumpkin.monster.attack.ToString();
			popup.lblDefense.text = pumpkin.monster.defense.ToString();
			popup.lblMagicAttack.text = pumpkin.monster.magic_attack.ToString();
			popup.lblMagicDefense.text = pumpkin.monster.magic_defense.ToString();
			UIEventListener.Get(popup.closeNewMonsterButton).onClick = (go) => popup.gameObject.SetActive(false);
			popup.gameObject.SetActive(true);
			return;
		}
		string reward = pumpkin.number + (pumpkin.type == (int)DungeonResultPumpkinType.Seed ? " Seeds!" : " Crystals!");
		MessageBox.Show("REWARDS", "[fde29d]You just got[-]\n[d49418]" + reward + "[-]", null, "COOL!", true, delegate { }, delegate { }, delegate { }, "icon_rewards");
	}
}
