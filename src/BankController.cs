/*
 * Runs the bank screen: on start, the back button plays a tap sound, shows the loading spinner and
 * switches to the main menu state, the help button opens the bank help page, and a "bank"
 * analytics event is logged. Two coroutines work with timed waits: one calls a callback after a
 * delay, and the other requests balance details once and then waits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Mobage;

public class BankController : GUIController
{
	public UIButton buttonBack;
	public UIButton buttonHelp;
	
	public List<BankingPurchasableItem> purchasableItems;
	public UILabel currencyNameLabel;
	public UITexture balanceTextImage;
	public UITexture currencyImage;
	public UISprite backgroundImage;
	
	public GameObject balanceButton;
	public BuyItemsPopup purchaseComponent;
	
	public bool testMobageCrash = false;
	
	// IAP controller variables.
	public delegate void myMobagueDelegate();
	
	public bool useCustomBalance = true;
	
	private static string PACKAGE_NAME_PREFIX = "PurchasePackage";
	
	// Use this for initialization
	void Start ()
	{
		// The spinner is shown before State.setState, so it is already up while the main menu
		// state takes over.
		UIEventListener.Get(buttonBack.gameObject).onClick += delegate(GameObject go)
		{
			SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false, 1f); 
			ViewsManager.Instance.ShowLoadingSpiner(true, true);
			State.setState (MainMenuState.Instance);
		};
		
		UIEventListener.Get(buttonHelp.gameObject).onClick += delegate(GameObject go)
		{
			GUIHelper.ShowHelp (DevelopmentSettings.HELP_BANK);
		};
		
		TrackEvent.Intance.LogEvent("bank", AnalyticPositionConstant.BANK);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public int MissionId
	{
		get {return 15;}
	}
	
	/// <summary>
	/// The loop body runs only once because continueLoop is cleared after the first 3-second wait,
	/// so cb runs at most once and is skipped when null.
	/// </summary>
	public IEnumerator myMobagueImplement(myMobagueDelegate cb)
	{
		bool continueLoop = true;
		while (continueLoop)
		{
			yield return new WaitForSeconds(3);
			continueLoop = false;
			if (cb != null)
			{
				cb();
			}
		}
	}
	
	public IEnumerator loopMobageCall()
	{
		bool continueLoop = true;
		int loopNbr = 0;
		Debug.Log("calling new mobage nbr="+loopNbr);
		// loopNbr is only incremented inside this callback, so the log line above always prints 0.
		SocialService.getCurrentBalanceDetails(42, delegate(Mobage.SimpleAPIStatus status, Mobage.Error error, int imageWidth, string currencyName, string currencyIconUrl, string balanceImageUrl)
		{
			loopNbr++;
		});
		yield return new WaitForSeconds(4);
	}
}
