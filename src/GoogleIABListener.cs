/*
 * Receives the GoogleIAB purchase callbacks and forwards each one to iaps: Google receipts, the
 * posting of a receipt to the validation server, and failed or cancelled purchases. setup, called
 * once by iaps.setup, adds the handlers; each handler logs only while debug is on.
 */
using UnityEngine;

public class GoogleIABListener : MonoBehaviour {
	/*
	 * Set true if you want to show debug log in debug version by Debug.Log("message");
	 */
	public static bool debug = false;
	
	private void Awake () {
		// Debug builds turn logging on; release builds keep whatever debug holds, false by
		// default.
		if (UnityEngine.Debug.isDebugBuild) {
			debug = true;
		}
	}
	
	public void setup () {
		GoogleIAB.OnPurchaseComplete += OnPurchaseComplete;
		GoogleIAB.OnReceiptPosted += OnReceiptPosted;
		GoogleIAB.OnFailedToPostReceipt += OnFailedToPostReceipt;
		
		GoogleIAB.OnPurchaseFailed += OnPurchaseFailed;
		GoogleIAB.OnPurchaseCancelled += OnPurchaseCancelled;
	}
	
	/*
	 * Purchase Status
	 */
	private void OnPurchaseComplete (GoogleIABReceipt receipt) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseComplete() Fired. Receipt: " + receipt);
		}
		iaps.purchaseComplete (receipt);
	}
	
	private void OnReceiptPosted (string response) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnReceiptPosted() Fired. Response: " + response);
		}
		iaps.onReceiptPosted (response);
	}
	
	private void OnFailedToPostReceipt (string err) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnFailedToPostReceipt() Fired. Error: " + err);
		}
		iaps.onFailedToPostReceipt (err);
	}
	
	private void OnPurchaseFailed (string sku, string err) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseFailed() Fired. Sku: " + sku + " Error: " + err);
		}
		iaps.purchaseFailed (sku, err);
	}
	
	private void OnPurchaseCancelled (string sku) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseCancelled() Fired. Sku: " + sku);
		}
		iaps.purchaseCancelled (sku);
	}
}
