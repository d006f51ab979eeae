/*
 * Shows a chosen opponent, with its lead monster and star rank, next to the player's six-slot PvP
 * team read from PvPState.pvpData.deck. ShowOpponentPopup is the entry point: it fills the
 * opponent, draws the team, clears the selection and selects slot 0. A stats panel follows the
 * selected slot and offers a recover action. The Locked flag stops tap-to-dismiss while that
 * request is pending. Update polls auto-recovery about once per second. Fight starts the match
 * through PvPState, and the hide handler attached on success then calls DoFight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System;

public class PvPOpponentPopup : GUIController
{
	/// <summary>
	/// Opponent chosen in ShowOpponentPopup; passed to StartFight.
	/// </summary>
	private int mOpponentIndex;

	// UI on model info click popup
	private int mSelectedMonster;

	// UI
	public List<UISprite>wgtStars;
	/// <summary>
	/// The opponent bar shows the opponent's name and the first monster's name, level and large
	/// avatar.
	/// </summary>
	public UILabel wgtBarOpponentName;
	public GameObject wgtOpponentMonsterAvatar;
	public UILabel wgtOpponentMonsterName;
	public UILabel wgtOpponentMonsterLevel;
	// UI on model info click popup
	public GameObject wgtPointing;
	/// <summary>
	/// The stats panel below shows values for the selected team slot.
	/// </summary>
	public UILabel wgtMonsterName;
	public GameObject wgtLeaderIcon;
	public GameObject wgtMonsterAvatar;
	public UILabel wgtHpText;
	public UILabel wgtSpText;
	public UILabel wgtAtk;
	public UILabel wgtMAtk;
	public UILabel wgtDef;
	public UILabel wgtMDef;
	public UILabel wgtLevel;
	public GameObject wgtBtnRecover;
	/// <summary>
	/// Team slots, read by index against the PvP deck; Awake and ShowMyTeam expect at least six
	/// entries.
	/// </summary>
	public List<GameObject> myTeam;

	public UIBaseButton buttonClose;
	public GameObject wgtBtnFight;


	/// <summary>
	/// Tracks whether the popup is meant to be visible; cleared by the hide paths.
	/// </summary>
	private bool _isShow = false;

	public bool IsShow {
		get {
			return _isShow;
		}
	}

	/// <summary>
	/// Attaches the recover button, each of the six team slots and the fight button.
	/// </summary>
	void Awake ()
	{
		// Event to model info click popup
		UIEventListener.Get (wgtBtnRecover).onClick += OnRecoverClick;
		for (int i=0; i<6; i++) {
			UIEventListener.Get (myTeam [i]).onClick += OnMonsterSelect;
		}
		UIEventListener.Get (wgtBtnFight).onClick += OnFight;
	}

	void Start ()
	{
		if (buttonClose != null) {
			buttonClose.Clicked += OnButtonCloseClicked;
		}
	}

	public UISprite[] stars;

	private RecoverPopup recoverPopup;

	bool isLocked = false;

	/// <summary>
	/// While locked, tapping the background does not hide the popup and the Popup itself is locked;
	/// OnSwipeUp is ignored too.
	/// </summary>
	public bool Locked {
		get {
			return isLocked;	
		}
		set {
			isLocked = value;
			Popup popup = gameObject.GetComponent<Popup> ();
			popup.hideOnTapBackground = !isLocked;
			popup.Locked = isLocked;
		}
	}

	float coolDownTime = 0;

	void Update ()
	{
		coolDownTime -= Time.fixedDeltaTime;
		if (coolDownTime < 0) {
			coolDownTime = 1;
			if (UpdateAutoRecover () > 0) {
				RefreshDeckInfo ();
			}
		}
	}

	/// <summary>
	/// Applies auto-recovery to every non-null PvP deck monster and counts those whose status stays
	/// above zero. With no PvP data the count is 0.
	/// </summary>
	public int UpdateAutoRecover ()
	{
		int activeCount = 0;
		if (PvPState.Instance.pvpData != null) {
			MonsterStats[] pvpDeck=null;
			pvpDeck = PvPState.Instance.pvpData.deck;

			if (pvpDeck != null) {
				foreach (MonsterStats monster in pvpDeck) {
					if (monster != null) {
						monster.UpdateAutoRecover ();
						if (monster.auto_recover_status > 0) {
							activeCount++;
						}
					}
				}
			}
		}
		return activeCount;
	}

	/// <summary>
	/// Redraws the selected monster's stats, then each slot's HP and SP bars. The icon is redrawn
	/// only for monsters whose auto-recovery status is 2. Assumes myTeam has a slot for every deck
	/// index.
	/// </summary>
	public void RefreshDeckInfo ()
	{
		UpdateSelectedMonsterInfo (mSelectedMonster);

		if (PvPState.Instance.pvpData.deck != null) {
			for (int i = 0, count = PvPState.Instance.pvpData.deck.Length; i < count; i++) {
				MonsterStats monster = PvPState.Instance.pvpData.deck [i];
				if (monster == null) {
					continue;
				}
				GameObject myTeamMonster = myTeam [i];
				if (myTeamMonster != null) {
					GameObject hp = myTeamMonster.transform.FindChild ("HP").gameObject;
					hp.GetComponent<UISlider> ().sliderValue = monster.HPPercent;

					hp = myTeamMonster.transform.FindChild ("SP").gameObject;
					hp.GetComponent<UISlider> ().sliderValue = monster.SPPercent;
					if (monster.auto_recover_status == 2) {
						hp = myTeamMonster.transform.FindChild ("Icon").gameObject;
						if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
							GUIHelper.SetUITexture (hp, monster.Icon, Vector3.one * 85, false, monster.IsDead);
						} else {
							GUIHelper.SetTexture (hp, "Monster_HeadShot", monster.ResourceId, SetTexture.HeadShotPlaceHolder, monster.IsDead);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The only place that calls Show or Hide on the Popup component.
	/// </summary>
	private void internalShow (bool show)
	{
		_isShow = show;
		Popup popup = gameObject.GetComponent<Popup> ();
		if (show) {
			popup.Show ();
		} else {
			popup.Hide (null);			
		}
	}

	public void HidePopup ()
	{
		_isShow = false;
		internalShow (false);
	}

	/// <summary>
	/// Resets the selection to -1 before selecting slot 0, so UpdateSelectedMonsterInfo moves the
	/// marker and no stale slot is lowered.
	/// </summary>
	public void ShowOpponentPopup (int opponent_index)
	{
		_isShow = true;
		ShowOpponentInfo (opponent_index);
		ShowMyTeam ();
		mSelectedMonster = -1;
		UpdateSelectedMonsterInfo (0);
		internalShow (true);
	}

	public void ShowOpponentInfo (int opponent_index)
	{
		mOpponentIndex = opponent_index;
		PvPOpponentModel opponent = PvPState.Instance.pvpData.opponents [opponent_index];
		wgtBarOpponentName.text = opponent.name;

		// The first monster in the opponent's list stands for the opponent in the bar.
		PvPOpponentMonster monster = opponent.monsters [0];
		wgtOpponentMonsterName.text = monster.name;
		wgtOpponentMonsterLevel.text = "" + monster.level;
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			GUIHelper.SetUITexture (wgtOpponentMonsterAvatar, monster.LargeIcon, Vector3.one * 600, false, false);
		} else {
			SetTexture setTexture = GUIHelper.SetTexture (wgtOpponentMonsterAvatar, "Monster", monster.ResourceId, SetTexture.MonsterPlaceHolder);
			setTexture.SetSize (Vector3.one * 600);
		}


		// Opponent index 0–1 gives one star, 2–3 two stars, 4 or more three stars.
		int rank = opponent_index / 2;
		for (int i = 0; i < 3; i++) {
			wgtStars [i].spriteName = i > rank ? "star_no" : "star_yes";
		}
	}

	public void ShowMyTeam ()
	{
		// A slot is shown only when the deck has a non-null monster at that index; otherwise it is
		// hidden.
		for (int i = 0; i < 6; i++) {
			Transform _icon = myTeam [i].transform.FindChild ("Icon");
			Transform _hp = myTeam [i].transform.FindChild ("HP");
			Transform _sp = myTeam [i].transform.FindChild ("SP");

			if (i < PvPState.Instance.pvpData.deck.Length) {
				MonsterStats monster = PvPState.Instance.pvpData.deck [i];
				if (monster != null) {
					myTeam [i].SetActive (true);

					if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
						// The icon loads asynchronously; the callback captures this slot's icon
						// and monster and draws dead monsters in greyscale.
						ResourceManager.Load<Texture2D> (monster.Icon, DevelopmentSettings.GetDefaultResourcePath ("icon"), delegate(string url, object data) {
						if(data!=null){
							Texture2D texture=data as Texture2D;
							if(monster.IsDead){
								_icon.GetComponent<UITexture>().shader = GUIHelper.GetGreyScaleShader();
							} else {
								_icon.GetComponent<UITexture>().shader = GUIHelper.GetTransparentColorShader();
							}
							_icon.GetComponent<UITexture>().mainTexture =texture;
						}
					});
					} else {
						GUIHelper.SetTexture (_icon.gameObject, "Monster_HeadShot", monster.ResourceId, SetTexture.HeadShotPlaceHolder, monster.IsDead);
					}

					_hp.gameObject.SetActive (true);
					_hp.GetComponent<UISlider> ().sliderValue = monster.HPPercent;

					_sp.gameObject.SetActive (true);
					_sp.GetComponent<UISlider> ().sliderValue = monster.SPPercent;
					continue;
				}
			}
			myTeam [i].SetActive (false);
		}
	}

	public void UpdateSelectedMonsterInfo (int monster_index)
	{
		// An out-of-range index, including -1 from an unmatched slot, or an empty slot leaves the
		// panel unchanged.
		if (monster_index < 0 || monster_index >= PvPState.Instance.pvpData.deck.Length) {
			return;
		}
		MonsterStats stat = PvPState.Instance.pvpData.deck [monster_index];
		if (stat == null) {
			return;
		}
		// Drops the old slot back to y 0, lowers the new one to y -5, and aligns the pointer's x
		// with the new slot.
		if (monster_index != mSelectedMonster) {
			Vector3 localPosition;
			if (mSelectedMonster >= 0) {
				GameObject oldObj = myTeam [mSelectedMonster];
				localPosition = oldObj.transform.localPosition;
				localPosition.y = 0;
				oldObj.transform.localPosition = localPosition;
			}

			GameObject newObj = myTeam [monster_index];
			localPosition = newObj.transform.localPosition;
			localPosition.y = -5;
			newObj.transform.localPosition = localPosition;

			float posX = localPosition.x;

			localPosition = wgtPointing.transform.localPosition;
			localPosition.x = posX;
			wgtPointing.transform.localPosition = localPosition;
			mSelectedMonster = monster_index;
		}

		wgtHpText.text = string.Format ("{0}/{1}", stat.current_hp, stat.hp);
		wgtSpText.text = string.Format ("{0}/{1}", stat.current_sp, stat.sp);
		wgtAtk.text = stat.attack.ToString ();
		wgtMAtk.text = stat.magic_attack.ToString ();
		wgtDef.text = stat.defense.ToString ();
		wgtMDef.text = stat.magic_defense.ToString ();

		wgtLevel.text = stat.level.ToString ();
		wgtMonsterName.text = stat.name.ToUpper ();
		wgtLeaderIcon.SetActive (stat.is_leader == 1);
		// Recover is enabled only when the monster needs recovery, and its label reads REVIVE or
		// RECOVER by recovery type.
		GUIHelper.EnableWidgetButton (wgtBtnRecover.gameObject, stat.RecoverStatus != RecoverType.None, false);

		Transform recoverText = wgtBtnRecover.transform.FindChild ("Recover");
		if (recoverText != null) {
			UILabel lblRecover = recoverText.GetComponent<UILabel> ();
			if (lblRecover != null) {
				lblRecover.text = stat.RecoverStatus == RecoverType.Revive ? "REVIVE" : "RECOVER";
			}
		}
		if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
			GUIHelper.SetUITexture (wgtMonsterAvatar, stat.LargeIcon, Vector3.one * 256, false, stat.IsDead);
		} else {
			SetTexture setTexture = GUIHelper.SetTexture (wgtMonsterAvatar, "Monster", stat.ResourceId, SetTexture.MonsterPlaceHolder, stat.IsDead);
			setTexture.SetSize (Vector3.one * 256);
		}

		GUIHelper.SetMonsterRarity (stars, stat.rarity);
	}

	/// <summary>
	/// Redraws only one slot's bars and icon after a recover.
	/// </summary>
	public void UpdateMonsterRecover (int monster_index)
	{
		if (monster_index < 0 || monster_index >= PvPState.Instance.pvpData.deck.Length) {
			return;
		}
		MonsterStats stat = PvPState.Instance.pvpData.deck [monster_index];
		if (stat == null) {
			return;
		}
		GameObject myTeamMonster = myTeam [monster_index];
		if (myTeamMonster != null) {
			GameObject hp = myTeamMonster.transform.FindChild ("HP").gameObject;
			hp.GetComponent<UISlider> ().sliderValue = stat.HPPercent;

			hp = myTeamMonster.transform.FindChild ("SP").gameObject;
			hp.GetComponent<UISlider> ().sliderValue = stat.SPPercent;
			
			if (DevelopmentSettings.USE_LOCAL_RESOURCE) {
				GUIHelper.SetUITexture (myTeamMonster, stat.Icon, Vector3.one * 85, true, stat.IsDead);
			} else {
				UITexture texture = myTeamMonster.GetComponentInChildren<UITexture> ();
				SetTexture setTexture = GUIHelper.SetTexture (texture.gameObject, "Monster_HeadShot", stat.ResourceId, SetTexture.HeadShotPlaceHolder, stat.IsDead);
				setTexture.SetSize (Vector3.one * 85);
			}
		}
	}

	/// <summary>
	/// Runs on hide after a successful fight request, so the fight begins only once the popup has
	/// closed; it detaches itself so later hides don't fire it.
	/// </summary>
	void OnHidePopup (Popup p)
	{
		_isShow = false;
		PvPState.Instance.DoFight ();
		p.OnHide -= OnHidePopup;		
	}

	/// <summary>
	/// Detaches itself after a swipe-hide so the handler runs once.
	/// </summary>
	void OnHidePopupSwipe (Popup p)
	{
		_isShow = false;
		p.OnHide -= OnHidePopupSwipe;
	}

	void OnButtonCloseClicked (UIBaseButton button)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		internalShow (false);
	}

	void OnFinishCloseAnimation (UITweener tw)
	{
		gameObject.SetActive (false);
	}

	void OnRecoverClick (GameObject go)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		if (mSelectedMonster >= 0 && mSelectedMonster < PvPState.Instance.pvpData.deck.Length) {
			MonsterStats stat = PvPState.Instance.pvpData.deck [mSelectedMonster];
			bool doAction = true;
			bool addCancelButton = true;
			//SHOW RECOVER POPUP
			Locked = true;
			// All three callbacks unlock the popup. On success the server's HP and SP are copied
			// into the deck entry, the slot, the stats panel and the battle page's team are
			// redrawn, and the recover is logged.
			UserData.Instance.RecoverMonster (stat, delegate(object data) {
				Locked = false;
				RecoverModel m = data as RecoverModel;							
				MonsterStats monster = PvPState.Instance.pvpData.deck [mSelectedMonster];
				monster.current_hp = m.current_hp;
				monster.current_sp = m.current_sp;
				UpdateMonsterRecover (mSelectedMonster);
				UpdateSelectedMonsterInfo (mSelectedMonster);
				PvPBattlePage pvpBattlePage = ViewsManager.Instance.GetController<PvPBattlePage> ();
				pvpBattlePage.UpdateMyTeamMonsters ();
				Dictionary<string, object> parameters2 = new Dictionary<string, object> ();
				parameters2.Add ("arena_id", PvPState.Instance.arena_id);
				parameters2.Add ("crystal", m.crystal);
				parameters2.Add ("seed", m.seed);
				TrackEvent.Intance.LogEvent ("fright_club_recover", AnalyticPositionConstant.FRIGHT_CLUB_RECOVER, parameters2);
			}, delegate(object error) {
				Locked = false;
				MessageBox.Show ("Oops!", LocalizationText.GetText ("NOT_WORK"), "OK");
			}, delegate() {
				Locked = false;
			}, addCancelButton, doAction);
		}
	}

	void OnMonsterSelect (GameObject go)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		// A tap on an object outside myTeam gives -1, which UpdateSelectedMonsterInfo ignores.
		int position = myTeam.FindIndex (delegate(GameObject obj) {
			return obj == go;
		});
		UpdateSelectedMonsterInfo (position);
	}

	public void OnSwipeUp ()
	{
		if (!isLocked) {
			Popup p = gameObject.GetComponent<Popup> ();
			p.OnHide += OnHidePopupSwipe;
			internalShow (false);
		}
	}

	public void OnFight (GameObject go)
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false);
		// Null slots are skipped, so an empty or all-null deck also counts as all dead and blocks
		// the fight.
		bool allDead = true;
		foreach (MonsterStats stat in PvPState.Instance.pvpData.deck) {
			if ((stat != null) && (!stat.IsDead)) {

				allDead = false;
				break;
			}
		}

		if (allDead) {
			string message = LocalizationText.GetText ("MAZE_ALL_MONSTER_DEAD");
			MessageBox.Show ("Ouch!", message, "OK", null, true);
			return;
		}
		
		ViewsManager.Instance.ShowLoadingSpiner (true, true);
		PvPState.Instance.StartFight (mOpponentIndex, delegate() {
			ViewsManager.Instance.HideLoadingSpiner ();
			Popup p = gameObject.GetComponent<Popup> ();
			p.OnHide += OnHidePopup;
			internalShow (false);
		}, delegate(object response) {
			ViewsManager.Instance.HideLoadingSpiner ();
			ApiError error = response as ApiError;
			if (error != null) {
				// Production shows only the server message; other modes prepend the error code.
				string message = (int)DevelopmentSettings.mode == (int)DevelopmentSettings.Mode.PRODUCTION ? error.message : "Error Code: " + error.code + "\n" + error.message;
				MessageBox.Show ("Oops!", message, "OK", null, false, delegate() {
					Popup popup = gameObject.GetComponent<Popup> ();
					// Clearing OnHide before hiding keeps DoFight from running after a failed
					// start.
					popup.OnHide = null;
					HidePopup ();
					PvPBattlePage pvpBattlePage = ViewsManager.Instance.GetController<PvPBattlePage> ();
					pvpBattlePage.onHideBattlePage ();
				});
			}
		});
	}
}
