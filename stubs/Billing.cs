/*
 * Stand-in for the billing plug-ins (SmartIAP, GoogleIAB, SmartIAPAgent, their receipts and the
 * callbacks they raise as static events). There is no store and no money: Initialize reports
 * billing supported; every purchase answers unpaid (purchase failed, a line printed); a restore
 * finds nothing to restore. Purchases and restores answer on a later frame, as a store would.
 * Only code among the tests may make it answer paid, through GoogleIAB.purchaseAnswer.
 */
using System;
using UnityEngine;

public enum SmartIAPStoreSelection { GooglePlay }

public class SmartIAPReceipt {
	public string sku;
	public string orderId;

	public SmartIAPReceipt (string sku, string orderId) {
		this.sku = sku;
		this.orderId = orderId;
	}

	public override string ToString () {
		return "SmartIAPReceipt sku=" + sku + " orderId=" + orderId;
	}
}

public class GoogleIABReceipt {
	public string sku;
	public string orderId;

	public GoogleIABReceipt (string sku, string orderId) {
		this.sku = sku;
		this.orderId = orderId;
	}

	public override string ToString () {
		return "GoogleIABReceipt sku=" + sku + " orderId=" + orderId;
	}
}

// The scene's agent; its method is handed to SmartIAP.Initialize as the on-device receipt check.
public class SmartIAPAgent : MonoBehaviour {
	// The stand-in posts no receipts, so nothing calls this and it verifies nothing.
	public void verifyReceiptFromDevice (SmartIAPReceipt receipt) {
	}
}

// Store set-up and restore.
public class SmartIAP {
	public static event Action OnBillingSupported;
	public static event Action OnItemDataReady;
#pragma warning disable 67 // raised by no answer of the stand-in; the listener still forwards it
	public static event Action<SmartIAPReceipt> OnPurchaseComplete;
#pragma warning restore 67
	public static event Action<string> OnPurchaseRestored;
	public static event Action OnRestoreSucceeded;
	public static event Action<string> OnRestoreFailed;

	static SmartIAP instance;
	string[] nonConsumables = new string[0];

	public static SmartIAP Instance () {
		if (instance == null) {
			instance = new SmartIAP ();
		}
		return instance;
	}

	public void Initialize (SmartIAPStoreSelection store, string publicKey, string otherStoreKey, bool testMode, bool verifyReceipts,
		string[] consumables, string[] nonConsumables, string[] subscriptions, string developerPayload,
		bool verifyOnDevice, Action<SmartIAPReceipt> verifyReceiptFromDevice, string verifyReceiptUrl) {
		this.nonConsumables = nonConsumables ?? new string[0];
		OnBillingSupported?.Invoke ();
		OnItemDataReady?.Invoke ();
	}

	// Gives back the non-consumables the store holds as paid: none, unless a test answers paid.
	public void RestoreCompletedTransactions () {
		StubRunner.After (GoogleIAB.AnswerDelay, () => {
			string[] paid = Array.FindAll (nonConsumables, sku => GoogleIAB.PaidReceipt (sku) != null);
			if (paid.Length == 0) {
				Debug.Log ("billing: restore found nothing to restore");
				OnRestoreFailed?.Invoke ("nothing to restore");
				return;
			}
			foreach (string sku in paid) {
				Debug.Log ("billing: restored " + sku);
				OnPurchaseRestored?.Invoke (sku);
			}
			OnRestoreSucceeded?.Invoke ();
		});
	}
}

// Purchases.
public class GoogleIAB {
	// Game time from a request to its answer; more than zero, so the answer comes on a later frame.
	internal const float AnswerDelay = 0.5f;

	public static event Action<GoogleIABReceipt> OnPurchaseComplete;
	public static event Action<string> OnReceiptPosted;
	public static event Action<string> OnFailedToPostReceipt;
	public static event Action<string, string> OnPurchaseFailed;
#pragma warning disable 67 // raised by no answer of the stand-in; the listener still forwards it
	public static event Action<string> OnPurchaseCancelled;
#pragma warning restore 67

	// Test extension points; nothing outside tests/ sets them. purchaseAnswer gives the paid
	// receipt for a sku, or null for unpaid (null itself: every purchase unpaid). receiptAnswer
	// gives the validation server's response to a posted paid receipt (null: no server reached).
	public static Func<string, GoogleIABReceipt> purchaseAnswer;
	public static Func<GoogleIABReceipt, string> receiptAnswer;

	static GoogleIAB instance;

	public static GoogleIAB Instance () {
		if (instance == null) {
			instance = new GoogleIAB ();
		}
		return instance;
	}

	public void Initialize (string publicKey, string[] consumables, string[] nonConsumables, string[] subscriptions, string verifyReceiptUrl) {
	}

	public void Purchase (string sku) {
		StubRunner.After (AnswerDelay, () => {
			GoogleIABReceipt receipt = PaidReceipt (sku);
			if (receipt == null) {
				Debug.Log ("billing: purchase " + sku + " failed: payment declined (unpaid)");
				OnPurchaseFailed?.Invoke (sku, "payment declined (unpaid)");
				return;
			}
			Debug.Log ("billing: purchase " + sku + " paid: " + receipt);
			OnPurchaseComplete?.Invoke (receipt);
			string response = receiptAnswer == null ? null : receiptAnswer (receipt);
			if (response == null) {
				OnFailedToPostReceipt?.Invoke ("no receipt validation server");
			} else {
				OnReceiptPosted?.Invoke (response);
			}
		});
	}

	// Nothing is bought, so there is nothing to consume.
	public void Consume (string sku) {
	}

	internal static GoogleIABReceipt PaidReceipt (string sku) {
		return purchaseAnswer == null ? null : purchaseAnswer (sku);
	}
}
