/*
 * Stand-in for the AdMob plug-in (AdmobAd, AdmobAdAgent). No network: a banner or interstitial
 * load is answered on a later frame through AdmobAdAgent's events, as a network ad would be.
 * Showing an interstitial prints a line and dismisses it about two seconds of game time later
 * (the viewer closes it); the banner prints a line when it turns shown or hidden.
 */
using System;
using UnityEngine;

public class AdmobAd {
	public enum BannerAdType { SmartBanner }
	public enum AdLayout { Bottom }

	// Game time from a load to its answer; more than zero, so the answer comes on a later frame.
	const float LoadDelay = 0.5f;
	const float InterstitialShownFor = 2f;

	static AdmobAd instance;

	bool bannerLoaded;
	bool bannerShown;
	bool interstitialLoaded;

	public static AdmobAd Instance () {
		if (instance == null) {
			instance = new AdmobAd ();
		}
		return instance;
	}

	public void LoadBannerAd (BannerAdType type, AdLayout layout) {
		StubRunner.After (LoadDelay, () => {
			bannerLoaded = true;
			AdmobAdAgent.ReceivedBanner ();
		});
	}

	public void ShowBannerAd () {
		if (bannerLoaded && !bannerShown) {
			bannerShown = true;
			Debug.Log ("ad: banner shown");
		}
	}

	public void HideBannerAd () {
		if (bannerShown) {
			bannerShown = false;
			Debug.Log ("ad: banner hidden");
		}
	}

	public void LoadInterstitialAd (bool loadOnly) {
		StubRunner.After (LoadDelay, () => {
			interstitialLoaded = true;
			AdmobAdAgent.ReceivedInterstitial ();
		});
	}

	public void ShowInterstitialAd () {
		if (!interstitialLoaded) {
			Debug.Log ("ad: no interstitial loaded");
			StubRunner.After (LoadDelay, () => AdmobAdAgent.FailedInterstitial ("no interstitial loaded"));
			return;
		}
		interstitialLoaded = false;
		Debug.Log ("ad: interstitial shown");
		AdmobAdAgent.PresentedInterstitial ();
		StubRunner.After (InterstitialShownFor, () => {
			Debug.Log ("ad: interstitial dismissed");
			AdmobAdAgent.DismissedInterstitial ();
		});
	}
}

public class AdmobAdAgent {
	// The listener subscribes to all twelve; the stand-in raises only the five below (warning 67).
#pragma warning disable 67
	public static event Action OnReceiveAd;
	public static event Action<string> OnFailedToReceiveAd;
	public static event Action OnPresentScreen;
	public static event Action OnDismissScreen;
	public static event Action OnLeaveApplication;

	public static event Action OnReceiveAdInterstitial;
	public static event Action<string> OnFailedToReceiveAdInterstitial;
	public static event Action OnPresentScreenInterstitial;
	public static event Action OnDismissScreenInterstitial;
	public static event Action OnLeaveApplicationInterstitial;

	public static event Action OnAdShown;
	public static event Action OnAdHidden;
#pragma warning restore 67

	// Keeps the first object across scene loads and destroys any later duplicate.
	public static void RetainGameObject (ref bool found, GameObject go) {
		if (found) {
			UnityEngine.Object.Destroy (go);
			return;
		}
		found = true;
		UnityEngine.Object.DontDestroyOnLoad (go);
	}

	// Only an event's own class may raise it, so AdmobAd raises them through these.
	internal static void ReceivedBanner () { OnReceiveAd?.Invoke (); }
	internal static void ReceivedInterstitial () { OnReceiveAdInterstitial?.Invoke (); }
	internal static void FailedInterstitial (string err) { OnFailedToReceiveAdInterstitial?.Invoke (err); }
	internal static void PresentedInterstitial () { OnPresentScreenInterstitial?.Invoke (); }
	internal static void DismissedInterstitial () { OnDismissScreenInterstitial?.Invoke (); }
}
