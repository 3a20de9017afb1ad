/*
 * Receives the SmartIAP store callbacks and forwards each one to iaps: billing support, item data,
 * SmartIAP receipts and the restore results. setup, called once by iaps.setup before the store is
 * initialised, adds the handlers; each handler logs only while debug is on. iaps also reads debug
 * to log its purchases.
 */
using UnityEngine;

public class SmartIAPListener : MonoBehaviour {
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
		// Added before SmartIAP.Instance ().Initialize, which reports billing support at once.
		SmartIAP.OnBillingSupported += OnBillingSupported;
		SmartIAP.OnItemDataReady += OnItemDataReady;
		SmartIAP.OnPurchaseComplete += OnPurchaseComplete;
		
		SmartIAP.OnPurchaseRestored += OnPurchaseRestored;
		SmartIAP.OnRestoreSucceeded += OnRestoreSucceeded;
		SmartIAP.OnRestoreFailed += OnRestoreFailed;
	}
	
	/*
	 * Store Status
	 */
	private void OnBillingSupported () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnBillingSupported() Fired.");
		}
		iaps.billingSupported ();
	}
	
	private void OnItemDataReady () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnItemDataReady() Fired.");
		}
		iaps.itemDataReady ();
	}
	
	private void OnPurchaseComplete (SmartIAPReceipt receipt) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseComplete() Fired. Receipt: " + receipt);
		}
		iaps.purchaseComplete (receipt);
	}
	
	/*
	 * Restore Status
	 */
	private void OnPurchaseRestored (string sku) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseRestored() Fired. Sku: " + sku);
		}
		// Not forced: iaps restores only while it allows restoring.
		iaps.purchaseRestore (sku, false);
	}
	
	private void OnRestoreSucceeded () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnRestoreSucceeded() Fired.");
		}
		iaps.restoreSucceed ();
	}
	
	private void OnRestoreFailed (string err) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnRestoreFailed() Fired. Error: " + err);
		}
		iaps.restoreFailed (err);
	}
}
