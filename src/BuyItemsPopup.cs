using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using Mobage;

/// <summary>
/// Buy items popup. On start it lists the purchasable items and
/// adds events for when attempting to buy a new one.
/// </summary>
public class BuyItemsPopup : MonoBehaviour {
	public UILabel messageLabel;
	
	public UITexture balanceTextImage;
	public UITexture currencyImage; // The icon
	public UILabel currencyNameLabel;
	
	public UILabel crystalLabel;	// When updating, we need to change this as well.
	public UIBaseButton button1;
	
	List<BankingPurchasableItem> purchasableItems;
	
	public float balanceTextMaxWidth = -1; // disable 
	public Color BALANCE_TEXT_COLOR = new Color(208f/255, 175f/255, 89f/255);
	
	public static string PACKAGE_NAME_PREFIX = "PurchasePackage";
	
	private bool initedCurrencyBalance; // we only set the name and image once
	
	// Use this for initialization
	void Start () 
	{
		ViewsManager.Instance.ShowLoadingSpiner(true, true);
		string emptyDictionary = ServerApi.EMPTY_JSON;
		
		UpdateBalances();
		SubscribeToBalanceUpdate();
		
		// The item list is requested with an empty JSON body, and the spinner shown above stays up
		// until this request succeeds or the error dialog is closed.
		ServerApi.Instance.ReadObject<ServerApiResponse<List<BankingPurchasableItem>>, List<BankingPurchasableItem>> (
			ApiPayment.GetPurchasableItemListEntryPoint,
			emptyDictionary,
			delegate(object error)
			{
				ViewsManager.Instance.ShowNetworkError (
					delegate()
					{
						ViewsManager.Instance.HideLoadingSpiner(false);
					},
					delegate()
					{
					},
					LocalizationText.GetText ("SOMETHING_WRONG")
				);
			},
			delegate(object response)
			{
				// If the response is not a list of items, the cast leaves this null and
				// GeneratePurchaseItems will fail on Count.
				purchasableItems = response as List<BankingPurchasableItem>;
				
				ViewsManager.Instance.HideLoadingSpiner(false);
				
				GeneratePurchaseItems();
			},
			RequestType.POST
		);
	}
	
	void Update() {}
	
	/// <summary>
	/// Updates the balances.
	/// </summary>
	public void UpdateBalances()
	{
		// initedCurrencyBalance is false until the first successful balance reply, so the currency
		// name and icon load only once; later calls refresh the balance image only.
		DisplayBalanceButton(true, initedCurrencyBalance, 10);
		
		if (crystalLabel != null)
		{
			crystalLabel.text = UserData.Instance.User.crystal.ToString();
		}
	}
	
	/// <summary>
	/// Item i goes to the scene object named PurchasePackage(i+1), so the first item fills
	/// PurchasePackage1. Items with no matching object or no PurchaseItemButton are skipped.
	/// </summary>
	private void GeneratePurchaseItems()
	{
		for (int i = 0; i < purchasableItems.Count; i++)
		{
			BankingPurchasableItem purchasableItem = purchasableItems[i];
			GameObject packageObject = GameObject.Find(PACKAGE_NAME_PREFIX + (i+1));
			PurchaseItemButton componentSetter = packageObject != null ? packageObject.GetComponent<PurchaseItemButton>() : null;
			
			if (componentSetter != null)
			{
				// To set the second label. We found the component of the current added one first.
				componentSetter.purchasableItem = purchasableItems[i];
				UILabel[] labels = componentSetter.GetComponentsInChildren<UILabel>();
				if (labels.Length > 0)
				{
					// The first child label shows the coin price and the second shows the crystal
					// amount, in the order GetComponentsInChildren returns them.
					labels[0].text = ""+purchasableItem.coin_amount;
				}
				if (labels.Length > 1)
				{
					labels[1].text = ""+purchasableItem.crystal_amount;
				}
				
				// On finish purchase, 
				componentSetter.onFinishPurchase = delegate (object response, IAPurchase.IAPStatus status, object error, PurchaseItemButton purchaseButton)
				{
					// Only success updates the message, refreshes the balance and logs an event;
					// cancellations and errors are handled by the button itself.
					if (status == IAPurchase.IAPStatus.Success)
					{
						BankingPurchasableItem purchasedItem = purchaseButton.purchasableItem;
						if (messageLabel != null)
						{
							messageLabel.text = "You have correctly purchased [4eacfb] "+purchasedItem.crystal_amount+"  Crystals[-]";
						}
						
						UpdateBalances(); 
						
						Dictionary<string,object> info = new Dictionary<string, object> ();
						
						info.Add ("crystal",purchasedItem.crystal_amount);
						info.Add ("price",purchasedItem.coin_amount);
						
						TrackEvent.Intance.LogEvent("bank_buy", AnalyticPositionConstant.BANK_BUY, info);
					}
				};
			}
		}
	}
	
	/// <summary>
	/// Only isUpdate is used; display and i have no effect on the result.
	/// </summary>
	private void DisplayBalanceButton(bool display = true, bool isUpdate = false, int i=10)
	{
		int MISSION_ID = 48;
		
		IAPurchase.Instance.GetBalanceDetail(MISSION_ID, 
			delegate (Mobage.SimpleAPIStatus status, Mobage.Error error, int imageWidth, string currencyName, string currencyIconUrl, string balanceImageUrl)
			{
				if (status == Mobage.SimpleAPIStatus.Success)
				{
					// The balance image arrives as a data URL. Skipping 7 characters past "base64"
					// skips the word and the comma after it, so only the encoded payload is
					// decoded.
					byte[] bytes = Convert.FromBase64String(balanceImageUrl.Substring(balanceImageUrl.IndexOf("base64") + 7));
					// The 1x1 size is a placeholder; LoadImage resizes the texture to the decoded
					// image.
					Texture2D balanceTextImageIcon = new Texture2D(1,1);
					balanceTextImageIcon.LoadImage(bytes);
					balanceTextImage.mainTexture = balanceTextImageIcon;
					
					// This method makes the balance text image restore the right scale. But the icon texture needs to be resized!
					balanceTextImage.MakePixelPerfect();
					
					// The width cap only applies when balanceTextMaxWidth is positive; the default
					// of -1 turns it off.
					if (balanceTextMaxWidth > 0)
					{
						Vector3 scale = balanceTextImage.transform.localScale;
						if (scale.x > balanceTextMaxWidth)
						{
							scale.x = balanceTextMaxWidth;
						}
						balanceTextImage.transform.localScale = scale;
					}
					balanceTextImage.color = BALANCE_TEXT_COLOR;
					
					balanceTextImage.pivot = UIWidget.Pivot.Left;
					
					// For performance and loading issues, we only want to change this information once. Not on updates.
					if (!isUpdate)
					{
						initedCurrencyBalance = true;
						// Set the currency image as well,
						currencyImage.gameObject.AddComponent<URLTexture>().SetTexture(currencyIconUrl, null, false, 
							delegate(Texture loadedTexture)
							{
								GameObject[] coinIcons = GameObject.FindGameObjectsWithTag("CoinIcon");
								foreach (var coinIcon in coinIcons)
								{
									UITexture current = coinIcon.GetComponent<UITexture>();
									
									if (current != null)
									{
										current.mainTexture = loadedTexture;
									}
								}
							}
						);
						currencyNameLabel.text = currencyName;
					}
				}
			}
		);
	}
	
	#region balance update
	/// <summary>
	/// Method to call when a notification is received.
	/// </summary>
	/// <param name="notification">Notification.</param>
	public void BalanceNotificationHandler(SocialService.BalanceUpdateNotification notification)
	{
		Debug.Log("Balance update handler called?");
		DisplayBalanceButton(true, initedCurrencyBalance);
	}
	
	/// <summary>
	/// Creates the subscription for balance update
	/// </summary>
	public void SubscribeToBalanceUpdate()
	{
		IAPurchase.Instance.SubscribeToBalanceUpdate (this.BalanceNotificationHandler);
	}
	
	/// <summary>
	/// Clears the subscription for balance update.
	/// </summary>
	public void UnsubscribeToBalanceUpdate()
	{
		IAPurchase.Instance.UnsubscribeToBalanceUpdate(this.BalanceNotificationHandler);
	}
	
	/// <summary>
	/// Unsubscribing here stops balance notifications from reaching a destroyed popup.
	/// </summary>
	public void OnDestroy()
	{
		UnsubscribeToBalanceUpdate();
	}
	#endregion
	
	#region testing
	/// <summary>
	/// Redraws the balance every 3 seconds, 25 times in all, starting after 15 seconds.
	/// </summary>
	private IEnumerator TestManyImageSize()
	{
		yield return new WaitForSeconds(15);
		for (int i=5; i<30; i++)
		{
			
			DisplayBalanceButton(true, true, i);
			yield return new WaitForSeconds(3);
		}
	}
	#endregion
}
