/*
 * Receives AdMob ad callbacks in a kept game object and forwards the ones the game acts on to ads.
 * Awake keeps the object through AdmobAdAgent.RetainGameObject and starts the AdmobAd singleton;
 * OnEnable and OnDisable add and remove the same twelve handlers in pairs, so a disabled object
 * receives nothing. Banner receipt and interstitial receipt, failure and dismissal reach ads; the
 * other callbacks only log, and only while debug is on.
 */
using UnityEngine;

public class AdmobAdListener : MonoBehaviour {
	/*
	 * GameObject.SendMessage() - This is the receiver object. Google AdMob will target Unity GameObject by GameObject.SendMessage()
	 */
	
	/*
	 * If this game object has been found, we don't need to create another one
	 */
	private static bool _instanceFound = false;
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
		
		// The static flag is passed by reference, so the call can update the one value shared by
		// every listener instance.
		AdmobAdAgent.RetainGameObject (ref _instanceFound, gameObject);
		
		AdmobAd.Instance ();
	}
	
	private void OnEnable () {
		// Every += here has a matching -= in OnDisable; without it a handler would stay on a
		// static event after this object is gone, or be added twice when it is re-enabled.
		AdmobAdAgent.OnReceiveAd += OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd += OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen += OnPresentScreen;
		AdmobAdAgent.OnDismissScreen += OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication += OnLeaveApplication;
		
		AdmobAdAgent.OnReceiveAdInterstitial += OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial += OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial += OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial += OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial += OnLeaveApplicationInterstitial;	
		
		AdmobAdAgent.OnAdShown += OnAdShown;
		AdmobAdAgent.OnAdHidden += OnAdHidden;	
	}
	
	private void OnDisable () {
		AdmobAdAgent.OnReceiveAd -= OnReceiveAd;
		AdmobAdAgent.OnFailedToReceiveAd -= OnFailedToReceiveAd;
		AdmobAdAgent.OnPresentScreen -= OnPresentScreen;
		AdmobAdAgent.OnDismissScreen -= OnDismissScreen;
		AdmobAdAgent.OnLeaveApplication -= OnLeaveApplication;
		
		AdmobAdAgent.OnReceiveAdInterstitial -= OnReceiveAdInterstitial;
		AdmobAdAgent.OnFailedToReceiveAdInterstitial -= OnFailedToReceiveAdInterstitial;
		AdmobAdAgent.OnPresentScreenInterstitial -= OnPresentScreenInterstitial;
		AdmobAdAgent.OnDismissScreenInterstitial -= OnDismissScreenInterstitial;
		AdmobAdAgent.OnLeaveApplicationInterstitial -= OnLeaveApplicationInterstitial;	
		
		AdmobAdAgent.OnAdShown -= OnAdShown;
		AdmobAdAgent.OnAdHidden -= OnAdHidden;
	}
	
	/* 
	 * Banner Ad Status
	 */ 
	private void OnReceiveAd () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnReceiveAd() Fired.");
		}
        // A loaded banner is reported to ads, while banner failures below are only logged.
        ads.receivedBanner();
	}
	
	private void OnFailedToReceiveAd (string err) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnFailedToReceiveAd() Fired. Error: " + err);
		}
	}
	
	private void OnPresentScreen () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPresentScreen() Fired.");
		}
	}
	
	private void OnDismissScreen () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnDismissScreen() Fired.");
		}
	}
	
	private void OnLeaveApplication () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnLeaveApplication() Fired.");
		}
	}	
	
	/* 
	 * Interstitial Ad Status
	 */
	private void OnReceiveAdInterstitial () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnReceiveAdInterstitial() Fired.");
		}
        ads.interstitialReceived();
	}
	
	private void OnFailedToReceiveAdInterstitial (string err) {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnFailedToReceiveAdInterstitial() Fired. Error: " + err);
		}
        // Unlike banner failures, interstitial failures are forwarded to ads.
        ads.interstitialFailed();
	}
	
	private void OnPresentScreenInterstitial () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnPresentScreenInterstitial() Fired.");
		}
	}
	
	private void OnDismissScreenInterstitial () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnDismissScreenInterstitial() Fired.");
		}
        // Dismissal, not OnLeaveApplicationInterstitial, is what tells ads the interstitial has
        // closed.
        ads.leaveInterstitial();
	}
	
	private void OnLeaveApplicationInterstitial () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnLeaveApplicationInterstitial() Fired.");
		}
	}
	
	/*
	 * Screen Shot or Record Capture
	 */
	private void OnAdShown () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnAdShown() Fired.");
		}
	}
	
	private void OnAdHidden () {
		if (debug) {
			Debug.Log (GetType ().ToString () + " - OnAdHidden() Fired.");
		}
	}	
}
