using System.Collections.Generic;
using UnityEngine;
using Mobage;

/// <summary>
/// In-app purchase of crystals through the Mobage bank: the game's server creates the debit
/// transaction for an item, the user pays it in the platform's bank, then the server closes it and
/// credits the crystals. Also opens the bank dialog and relays the platform balance.
/// </summary>
public class IAPurchase
{
	public enum IAPStatus
	{
		Success,
		Cancelled,
		Error,
	}

	/// <summary>
	/// Error codes a purchase can end with, as HTTP has them: 402 the payment was not made, 429 too
	/// many purchase requests.
	/// </summary>
	public enum IAPErrors
	{
		UNSUFFICIENT_FUNDS = 402,
		TOO_MANY_REQUEST = 429,
	}

	public delegate void OnPurchaseFinished(BankingTransaction response, IAPStatus status, object error);

	private static IAPurchase _instance;
	public static IAPurchase Instance {
		get {
			if (_instance == null) {
				_instance = new IAPurchase();
			}
			return _instance;
		}
	}

	/// <summary>
	/// True once the user is signed in to Mobage, whose bank the purchase needs.
	/// </summary>
	public bool mobageSDKAvailable {
		get { return !string.IsNullOrEmpty(ServerApi.mobageUid); }
	}

	/// <summary>
	/// Buys one item: creates the transaction on the server, has the user pay it, then has the
	/// server close it. Ends with Success only when the server reports the purchase done; an error
	/// comes as an ApiError.
	/// </summary>
	public void PurchaseItem(string skuId, OnPurchaseFinished onFinished)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("sku_id", skuId);
		ServerApi.Instance.ReadObject<ServerApiResponse<BankingTransaction>, BankingTransaction>(ApiPayment.CreateTransactionEntryPoint,
			JsonFx.Json.JsonWriter.Serialize(param), (error) => {
				onFinished(null, IAPStatus.Error, error);
			}, (response) => {
				BankingTransaction created = response as BankingTransaction;
				if (!created.success) {
					onFinished(created, IAPStatus.Error, new ApiError(created.error_code, created.error_msg));
					return;
				}
				BankDebit.continueTransaction(created.transaction_id, (CancelableAPIStatus status, Error error, Transaction transaction) => {
					if (status == CancelableAPIStatus.Canceled) {
						onFinished(created, IAPStatus.Cancelled, null);
					} else if (status != CancelableAPIStatus.Success) {
						onFinished(created, IAPStatus.Error, new ApiError(error.code, error.localizedDescription));
					} else {
						CloseTransaction(created, onFinished);
					}
				});
			}, RequestType.POST);
	}

	/// <summary>
	/// Has the server close the paid transaction and credit the item.
	/// </summary>
	private void CloseTransaction(BankingTransaction created, OnPurchaseFinished onFinished)
	{
		ApiPayment param = new ApiPayment();
		param.transaction_id = created.transaction_id;
		param.sku_id = created.sku_id;
		param.oauth_token = SessionManager.Instance.GetOauth2AccessToken();
		ServerApi.Instance.ReadObject<ServerApiResponse<BankingTransaction>, BankingTransaction>(ApiPayment.PurchaseTransactionEntryPoint,
			JsonFx.Json.JsonWriter.Serialize(param), (error) => {
				onFinished(created, IAPStatus.Error, error);
			}, (response) => {
				BankingTransaction closed = response as BankingTransaction;
				if (closed.success) {
					onFinished(closed, IAPStatus.Success, null);
				} else {
					onFinished(closed, IAPStatus.Error, new ApiError(closed.error_code, closed.error_msg));
				}
			}, RequestType.POST);
	}

	/// <summary>
	/// Opens the platform's bank, where the user tops up platform coins.
	/// </summary>
	public void openBankDialogue()
	{
		if (!mobageSDKAvailable) {
			displayUnavailableSDKMessage();
			return;
		}
		SocialService.showBankUi(null);
	}

	public void displayUnavailableSDKMessage()
	{
		MessageBox.Show("BANKING", "This feature is not available now.", "", "OK", false, () => {}, () => {});
	}

	/// <summary>
	/// The platform balance: currency name and icon, and the balance drawn as an image.
	/// </summary>
	public void GetBalanceDetail(int missionId, SocialService.getCurrentBalanceDetails_onCompleteCallback onComplete)
	{
		SocialService.getCurrentBalanceDetails(missionId, onComplete);
	}

	public void SubscribeToBalanceUpdate(SocialService.BalanceUpdateNotificationHandler handler)
	{
		SocialService.addBalanceUpdateNotificationListener(handler);
	}

	public void UnsubscribeToBalanceUpdate(SocialService.BalanceUpdateNotificationHandler handler)
	{
		SocialService.removeBalanceUpdateNotificationListener(handler);
	}
}
