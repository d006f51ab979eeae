/*
 * Handles a tap on one purchase package. When the SDK is available and an item is assigned, it
 * shows the loading spinner, buys the item's sku_id through IAPurchase, hides the spinner on every
 * outcome, and reports the result to onFinishPurchase, which BuyItemsPopup sets per button.
 */
using UnityEngine;
using Mobage;

public class PurchaseItemButton : MonoBehaviour
{
	// Item Structure elements
	public BankingPurchasableItem purchasableItem; // we keep this information to allow purchase of the item per this ID
	
	// See BuyItemsPopup for event functions.
	public delegate void OnFinishPurchase(object response, IAPurchase.IAPStatus status, object error, PurchaseItemButton purchaseButton = null);
	/// <summary>
	/// This is optional and is null-checked before each call. It receives this button so the
	/// listener can read purchasableItem from it.
	/// </summary>
	public OnFinishPurchase onFinishPurchase;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	void OnClick()
	{
		SoundManager.Instance.Play (SoundManager.Instance.ButtonTap, false, false, 1f);
		if (IAPurchase.Instance.mobageSDKAvailable) {
			// With no item assigned, the tap only plays the sound and the spinner is never shown.
			if (purchasableItem == null)
				return;

			ViewsManager.Instance.ShowLoadingSpiner (true, true);
			IAPurchase.Instance.PurchaseItem (purchasableItem.sku_id,
				delegate(BankingTransaction response, IAPurchase.IAPStatus status, object err) {
				if (status == IAPurchase.IAPStatus.Success) {
					// On success the user data is fetched again before the listener runs, so
					// BuyItemsPopup.UpdateBalances reads the new crystal count. The fetch's
					// success flag is not checked.
					UserData.Instance.FetchUserData (delegate (bool success) {
						if (onFinishPurchase != null) {
							onFinishPurchase (response, status, err, this);
						}
						ViewsManager.Instance.HideLoadingSpiner (false);
						MessageBox.Show ("BANKING", LocalizationText.GetText ("PURCHASE_SUCCESS"), "", "OK",
							false,
							delegate() {},
							delegate() {}
						);
					});
				} else if (status == IAPurchase.IAPStatus.Cancelled) {
					ViewsManager.Instance.HideLoadingSpiner (false);
					if (onFinishPurchase != null) {
						onFinishPurchase (response, status, err, this);
					}
				} else {
					ViewsManager.Instance.HideLoadingSpiner (false);
					string message;
					// For any status other than Success or Cancelled, err must be an ApiError,
					// because the direct cast and the read of error.code depend on it.
					ApiError error = (ApiError)err;
					if (error.code == (int)IAPurchase.IAPErrors.TOO_MANY_REQUEST) {
						message = LocalizationText.GetText ("PURCHASE_TOO_MANY_REQUESTS");
						MessageBox.Show ("BANKING", message, "", "OK",
							false,
							delegate() {},
							delegate() {}
						);
					} else if (error.code == (int)IAPurchase.IAPErrors.UNSUFFICIENT_FUNDS) {
						message = LocalizationText.GetText ("PURCHASE_NOT_ENOUGH_FUND");
						MessageBox.Show ("BANKING", message, "", "OK",
							false,
							delegate() {},
							delegate() {
								// Only the insufficient-funds box passes this extra delegate,
								// which opens the bank dialogue.
								IAPurchase.Instance.openBankDialogue ();
							},
							delegate() {}
						);
					} else {
						message = error.ToString ();
						MessageBox.Show ("BANKING", LocalizationText.GetText ("SOMETHING_WRONG"), "", "OK",
							false,
							delegate() {},
							delegate() {}
						);
					}
					// The listener runs after the message box for every error code.
					if (onFinishPurchase != null) {
						onFinishPurchase (response, status, err, this);
					}
				}
			}
			);
		}
		else {
			IAPurchase.Instance.displayUnavailableSDKMessage ();
			// Without the SDK, the listener still gets the Error status, a null response and a
			// plain string as error instead of an ApiError.
			object error = "feature not available";
			if (onFinishPurchase != null) {
				onFinishPurchase (null, IAPurchase.IAPStatus.Error, error, this);
			}
		}
	}
}
