using System.Collections;
using UnityEngine;

/// <summary>
/// The pumpkin patch screen (prefab PrefabPumpkin): the garden page, where pumpkins are grown and
/// picked, and the diary page of the kinds picked so far. It opens on the garden; the diary button
/// crosses to the diary under the pumpkin transition, and the diary's own back button crosses back.
/// </summary>
public class PumpkinController : GUIController
{
	public GardenController garden;
	public DiaryController diary;
	public GameObject btnDiary;
	public GameObject btnHome;

	private void Awake()
	{
		diary.gardenPage = garden.gameObject;
		// The diary reads the garden when it starts, so it waits, off, until the garden is loaded.
		diary.gameObject.SetActive(false);
	}

	private void Start()
	{
		UIEventListener.Get(btnDiary).onClick = OnClickDiary;
		UIEventListener.Get(btnHome).onClick = OnClickHome;
		TrackEvent.Intance.LogEvent(AnalyticEventName.PUMPKIN_PATCH, AnalyticPositionConstant.PUMPKIN_PATCH);
	}

	/// <summary>
	/// Shows the garden page and reads the garden, its pumpkins growing in.
	/// </summary>
	public void ShowGarden()
	{
		diary.gameObject.SetActive(false);
		garden.gameObject.SetActive(true);
		garden.isPlayGrowAnimation = true;
		garden.GetDataFromServer();
	}

	private void OnClickDiary(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		PumpkinTransition trans = ViewsManager.Instance.GetController<PumpkinTransition>(GUIController.GUIType.NONE);
		trans.gameObject.SetActive(true);
		trans.transitionScene.GetComponent<PumpkinTransitionScene>().Transition();
		StartCoroutine(OpenDiary());
	}

	/// <summary>
	/// The pages swap once the transition has faded in (0.2 s), as on the diary's way back.
	/// </summary>
	private IEnumerator OpenDiary()
	{
		yield return new WaitForSeconds(0.2f);
		garden.gameObject.SetActive(false);
		diary.gameObject.SetActive(true);
	}

	private void OnClickHome(GameObject go)
	{
		SoundManager.Instance.Play(SoundManager.Instance.ButtonTap);
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		State.setState(MainMenuState.Instance);
	}
}
