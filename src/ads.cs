/*
 * Drives banner and interstitial ads through the AdMob wrapper and rewarded videos through Unity
 * Ads, keeping all timing and readiness state in static fields. setup must run first: it finds the
 * mockup GUI objects, backdates the interstitial clock and queues the first interstitial load.
 * updateBanner is called repeatedly, accumulates real time and reloads the banner once adWaitTime
 * passes. Interstitials move through loadInterstitial, interstitialReceived or interstitialFailed,
 * showInterstitial and leaveInterstitial, while passesInterstitialTest decides timing. With
 * showMockup set, GUI mockups are shown beside the real calls and fake the receive callbacks.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class ads : MonoBehaviour {

	/// <summary>
	/// realtimeSinceStartup at the previous updateBanner call; starts at 0, so the first delta is
	/// the whole time since startup.
	/// </summary>
	public static float lastTime;
	/// <summary>
	/// Seconds since the banner was received. setup sets it to 10000 so the first updateBanner
	/// loads at once, and loadBanner sets it to -50.
	/// </summary>
	public static float lastAdTime = -100;
	public static bool bannerVisible;
	/// <summary>
	/// -1 means no fake receive is pending; otherwise the Time.time after which updateBanner calls
	/// receivedBanner.
	/// </summary>
	public static float mockupReceivedTime = -1;
	public static bool newBannerReady;

	public static GUIItem ad_mockup;
	public static GUIItem ad_interstitial_mockup;
	public static bool showMockup = false;
	public static bool showMockupDebug = false;
	public static bool bannerLoaded;
	public static int currentAdInx;
	public static int loadedAdInx;

	public static bool incentivisedAdShowing;
	public static bool canShowIncentivisedAds;
	/// <summary>
	/// Rewarded star value starts at the max and drops by the penalty per finished video down to
	/// the min: 500, 475, 450 … reaching 150 after 14 videos.
	/// </summary>
	public static int incentivisedAdsMax = 500;
	public static int incentivisedAdsMin = 150;
	public static int incentivisedAdsPenalty = 25;
	public static int incentivisedAdsTimeout = 15;
	public static int incentivisedStarValue;
	public static float lastIncentiveValueChange = -100;
	public static int currentIncentivisedStarValue = -1;

	/// <summary>
	/// Time.time from which the interstitial interval is measured.
	/// </summary>
	public static float interstitialTime;
	public static float timeToNextInterstitial = 130;
	public static bool interstitialDuringGameplay = false;
	public static int interstitialScore;
	public static int interstitialScoreThresh = 100000;
	public static bool interstitialReady;
	public static bool loadingInterstitial;
	/// <summary>
	/// Seconds of accumulated real time before the banner is reloaded; setNextAdWaitTime keeps it
	/// at 15 or more.
	/// </summary>
	public static float adWaitTime = 45f;
	public static bool canShowInterstitial = true;
	public static bool interstitialVisible;
	public static int interstitialGameplayScoreThresh = 100000;
	public static int mockupState;

		
	public static void setup(){
		ad_mockup = new GUIItem( GameObject.Find( "_GUI_ad_mockup" ) );
		ad_interstitial_mockup = new GUIItem( GameObject.Find( "_GUI_ad_interstitial_mockup" ) );
        lastAdTime = 10000;
		// Backdating by half the interval makes the first interstitial eligible after 65 seconds
		// instead of 130.
		interstitialTime = Time.time - timeToNextInterstitial/2;
		queueNewInterstitial();
        if( Advertisement.isSupported ) {
			Advertisement.allowPrecache = true;
			Advertisement.Initialize ("YOUR_UNITY_ADS_GAME_ID", false);
		}
		incentivisedStarValue = incentivisedAdsMax;
	}
	

	/// <summary>
	/// The local canShowIncentivisedAds gate is checked before asking Unity Ads whether
	/// rewardedVideoZone has content ready.
	/// </summary>
	public static bool incentivisedAdIsReady(){
		if( !canShowIncentivisedAds ){
			return false;
		}
		
		return Advertisement.isReady( "rewardedVideoZone" );
	}
	
	public static void showIncentivisedAd(){


		// Restarting the interstitial clock and score keeps an interstitial from passing the time
		// or score test right after the video.
		interstitialTime = Time.time;
		interstitialScore = 0;
		game.fingerStart = Vector3.zero;
		game.fingerEnd = Vector3.zero;
		incentivisedAdShowing = true;
		Advertisement.Show ("rewardedVideoZone", new ShowOptions {
			pause = true,
			resultCallback = result => {
				// The flag clears on every result, but stars, sound and the volume reset happen
				// only when the video finished.
				incentivisedAdShowing = false;
				if (result == ShowResult.Finished) {
					saveData.grabStar( incentivisedStarValue );
					stars.setStarText();
					sound.playSound( sound.thisScript.bellSpecial, 1f, Random.Range( 0.9f, 1.1f ) );
					// E.g. 500 becomes 475; at 160 it becomes max(150, 135) = 150.
					incentivisedStarValue = Mathf.Max( incentivisedAdsMin, incentivisedStarValue - incentivisedAdsPenalty );
					lastIncentiveValueChange = Time.time;
					bonuses.earnStars.setAll( false );
					bonuses.earnStars.bounceInx = 0;
					AudioListener.volume = 1;
				}
				
			}
		});
	}


    public static void loadBanner(){
        // Unless receivedBanner resets this to 0, the next reload waits adWaitTime + 50 seconds,
        // 95 with the default 45.
        lastAdTime = -50;
		if( showMockup ){
			if( showMockupDebug ){
                Debug.Log("Load banner");
            }
			// Schedules the fake receive 0.5 to 1.5 seconds ahead for updateBanner to fire.
			mockupReceivedTime = Time.time + Random.Range( 0.5f, 1.5f );
		}
		AdmobAd.Instance().LoadBannerAd(AdmobAd.BannerAdType.SmartBanner, AdmobAd.AdLayout.Bottom);
	}
	
	public static void receivedBanner(){
		if( showMockup ){
			// Integer Random.Range excludes its max, so each channel is 50 to 119 out of 255, a
			// darkish random colour.
			ad_mockup.guiTexture.color = new Color( Random.Range( 50, 120 )/255.0f, Random.Range( 50, 120 )/255.0f, Random.Range( 50, 120 )/255.0f );
		}
		lastAdTime = 0;
		loadedAdInx++;
		bannerLoaded = true;
	}
	
	public static void showBanner(){
		AdmobAd.Instance().ShowBannerAd();
		if( showMockup ){
			if( showMockupDebug ){
				Debug.Log( "Show Banner" );
			}
			// Reseeds Unity's random generator from real time times 10000.
			UnityEngine.Random.seed = (int)(Time.realtimeSinceStartup*10000);
			ad_mockup.hitBox.guiText.text = "Init ad";
			ad_mockup.set( true );
			ad_mockup.hitBox.set( true );
		}
	}
	
	public static void removeBanner(){
		bannerVisible = false;
		AdmobAd.Instance().HideBannerAd();
		if( showMockup ){
			if( showMockupDebug ){
				Debug.Log( "Hide banner" );
			}
			ad_mockup.set( false );
			ad_mockup.hitBox.set( false );
		}
	}
	
	public static void updateBanner(){
		// Uses real time rather than Time.time, so the count keeps going while time is scaled or
		// paused.
		lastAdTime += Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		// Runs on every call, so the show or hide request is issued each update.
		if( saveData.adsAreDisabled() ){
			removeBanner();
		} else {
			showBanner();
		}
		if( lastAdTime > adWaitTime ){
			if( showMockup && showMockupDebug ){
				Debug.Log( "Refresh Banner" );
			}
			if( !saveData.adsAreDisabled() ){
				loadBanner();
			}
		}
		if( showMockup ){
			ad_mockup.hitBox.guiText.text = "Displaying ad: "+((int)lastAdTime).ToString();
			// Resetting to -1 first makes the fake receive fire only once per load.
			if( mockupReceivedTime >= 0 && Time.time - mockupReceivedTime > 0 ){
				mockupReceivedTime = -1;
				receivedBanner();
			}
		}
	}
	
	/// <summary>
	/// Restores the field initialiser values for these six settings only; the rewarded values are
	/// left unchanged.
	/// </summary>
	public static void setDefaultValues(){
		timeToNextInterstitial = 130;
		interstitialScoreThresh = 100000;
		interstitialGameplayScoreThresh = 100000;
		interstitialDuringGameplay = false;
		adWaitTime = 45;
		canShowInterstitial = true;
	}
	
	public static void setNextInterstitialTime( int val ){
		// Floor of 60 seconds: 30 becomes 60 and 200 stays 200.
		timeToNextInterstitial = Mathf.Max( 60, val );
	}
	
	public static void mockupInterstitialInteract(){
	}
	
	public static void setNextAdWaitTime( int val ){
		// Floor of 15 seconds: 10 becomes 15.
		adWaitTime = Mathf.Max( 15, val );
	}
	
	public static void queueNewInterstitial(){
		// Skipping while loading or ready prevents duplicate load requests.
		if( loadingInterstitial || interstitialReady || saveData.adsAreDisabled() ){
			return;
		}
		loadInterstitial();
	}
	
	public static void showInterstitial(){
		// Muted here; resetAfterInterstitial sets the volume back to 1.
		AudioListener.volume = 0;

		AdmobAd.Instance().ShowInterstitialAd();
		interstitialVisible = true;
		if( showMockup ){
			ad_interstitial_mockup.set( true );
		}
	}
	
	public static void setInterstitialScore( int val ){
		if( val > 25 ){
			game.hasGottenOffGround = true;
		}
		// Keeps the highest score since the last interstitial, which is what the threshold tests
		// compare.
		interstitialScore = Mathf.Max( val, interstitialScore );
	}
	
	public static bool passesInterstitialTest(){
		if( !canShowInterstitial ){
			return false;
		}
		// In the initInterstitial state, the time or the score alone is enough. Otherwise it needs
		// interstitialDuringGameplay plus both the interval and the gameplay score. E.g. with 100
		// of 130 seconds gone and a score of 120000, it passes only in initInterstitial.
		if( game.state != gameState.initInterstitial ){
			if( interstitialDuringGameplay ){
				if( (Time.time - interstitialTime > timeToNextInterstitial) && interstitialScore >= interstitialGameplayScoreThresh ){
					return true;
				}
			}
		} else {
			if( Time.time - interstitialTime > timeToNextInterstitial || interstitialScore >= interstitialScoreThresh ){
				return true;
			}
		}
		return false;
	}
	
	public static bool shouldShowInterstitial(){
		// Also requires a loaded interstitial and ads not disabled.
		if( passesInterstitialTest() && interstitialReady && !saveData.adsAreDisabled() ){
			return true;
		}
		return false;
	}
	
	public static void loadInterstitial(){
		// Setting loading first makes queueNewInterstitial refuse further requests until a receive
		// or failure.
		loadingInterstitial = true;
		interstitialReady = false;
		AdmobAd.Instance().LoadInterstitialAd( true );

		if( showMockup ){
			// With the mockup, the interstitial counts as received at once.
			interstitialReceived();
		}
	}
	
	public static void resetAfterInterstitial(){
		AudioListener.volume = 1;
		loadingInterstitial = false;
		interstitialReady = false;
		// A new load is requested here only when interstitials can show during gameplay.
		if( interstitialDuringGameplay ){
			queueNewInterstitial();
		}
	}
	
	public static void interstitialReceived(){
		if( Debug.isDebugBuild ){
			Debug.Log( "RECEIVED INTERSTITIAL" );
		}
		interstitialReady = true;
		loadingInterstitial = false;
	}
	
	public static void interstitialFailed(){
		// Clears every flag; resetAfterInterstitial then restores volume and may queue a new load.
		interstitialReady = false;
		loadingInterstitial = false;
		loadingInterstitial = false;
		interstitialVisible = false;
		resetAfterInterstitial();
	}
	
	public static void leaveInterstitial(){
		if( showMockup ){
			ad_interstitial_mockup.set( false );
		}
		// Restarts the interval clock; the score is zeroed after resetAfterInterstitial runs.
		interstitialTime = Time.time;
		loadingInterstitial = false;
		resetAfterInterstitial();
		interstitialScore = 0;
		interstitialVisible = false;
		game.fingerStart = Vector3.zero;
		game.fingerEnd = Vector3.zero;
	}
	
	public static bool interstitialFinished(){
		// Becomes true once leaveInterstitial or interstitialFailed clears interstitialVisible.
		return !interstitialVisible;
	}
}
