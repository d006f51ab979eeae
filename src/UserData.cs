/*
 * Session-wide singleton that holds the fetched user model and runs the user's server requests:
 * loading and creating the user, recovering or reviving monsters, switching decks and marking
 * tutorial steps. Each request goes through ServerApi.Instance.ReadObject with a failure callback
 * and a success callback, and most show the loading spinner first. RecoverMonster,
 * ReviveAllMonster and SetDeck save the view overlay state before their request and restore it in
 * their callbacks. User stays null until InitUserData or FetchUserData succeeds, so the deck,
 * recover and tutorial members need one of those first. The registration stage lives apart in
 * PlayerPrefs and survives Cleanup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserData {
	public const string APPLICATION_VERSION = "0.0.1";

	/// <summary>
	/// PlayerPrefs key under which CurrentUserStatus stores the enum as an int.
	/// </summary>
	private const string kUserStatus = "UserStatus";
	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads as Unknown. The
	/// setter calls Save at once, so the new stage is written immediately rather than on quit.
	/// </summary>
	public UserData.UserStatus CurrentUserStatus {
		get {  return (UserData.UserStatus)PlayerPrefs.GetInt( kUserStatus ); }
		set {
			PlayerPrefs.SetInt( kUserStatus, (int)value );
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Unknown must stay 0 to match that default. InitUserData sets Initizaled and RegisterUser
	/// sets Registered, each only on success.
	/// </summary>
	public enum UserStatus
	{
		Unknown = 0,
		Initizaled, 
		Registered,
	}

	/// <summary>
	/// Created lazily by Instance and dropped by Cleanup.
	/// </summary>
	static UserData _instance;

	/// <summary>
	/// Assigned only in the success callbacks of FetchUserData and InitUserData; RegisterUser
	/// leaves it unchanged.
	/// </summary>
	private UserModel userData;
	public  UserModel User {
		get { return userData; }
	}

	public Announcement announcement;

	/// <summary>
	/// Holds the result of the last FetchUserData that finished. isFetching stays true while a
	/// connection or timeout retry prompt is open.
	/// </summary>
	public bool fetchSuccess;
	public bool isFetching;
	private Texture2D _monsterAvatar;
	public delegate void OnFinishFetch(bool success);
	public int currentStage = -1;

	private RecoverPopup _recoverPopup;

	/// <summary>
	/// Copied from the model after each successful fetch, once the listener has already run.
	/// </summary>
	public int numberFriendRequest;

	public UnlockedStatus unlockedStatus;

	public string currentAvatarUrl = string.Empty;

	/// <summary>
	/// When false, the GET MORE button of RecoverMonster's crystal-shortfall popup switches to
	/// BankState; when true, that button does nothing here.
	/// </summary>
	public bool USE_INGAME_BANKING = true;
	
	/// <summary>
	/// Builds the instance on first access. After Cleanup, the next access builds a new one whose
	/// User is null.
	/// </summary>
	public static UserData Instance {
		get {
			if (_instance == null) {
				_instance = new UserData();
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Posts to the announcement API. Success stores the response (null if it is not an
	/// Announcement) and calls listener(true); failure calls listener(false). Both paths call
	/// listener without a null check, so it must be set.
	/// </summary>
	public void FetchAnnouncement(OnFinishFetch listener) {
		ServerApi.Instance.ReadObject<ServerApiResponse<Announcement>, Announcement>(ApiAnnouncement.Api, 
		(object err) => {
			listener(false);
		}, (object response) => {
			announcement = response as Announcement;
			listener(true); 
		}, null, RequestType.POST);
	}

	/// <summary>
	/// Loads the user model. Connection and timeout errors show the API error with a retry that
	/// re-shows the spinner and calls this method again with the same listener, keeping isFetching
	/// true. Any other error clears both flags and reports false.
	/// </summary>
	public void FetchUserData(OnFinishFetch listener) {
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		isFetching = true;
		ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiCommon.User, 
		(object response) => {
				ApiError error = response as ApiError;
				if (error.code == (int)ApiError.ErrorCode.CONNECTION || error.code == (int)ApiError.ErrorCode.TIMEOUT)
				{
					ViewsManager.Instance.HideLoadingSpiner(false);
					ViewsManager.Instance.ShowApiError(error, () => {
						ViewsManager.Instance.ShowLoadingSpiner(true, true);
						FetchUserData(listener);
					});
				}
				else
				{
					isFetching = false;
					fetchSuccess = false;
					if (listener != null) listener(fetchSuccess);
				}
			// Runs in both error branches, after the retry prompt has been shown or the listener
			// has been called.
			Debug.LogWarning(response); 
		}, (object response) => { 
			userData = (UserModel)response;
            // Stamps the PvP block with the device's current local time, as converted by
            // Utility.ConvertToUnixTimestamp.
            userData.pvp.time = Utility.ConvertToUnixTimestamp( DateTime.Now );
			isFetching = false;
			fetchSuccess = true;

			// Pumpkin progress and auto-recover state are updated before the listener runs, so
			// listeners see them already synced.
			userData.pumpkin.CalculatePumpkinProgress();

			userData.SyncMonsterAutoRecover(userData.recover_monsters);

			// The listener runs before numberFriendRequest and the login bonus are handled, so it
			// still sees the previous friend request count.
			if (listener != null) listener(fetchSuccess);

			numberFriendRequest = userData.num_requested_friend;

			if (userData.login_bonus != null) {
				// loginBonusShowNext carries a pending bonus across fetches. While the current
				// state is Start, Adventure or MainMenu, the flag is set and the popup waits for a
				// later fetch made in another state.
				if (userData.login_bonus.show || UserModel.loginBonusShowNext) {
					if (State.currentState == StartState.instance || State.currentState == AdventureState.instance 
					    || State.currentState == MainMenuState.Instance) {
						UserModel.loginBonusShowNext = true;
						return;
					}

					// Cleared before scheduling, so a later fetch shows the popup again only if
					// the server's show flag is set.
					UserModel.loginBonusShowNext = false;

					// Opens the popup after the 2f wait, skipping it if a login bonus popup is
					// already showing by then.
					SimpleWaitAFrameThenCallback.instance.waitSomeTimeThenCallback(() => {
						if (LoginBonusController.IsShowing) {
							return;
						}

						LoginBonusController loginPopup = ViewsManager.Instance.GetController<LoginBonusController>(GUIController.GUIType.POPUP); 
						loginPopup.ShowRewards();
					}, 2f);

					
				}
			}
		}, null, RequestType.POST);
	}


	/// <summary>
	/// Creates the user on the server. Any failure hides the spinner and shows NOT_WORK, whose OK
	/// button retries with the same listener without limit. The listener is therefore only ever
	/// called, with true, after success.
	/// </summary>
	public void InitUserData(OnFinishFetch listener) {
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiSocial.InitUser, 
		(object response) => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			ApiError error = response as ApiError;
			MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK", null, false, () => {
				InitUserData(listener);
			});
		}, (object response) => { 
			ViewsManager.Instance.HideLoadingSpiner(false);
			UserData.Instance.CurrentUserStatus = UserData.UserStatus.Initizaled;
			userData = (UserModel)response;
			if (listener != null) listener(true);
		}, null, RequestType.POST);


	}

	/// <summary>
	/// Follows the same retry pattern as InitUserData. Success only advances the stored status to
	/// Registered and does not replace User.
	/// </summary>
	public void RegisterUser(OnFinishFetch listener) {
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		ServerApi.Instance.ReadObject<ServerApiResponse<UserModel>, UserModel>(ApiSocial.RegisterUser, 
		(object response) => {
			ViewsManager.Instance.HideLoadingSpiner(false);
			ApiError error = response as ApiError;
			MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK", null, false, () => {
				RegisterUser(listener);
			});
		}, (object response) => { 
			ViewsManager.Instance.HideLoadingSpiner(false);
			Instance.CurrentUserStatus = UserData.UserStatus.Registered;
			if (listener != null) listener(true);
		}, null, RequestType.POST);
		
	}

	public delegate void OnUpdateAvatarFinish(Texture2D avatarTexture);

	/// <summary>
	/// Asks the server for the monster's recovery cost, then either recovers it at once or lets the
	/// player pick how to pay. Failure restores the overlay and passes the error to failureHandler.
	/// A null response passes the string Unknown error instead.
	/// </summary>
	public void RecoverMonster(MonsterBase monster, HttpRequest.OnSuccess successHandler, 
		HttpRequest.OnFailure failureHandler, Popup.OnCancel cancelHandler = null, 
		bool canUseSeed = true, bool autoRecover = true)
	{
		// disable use seed if only crystal for monster death
		if(DevelopmentSettings.UseCrystalOnlyWhenMonsterDeath && monster.IsDead)
			canUseSeed = false;
		
		// Saved before the spinner appears, so each callback can return the view to this state
		// with RestoreOverlayState.
		ViewsManager.Instance.SaveOverlayState();
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		// The body is built by hand. For user_monster_id 42 it is {"user_monster_id":"42"} when
		// autoRecover is true, and {"user_monster_id":"42","auto_recover":0} when it is false.
		string data = "{\"user_monster_id\":\"" + monster.user_monster_id + "\"";
		
		if(!autoRecover)
			data += ",\"auto_recover\":0}";
		else
			data += "}";
		
		ServerApi.Instance.ReadObject<ServerApiResponse<MonsterBase>, MonsterBase>(ApiCommon.RecoverCostRequired, data,
		(object error) => {
			ViewsManager.Instance.RestoreOverlayState();
			if (failureHandler != null)
				failureHandler(error);
		},
		(object response) => {
			if (response != null) 
			{
				MonsterBase newMonster = response as MonsterBase;
				if (newMonster != null)
				{
					// The returned cost data is copied into both the user's records and the
					// caller's monster before ValidateRecover reads it.
					User.SyncMonsterAutoRecover(newMonster);
					monster.SyncAutoRecover(newMonster);
					monster.SyncRecoverCost(newMonster);
					
					ViewsManager.Instance.HideLoadingSpiner(false);
					// A positive count opens the choice popup, and zero recovers at once with cost
					// type 1. A negative count only restores the overlay.
					int count = Instance.User.ValidateRecover(newMonster, canUseSeed);
					if (count > 0) {
						// Button 1 sends cost type 2. Button 2 sends cost type 1 only if the user
						// has at least crystal_required crystals; otherwise it calls cancelHandler
						// and offers to get more.
						RecoverPopup.OnButtonClick b1ClickHandler =  delegate(RecoverPopup popup) { ExecRecover(popup.monster, 2, successHandler, failureHandler); };
						RecoverPopup.OnButtonClick b2ClickHandler =  delegate(RecoverPopup popup) {
							if (popup.monster.crystal_required > Instance.User.crystal) {
								if (cancelHandler != null) cancelHandler();
								
								// The third format argument names the action Recover or Revive
								// from the popup monster's RecoverStatus. The popup text is
								// captured so the follow-up RecoverPopup can reuse it.
								string recoverStatus = (popup.monster.RecoverStatus == RecoverType.Recover) ? "Recover" : "Revive";
								string message = popup.messageLabel.text;
								SmallPopup.Show(string.Format(LocalizationText.GetText("NEED_MORE_CRYSTAL"), Instance.User.crystal, popup.monster.crystal_required, recoverStatus), "Get more", "Later", delegate { 
									RecoverPopup.Show(message, Instance.User.crystal.ToString(), "GET MORE", "NOT NOW", delegate(RecoverPopup popup2)
                                              {
										if(!USE_INGAME_BANKING)
										{
											ViewsManager.Instance.ShowLoadingSpiner(true, true);
											State.setState(BankState.Instance);
										}
									}, delegate(RecoverPopup popup2) { }, delegate(RecoverPopup popup2) { }, true, true) ;
								}, delegate { });
							}else
								ExecRecover(popup.monster, 1, successHandler, failureHandler);
						};
						// Handlers are attached after the popup is created, and onCanel receives
						// cancelHandler unchanged.
						RecoverPopup popup3 = RecoverPopup.ShowRecoverPopup(monster, canUseSeed, autoRecover);
						popup3.onCanel = cancelHandler;
						popup3.button1Click = b1ClickHandler;
						popup3.button2Click = b2ClickHandler;
					}
					else if (count == 0) {
						ExecRecover(monster, 1, successHandler, failureHandler);
					}
				}
			}else{
				if (failureHandler != null)
					failureHandler("Unknown error");
			}

			// On the success path this runs right after the popup opens or ExecRecover sends its
			// request. ExecRecover restores the overlay again in its own callbacks.
			ViewsManager.Instance.RestoreOverlayState();
		}, RequestType.POST);
	}

	/// <summary>
	/// Sends the actual recover or revive request. type is the cost type chosen in RecoverMonster,
	/// and the recover-or-revive kind comes from monster.RecoverStatus.
	/// </summary>
	private void ExecRecover(MonsterBase monster, int type, HttpRequest.OnSuccess successHandler, HttpRequest.OnFailure failureHandler) {
		ViewsManager.Instance.ShowLoadingSpiner (true, true);
		Dictionary<string, string> postData = new Dictionary<string,string>();
		
		ApiRecoverPostData recoverData = new ApiRecoverPostData();
		recoverData.user_monster_id = monster.user_monster_id;
		recoverData.type = (int)monster.RecoverStatus;
		recoverData.recover_cost_type = type;
		
		ServerApi.Instance.ReadObject<ServerApiResponse<RecoverModel>, RecoverModel>(ApiCommon.MonsterRecoverRevive, 
		recoverData,
		(object f) => {
			// failureHandler runs only after the player dismisses the API error and the overlay
			// has been restored.
			ViewsManager.Instance.HideOverlayBackground(true);
			ViewsManager.Instance.ShowApiError(f as ApiError, 
			() => {
				ViewsManager.Instance.RestoreOverlayState(); 
				
				if(failureHandler != null)
					failureHandler(f);
			});
		},
		(object r) => {
			// Auto-recover stays off while the result is synced and successHandler runs, and is
			// switched back on only after successHandler returns.
			monster.EnableAutoRecover = false;
			// The sound is chosen before SyncRecover, so it reflects the monster's status from
			// before the result was applied.
			if(monster.RecoverStatus == RecoverType.Recover){
				SoundManager.Instance.Play("recover"); 
			}else{
				SoundManager.Instance.Play("revive"); 
			}
			RecoverModel recoverModel = r as RecoverModel;
			Instance.User.SyncRecover(monster, recoverModel);
			
			// The synced monster is then removed from the user's list of monsters awaiting
			// recovery.
			MonsterStats recoverMonster = User.FindRecoverMonster(monster.user_monster_id);
			User.RemoveRecoveredMonster(recoverMonster);
			ViewsManager.Instance.RestoreOverlayState();
			
			if(successHandler != null)
				successHandler(r);
	
			monster.EnableAutoRecover = true;
		}, RequestType.POST);
	}
	
	private void OnRecoverSuccess(object data) {
		
	}
	
	private void OnRecoverFailure(object error) {
		
	}

	/// <summary>
	/// Fetches the revive-all cost from the PvP or the normal endpoint and shows the confirmation.
	/// On failure, RETRY calls this again with isPvPBattle but without backFromBanking, so the
	/// retried call always shows the confirmation popup.
	/// </summary>
	public void ReviveAllMonster(Action<bool, MonsterStats[]> resultCallback, bool isPvPBattle = false, bool backFromBanking = false) {
		ViewsManager.Instance.SaveOverlayState();
		ViewsManager.Instance.ShowLoadingSpiner(true, true);

		ServerApi.Instance.ReadObject<ServerApiResponse<ReviveAllModel>, ReviveAllModel>(isPvPBattle ? ApiCommon.PvPReviveAllCostRequired : ApiCommon.ReviveAllCostRequired, string.Empty, 
		(object error) => {
			ViewsManager.Instance.RestoreOverlayState();
			ApiError err = error as ApiError;
			MessageBox.Show("Error", LocalizationText.GetText("CONNECTION_ERROR"), "RETRY", null, false, () => {
				ReviveAllMonster(resultCallback, isPvPBattle);
			});
		},
		(object response) => {
			ReviveAllModel reviveAllResult = response as ReviveAllModel;
			int totalPrice = reviveAllResult.crystal_required;
			int recoverPrice = reviveAllResult.crystal_required_per_monster;
			// recover_rate is cast to int to give the percentage shown in the message.
			int percentage = (int)reviveAllResult.recover_rate;
			// IsCompleteTutorial is true outside the tutorial, so isFree can only hold while the
			// tutorial runs, place 10 is not yet complete and recover_status is 0.
			bool isFree = reviveAllResult.recover_status == 0 && !Instance.IsCompleteTutorial(10);// tricky detect tutorial stage
			
			ViewsManager.Instance.HideLoadingSpiner(false);
			ShowReviveAllConfirmMessage(isFree, totalPrice, percentage, resultCallback, isPvPBattle, backFromBanking);
			
		}, RequestType.POST);
	}
	
	
	/// <summary>
	/// Builds the confirmation text and the reviveAll action. A free revive uses
	/// REVIVE_ALL_TUTORIAL with only the percentage and leaves the first button unlabelled. A paid
	/// revive uses REVIVE_ALL with current crystals, price and percentage, and labels the first
	/// button LODGE.
	/// </summary>
	private void ShowReviveAllConfirmMessage(bool isFree, int required, int percentage, Action<bool, MonsterStats[]> resultCallback, bool isPvPBattle = false, bool backFromBanking = false) {
		string message;
		string button1Label = string.Empty;
		if (isFree) {
			message = string.Format(LocalizationText.GetText("REVIVE_ALL_TUTORIAL"), percentage);
		}
		else {
			message = string.Format(LocalizationText.GetText("REVIVE_ALL"), Instance.User.crystal, required, percentage);
			button1Label = "LODGE";
		}
		
		Action reviveAll = delegate { 
			// Crystals are checked when the action runs, not when the message was built. For
			// example, 3 crystals against a price of 5 opens the shortfall popup. There, the
			// second handler of the popup opened by GET MORE restarts ReviveAllMonster with
			// backFromBanking true, and LODGE reports false with no monsters.
			if (!isFree && Instance.User.crystal < required) {
				SmallPopup.Show(string.Format(LocalizationText.GetText("REVIVEALL_BANK_NOTENOUGHT_1"), Instance.User.crystal, required), "GET MORE", "LODGE", delegate { 
					RecoverPopup.Show(string.Empty, Instance.User.crystal.ToString(), "GET MORE", "NOT NOW", delegate(RecoverPopup popup2) { //GET MORE
					}, delegate(RecoverPopup popup2) {
						ReviveAllMonster(resultCallback, isPvPBattle, true);
					}, delegate(RecoverPopup popup2) { }, true, true);
					
				}, delegate { resultCallback(false, null); });
			}
			else {
				ViewsManager.Instance.ShowLoadingSpiner(true, true);
				
				MonsterStats[] revivedMonsters = null;
				// The deck comes from PvPState in PvP and from the user otherwise. Null slots are
				// skipped, and each remaining monster's current hp, sp and id are sent.
				if (isPvPBattle)
					revivedMonsters = PvPState.Instance.pvpData.deck;
				else
					revivedMonsters = Instance.User.GetDeckMonsters();

				MonsterReviveAllModel reviveAllModel = new MonsterReviveAllModel();
				foreach (MonsterStats m in revivedMonsters) {
					if (m != null) {
						MonsterReviveModel modelRevive = new MonsterReviveModel();
						modelRevive.current_hp = m.current_hp;
						modelRevive.current_sp = m.current_sp;
						modelRevive.user_monster_id = m.user_monster_id;
						reviveAllModel.monsters.Add(modelRevive);
					}
				}

				// Everything is sent as a single form field named data, holding the string form of
				// the revive model.
				Dictionary<string, string> postData = new Dictionary<string, string>();
				//post monster current hp and sp
				postData.Add("data", reviveAllModel.ToString());
				ServerApi.Instance.ReadObject<ServerApiResponse<RecoverModel>, RecoverModel>(isPvPBattle ? ApiCommon.PvPReviveAllMonsters : ApiCommon.ReviveAllMonsters, 
				(object f) => {
					ViewsManager.Instance.RestoreOverlayState();
					ApiError error = f as ApiError;
					// On OK, the confirmation is shown again only while still in BattleState.
					// Anywhere else, resultCallback is never called for this attempt.
					MessageBox.Show("Error", LocalizationText.GetText("NOT_WORK"), "OK", null, false, () => {
							if (State.currentState == BattleState.instance) {
								ShowReviveAllConfirmMessage(isFree, required, percentage, resultCallback, isPvPBattle);
							}
					});
				},
				(object r) => {
					SoundManager.Instance.Play("revive"); 
					RecoverModel revive = r as RecoverModel;
					// User data is synced first. In PvP the PvP deck is synced as well and its
					// entries are returned; otherwise the user's deck is returned.
					Instance.User.SyncRevive(revive);
					ViewsManager.Instance.RestoreOverlayState();

					MonsterStats[] resultStatus = null;
					if (isPvPBattle) {
						PvPState.Instance.SyncReviveMonsters(revive.monsters);
						resultStatus = PvPState.Instance.pvpData.deck;
					} else {
						resultStatus = Instance.User.GetDeckMonsters();
					}

					// The resulting statuses are stored in BattleState before resultCallback
					// reports true with them.
					BattleState.instance.StoreMonsterStatus(resultStatus);

					resultCallback(true, resultStatus); 
				}, postData, RequestType.POST);
			}
		};

		// Coming back from banking skips the popup and runs the action straight away, including
		// its crystal check.
		if (backFromBanking) {
			reviveAll();
		}
		else {
			// The first button reports false with no monsters, and the REVIVE button runs the
			// action.
			RecoverPopup popup = RecoverPopup.ShowReviveAll(message, button1Label, "REVIVE", delegate(RecoverPopup me) {
				resultCallback(false, null);
			}, delegate(RecoverPopup me) {
				reviveAll();
			});
		}
	}



	/// <summary>
	/// Only drops the singleton reference. The PlayerPrefs status is kept, and the next Instance
	/// access starts with a null User.
	/// </summary>
	public void Cleanup () {
		_instance = null;
	}

	/// <summary>
	/// Compares deck names ignoring case. Asking for the current deck reports false without a
	/// request; any other name is looked up and passed to the index overload.
	/// </summary>
	public void SetDeck(string deckName, OnFinishFetch responeHandler) {
		if (!String.Equals(this.User.CurrentDeck.name, deckName, StringComparison.OrdinalIgnoreCase)) {

			int deckIndex = this.User.FindDeckIndex(deckName);
			SetDeck(deckIndex, responeHandler);
		}
		else if (responeHandler != null)
			responeHandler(false);
	}

	public void SetDeck(int deckIndex, OnFinishFetch responeHandler) {
		// Only a non-negative index other than the current one sends a request. For example, with
		// deck 0 current, SetDeck(0) and SetDeck(-1) both report true at once.
		if (deckIndex != this.User.getCurrentDeckIndex() && deckIndex >= 0) {
			ApiDeck apiData = new ApiDeck();
			apiData.deck = deckIndex;

			ViewsManager.Instance.SaveOverlayState();
			ViewsManager.Instance.ShowLoadingSpiner(true, true);

			ServerApi.Instance.ReadObject<ServerApiResponse<object>, object>(ApiDeck.SET_CURRENT, apiData.ToString(), (object response) => {
				ViewsManager.Instance.RestoreOverlayState();
				// On failure the local current deck stays unchanged, and false is reported after
				// the player closes the message.
				MessageBox.Show("Change Deck", LocalizationText.GetText("DECK_CHANGE_TEAM_FAILED"), "OK", string.Empty, false, () => {
					if (responeHandler != null)
						responeHandler(false);
				});
			}
		             , (object response) => {

				// The local flags are switched to match: the old current deck is cleared first,
				// then decks[deckIndex] is marked current.
				User.CurrentDeck.is_current = false;
				Deck currentDeck = User.decks[deckIndex];
				currentDeck.is_current = true;

				ViewsManager.Instance.RestoreOverlayState();
				// This path calls responeHandler without a null check, so a handler must be
				// supplied whenever a request is actually sent.
				responeHandler(true);
				
					}, RequestType.POST);
		}else if (responeHandler != null)
			responeHandler(true);
	}

	/// <summary>
	/// True only when tutorial data exists, its status is 0 and tutorials are enabled in
	/// DevelopmentSettings. It reads User, so user data must be loaded.
	/// </summary>
	public bool IsTutorial {
		get { return (this.User.tutorial_data != null && this.User.tutorial_data.tutorial_status == 0) 
                && DevelopmentSettings.EnableTutorial; }
	}

	/// <summary>
	/// A place counts as incomplete only during the tutorial, and only when the list of completed
	/// place ids exists but lacks it. For example, completed ids {3, 5} give false for place 10 and
	/// true for place 5. Outside the tutorial, or with a null list, every place counts as complete.
	/// </summary>
	public bool IsCompleteTutorial(int placeId) {
		bool result = true;
		if (this.IsTutorial && this.User.tutorial_data.complete_place_ids != null 
		    && this.User.tutorial_data.complete_place_ids.FindIndex(delegate(int obj) { return obj == placeId; }) < 0) {
			result = false;
		}

		return result;
	}

	/// <summary>
	/// UNKNOWN unless the tutorial is running with a step above 0; in that case it is the stored
	/// place id cast to a Place.
	/// </summary>
	public GUIController.Place TutorialPlace {
		get {
			GUIController.Place result = GUIController.Place.UNKNOWN;
			if (this.IsTutorial 
			    && this.User.tutorial_data.current_step_id > 0) {
				result = (GUIController.Place)this.User.tutorial_data.current_place_id;
				// ADVENTURE is narrowed by step: steps 1 to 2 and 21 give MENU, 3 to 5 and 20 give
				// STAGE_MAP, 6 to 19 give DUNGEON, and anything above 21 gives UNKNOWN. Step 7,
				// for example, gives DUNGEON.
				if (result == GUIController.Place.ADVENTURE) {
					TutorialModel tutorialModel = UserData.Instance.User.tutorial_data;
					if (tutorialModel.current_step_id == 0 || tutorialModel.current_step_id > 21) {
						//unknown
						result = GUIController.Place.UNKNOWN;
					}
					else if (tutorialModel.current_step_id < 3 || tutorialModel.current_step_id == 21) {
						//(main menu)
						result = GUIController.Place.MENU;
					}
					else if (tutorialModel.current_step_id == 20) {
						//(stage map)
						result = GUIController.Place.STAGE_MAP;
					}
					else if (tutorialModel.current_step_id < 6) {
						//(stage map)
						result = GUIController.Place.STAGE_MAP;
					}
					else {
						//(dungeon)
						result = GUIController.Place.DUNGEON;
					}
				}
			}

			return result;
		}
	}

	/// <summary>
	/// Records a tutorial step on the server. Failure shows the API error and, once it is
	/// dismissed, retries with the same arguments without limit. Success calls markCallback(true)
	/// and discards the returned model.
	/// </summary>
	public void MarkTutorialStep(int placeId, int stepId, OnFinishFetch markCallback) {
		ApiTutorialMark apiData = new ApiTutorialMark();
		apiData.place_id = placeId;
		apiData.step_id = stepId;

		ServerApi.Instance.ReadObject<ServerApiResponse<TutorialModel>, TutorialModel>(ApiTutorialMark.Api, apiData, 
		(object error) => {
			ViewsManager.Instance.ShowApiError(error as ApiError, 
			() => {
				MarkTutorialStep(placeId, stepId, markCallback);
			});
		}, 
		(object response) => {
			if (markCallback != null)
				markCallback(true);
		}, RequestType.POST);
	}
}
