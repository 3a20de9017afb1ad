/*
 * Handles in-app purchases for a remove-ads item, plus a consumable test item in debug builds or
 * when forceTestPurchase is set. It uses both the SmartIAP and GoogleIAB wrappers. setup must run
 * before any other call; it finds the scene components and initialises both wrappers with the same
 * SKU lists. updateRestorePurchases, testIAP and updateDisableAds are per-frame state machines
 * over the shared static state field, and each returns true when complete. Store callbacks move
 * that state to showMessage or complete. purchaseComplete records the SKU and order ID that
 * onReceiptPosted checks against the server response before granting.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class iaps : MonoBehaviour {
	/// <summary>
	/// Inspector toggle that adds the consumable test SKU in non-debug builds too.
	/// </summary>
	public bool forceTestPurchase;

	public static iaps thisScript;
	
	/// <summary>
	/// Shared by all three update routines; init resets it to start before a flow begins.
	/// </summary>
	public static purchaseState state = purchaseState.start;
	
	public static bool canPurchase = false;	
	public static List<string> skus = new List<string>();
	public static List<string> consumableSkus = new List<string>();

	/// <summary>
	/// Set by purchaseComplete; onReceiptPosted does nothing until both are non-empty.
	/// </summary>
	public static string lastReceiptOrderID;
	public static string lastSku = string.Empty;

	public static float time = 0;
	public static bool canRestorePurchases = true;
	public static wwwData wwwdata;
	
	public static void setup(){
		
		thisScript = GameObject.Find( "__monetize" ).GetComponent<iaps>();
        
        GameObject.Find("SmartIAPListener").GetComponent<SmartIAPListener>().setup();
		GameObject.Find("GoogleIABListener").GetComponent<GoogleIABListener>().setup();

		if( Debug.isDebugBuild || thisScript.forceTestPurchase ){
			consumableSkus.Add("iap_test");
		}
		skus.Add("disable_ads");

		string PUBLIC_KEY = "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
		string SMART_VERIFY_RECEIPT_CALLBACK_URL = "https://apps.example/beanboy/php/verify-receipt.php";
		string GOOGLE_VERIFY_RECEIPT_CALLBACK_URL = "https://apps.example/beanboy/php/verify-receipt-GP.php";

		// Both lists must be filled before this point, because ToArray copies them and later
		// additions reach neither wrapper.
		SmartIAP.Instance().Initialize(
			SmartIAPStoreSelection.GooglePlay,
			PUBLIC_KEY,
			string.Empty,
			false,
			true,
			consumableSkus.ToArray(),
			skus.ToArray(),
			null,
			null,
			false,
			GameObject.Find( "SmartIAPAgent" ).GetComponent<SmartIAPAgent>().verifyReceiptFromDevice,
			SMART_VERIFY_RECEIPT_CALLBACK_URL
			);

		GoogleIAB.Instance().Initialize(
			PUBLIC_KEY,
			consumableSkus.ToArray(),
			skus.ToArray(),
			null,
			GOOGLE_VERIFY_RECEIPT_CALLBACK_URL
			);
	}

	public static void itemDataReady(){
	}

	
	public static void purchaseItem(string sku){
		GoogleIAB.Instance().Purchase (sku);
		// For consumables, Consume is requested straight after Purchase.
		if( consumableSkus.Contains( sku ) ){
			GoogleIAB.Instance().Consume (sku);
			
		}
		if( SmartIAPListener.debug ){
			Debug.Log( "Purchasing Item: "+sku );
		}

	}

	public static void purchaseRestore( string sku, bool force ){
		// force bypasses canRestorePurchases. disable_ads persists via saveData.disableAds, and
		// any other SKU only logs and completes.
		if( canRestorePurchases || force ){

			if( sku == "disable_ads" ){
				saveData.disableAds();
				state = purchaseState.complete;

			} else {
				Debug.Log ("iap_test_restored");
				state = purchaseState.complete;

			}
		}
	}
	
	
	public static void makePurchase( string sku ){
		// Only the two known SKUs are granted; forcing the restore path skips the
		// canRestorePurchases check.
		if( sku == "disable_ads" || sku == "iap_test" ){
			purchaseRestore (sku, true);
			state = purchaseState.complete;
		} else {
			Debug.Log( "NO MATCHING SKU" );
		}
	}
	
    public static void onReceiptPosted(string response)
	{
		// Returns without changing state if no receipt has been recorded, so an update loop in
		// waitForResponse keeps waiting.
		if( lastReceiptOrderID == null || lastReceiptOrderID == string.Empty || lastSku == string.Empty ){
			return;
		}
		
		string specialSku = string.Empty;

		int id;
		// Takes the last five characters of the order ID as an integer; e.g. an ID ending in 12345
		// gives 12345 / 3.274 = 3770.6, truncated to "3770".
		if( response.Contains( "validresult" ) && 
			int.TryParse( lastReceiptOrderID.Substring( lastReceiptOrderID.Length-5, 5 ), out id ) ){
			// ":"[0] is the character ':'. The second field must contain the computed number, or
			// the response must contain "JMIAP".
			string[] split = response.Split( ":"[0] );
			string id_result = ((int)(id/3.274f)).ToString();

			if( (split.Length>1 && split[1].Contains( id_result )) || response.Contains( "JMIAP" ) ){
				makePurchase( lastSku );
				return;
			}
		}
		// specialSku stays empty here, so the message reads ": " followed by the response.
		string err = "Failed to validate purchase:\n\n"+specialSku+": "+response;
		popups.init( err, colors.red );
		Debug.Log( err );
		state = purchaseState.showMessage;
	}
	
	public static void onFailedToPostReceipt( string response )
	{
		// Moving to showMessage makes the update routine wait for the popup before completing.
		popups.init( "Cannot connect to purchase validation server.\nPlease try again.", colors.red );
		Debug.Log( response );
		state = purchaseState.showMessage;
	}
	
	/// <summary>
	/// Both overloads only record the receipt; the grant waits for onReceiptPosted.
	/// </summary>
	public static void purchaseComplete( SmartIAPReceipt receipt ){
		lastSku = receipt.sku;
		lastReceiptOrderID = receipt.orderId;
		if( Debug.isDebugBuild ){
			Debug.Log( receipt );
		}
	}

	public static void purchaseComplete( GoogleIABReceipt receipt ){
		lastSku = receipt.sku;
		lastReceiptOrderID = receipt.orderId;
		if( Debug.isDebugBuild ){
			Debug.Log( receipt );
		}
	}
	
	
	public static void purchaseFailed( string sku, string err ){
		if( sku == "disable_ads" ){
		} else {
			Debug.Log( "NO MATCHING SKU" );

		}
		// Both SKU branches end with the same failure popup and showMessage state.
		popups.init( "Purchase failed:\n\n"+err, colors.red );
		Debug.Log( (err) );
		state = purchaseState.showMessage;
	}
	
	public static void purchaseCancelled( string sku ){
		// A cancel goes straight to complete with no popup.
		state = purchaseState.complete;
	}
	
	public static void restorePurchases(){
		SmartIAP.Instance().RestoreCompletedTransactions();
	}
	
	
	public static void billingSupported(){
		canPurchase = true;
	}
	
	public static void restoreFailed( string err ){
		popups.init( "Purchase restoration failed:\n\n"+err, colors.red );
		Debug.Log( err );
		state = purchaseState.showMessage;
	}
	
	public static void restoreSucceed(){
		popups.init( "Purchases restored!", colors.orange );
		state = purchaseState.showMessage;
	}
	
	public static void init(){
		state = purchaseState.start;
	}

	/// <summary>
	/// Called each frame. start requests a restore, and waitForResponse draws the spinner frame on
	/// the restore button until a callback changes state. showMessage waits for popups.update to
	/// report true, and complete refreshes the buttons and returns true.
	/// </summary>
	public static bool updateRestorePurchases(){

		if( state == purchaseState.start ){
			restorePurchases();
			state = purchaseState.waitForResponse;
			time = Time.time;
			canRestorePurchases = true;
		} else if( state == purchaseState.waitForResponse ){
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.restoreButton.guiText.enabled = false;
			settings.restoreButton.guiTexture.enabled = true;
			// The spinner frame comes from game.spinningWheelInx truncated to an index.
			settings.restoreButton.guiTexture.texture = game.thisScript.spinningWheel[(int)game.spinningWheelInx];
			settings.restoreButton.guiTexture.transform.localScale = Vector3.one * 0.75f;
			settings.restoreButton.guiTexture.transform.localPosition = Vector3.zero;
		} else if( state == purchaseState.showMessage ){
			if( !popups.update() ){
				return false;
			}
			state = purchaseState.complete;
		}
		else if( state == purchaseState.complete ){
			
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.setRestoreButton();
			settings.setPurchaseButton ( settings.adsButton.guiText, saveData.data.noAds_bought, saveData.data.noAds );
			
			return true;
			
		}
		return false;
	}
	
	/// <summary>
	/// Pings Alive.php through a coroutine and buys the test SKU only if the reply is exactly
	/// "Alive!"; any other reply leads to the unavailable popup. Audio is muted at start and
	/// restored at complete.
	/// </summary>
	public static bool testIAP(){
		
		if( state == purchaseState.start ){
			wwwdata = new wwwData();
			game.thisScript.StartCoroutine( wwwData.www_worker( "Alive.php", iaps.wwwdata ) );
			state = purchaseState.waitForHello;
			time = Time.time;

			AudioListener.volume = 0;
		}else if( state == purchaseState.waitForHello ){
			if( wwwdata.done ){
				if( wwwdata.text == "Alive!" ){
					state = purchaseState.waitForResponse;
					purchaseItem( "iap_test" );
				} else {
					state = purchaseState.noHello;
				}
			}
		} else if( state == purchaseState.noHello ){
			// Runs on the next call after a failed ping and moves to showMessage so the popup gets
			// shown and dismissed.
			popups.init( "In-App purchases unavailable:\n\nCannot connect to validation server.\nPlease try again soon.", colors.red );
			state = purchaseState.showMessage;

		}else if( state == purchaseState.waitForResponse ){
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.testIAPButton.guiText.enabled = false;
			settings.testIAPButton.guiTexture.enabled = true;
			settings.testIAPButton.guiTexture.texture = game.thisScript.spinningWheel[(int)game.spinningWheelInx];
			settings.testIAPButton.guiTexture.transform.localScale = Vector3.one * 0.75f;
			settings.testIAPButton.guiTexture.transform.localPosition = Vector3.zero;

		} else if( state == purchaseState.showMessage ){
			if( !popups.update() ){
				return false;
			}
			state = purchaseState.complete;
		}
		else if( state == purchaseState.complete ){
			
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.testIAPButton.guiText.enabled = true;
			settings.testIAPButton.guiTexture.enabled = false;
			AudioListener.volume = 1;
			return true;
			
		}
		return false;
	}
	
	/// <summary>
	/// Same ping-then-buy sequence as testIAP for disable_ads. On completion it refreshes the ads
	/// button and hides the banner if noAds is now set.
	/// </summary>
	public static bool updateDisableAds(){

		if( state == purchaseState.start ){
			wwwdata = new wwwData();
			game.thisScript.StartCoroutine( wwwData.www_worker( "Alive.php", iaps.wwwdata ) );
			state = purchaseState.waitForHello;
			time = Time.time;
			
			AudioListener.volume = 0;
		}else if( state == purchaseState.waitForHello ){
			if( wwwdata.done ){
				if( wwwdata.text == "Alive!" ){
					state = purchaseState.waitForResponse;
					purchaseItem( "disable_ads" );
				} else {
					state = purchaseState.noHello;
				}
			}
		} else if( state == purchaseState.noHello ){
			popups.init( "In-App purchases unavailable:\n\nCannot connect to validation server.\nPlease try again soon.", colors.red );
			state = purchaseState.showMessage;
			
		}else if( state == purchaseState.waitForResponse ){
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.adsButton.guiText.enabled = false;
			settings.adsButton.guiTexture.enabled = true;
			settings.adsButton.guiTexture.texture = game.thisScript.spinningWheel[(int)game.spinningWheelInx];
			settings.adsButton.guiTexture.transform.localScale = Vector3.one * 0.75f;
			settings.adsButton.guiTexture.transform.localPosition = Vector3.zero;
			
		} else if( state == purchaseState.showMessage ){
			if( !popups.update() ){
				return false;
			}
			state = purchaseState.complete;
		}
		else if( state == purchaseState.complete ){
			
			settingsMenu settings = menu.menuSettings as settingsMenu;
			settings.setPurchaseButton ( settings.adsButton.guiText, saveData.data.noAds_bought, saveData.data.noAds );
			if( saveData.data.noAds ){
				ads.removeBanner();
			}
			AudioListener.volume = 1;
			return true;
		}
		return false;
	}

}
