// Stand-in for the Mobage SDK's bank (platform billing): continuing a debit transaction, the bank
// dialog and balance update notifications. No payment can be made here: every debit answers
// unpaid unless a test sets BankDebit.approvePurchases itself.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Mobage
{
	public class Transaction
	{
		public string id;
		public string state;
	}

	public static class BankDebit
	{
		public delegate void continueTransaction_onCompleteCallback(CancelableAPIStatus status, Error error, Transaction transaction);

		/// Test switch, off by default: while off, every debit answers Failed with 402 (unpaid).
		public static bool approvePurchases = false;

		/// Asks the user to pay the transaction the game's server created.
		public static void continueTransaction(string transactionId, continueTransaction_onCompleteCallback onComplete)
		{
			if (!approvePurchases || SocialService.current == null || string.IsNullOrEmpty(transactionId))
			{
				onComplete(CancelableAPIStatus.Failed, new Error(402, "Not purchased"), null);
				return;
			}
			onComplete(CancelableAPIStatus.Success, null, new Transaction { id = transactionId, state = "authorized" });
			SocialService.notifyBalanceUpdate();
		}
	}

	public static partial class SocialService
	{
		public delegate void showBankUi_onDismissCallback();
		public delegate void BalanceUpdateNotificationHandler(BalanceUpdateNotification notification);

		static readonly List<BalanceUpdateNotificationHandler> balanceListeners = new List<BalanceUpdateNotificationHandler>();

		/// The platform's coin top-up dialog: there is no platform here, so it is dismissed at once.
		public static void showBankUi(showBankUi_onDismissCallback onDismiss)
		{
			Debug.Log("Mobage: bank UI requested");
			if (onDismiss != null)
				onDismiss();
		}

		public static void addBalanceUpdateNotificationListener(BalanceUpdateNotificationHandler handler)
		{
			balanceListeners.Add(handler);
		}

		public static void removeBalanceUpdateNotificationListener(BalanceUpdateNotificationHandler handler)
		{
			balanceListeners.Remove(handler);
		}

		internal static void notifyBalanceUpdate()
		{
			foreach (BalanceUpdateNotificationHandler handler in balanceListeners.ToArray())
				handler(new BalanceUpdateNotification());
		}
	}
}
