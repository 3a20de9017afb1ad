/*
 * Polls a remote init script and applies its settings as a state machine advanced by update each
 * frame. State 0 builds the request and starts a coroutine that fills wwwdata, and 10 waits until
 * it is done. State 50 parses the reply into ad, score and interval settings and decides whether
 * to show an upgrade button, and 999 waits remoteInitInterval seconds before starting over. setup
 * must run before the first update because it finds the logo and upgrade objects that every
 * outcome adjusts.
 */
using UnityEngine;

using System.Xml.Serialization;
using System.Text;

public class remoteUpdate : MonoBehaviour {
	public static wwwData wwwdata;
	
	// 0_init
	// 10_wait for response
	// 50_got response
	// 999_wait between updates
	public static int state = 0;
	public static bool thisAppUpToDate = true;
	public static string updateURL = string.Empty;
	/// <summary>
	/// Compared against Time.time in seconds, so 300 means a new request five minutes after the
	/// last reply or error.
	/// </summary>
	public static int remoteInitInterval = 60 * 5; // do init on remote server every 5 minutes
	public static float lastUpdateTime = 0f;
	
	public static GUIItem menuLogo;

	public static GUIItem menuUpgradeRoot;
	public static GUIItem menuUpgradeButton;
	
	
	public static StringBuilder sb = new StringBuilder();
	
	public static void setup() {
		menuLogo = new GUIItem( GameObject.Find("_menu_logo_text_root"));
		
		menuUpgradeRoot = new GUIItem( GameObject.Find("_menu_upgrade_root"));
		menuUpgradeButton = new GUIItem( menuUpgradeRoot.transform.Find("_menu_circle").gameObject);
		menuUpgradeRoot.go.SetActive(false);

		menuUpgradeButton.setAll(true);
		menuUpgradeRoot.setAll(true);
		
		state = 0;
	}
	
	public static void update () {
		if (state == 0) {
			// Clearing the shared builder keeps each request from carrying the previous one's
			// text.
			sb.Length = 0;
			thisAppUpToDate = true;
			wwwdata = new wwwData();
			sb.Append("Init.php?plt=ANDROID");
			if (quality.lowQuality) {
				sb.Append("&qlty=LOW");
			}
			// The request runs as a coroutine on the game script; only the done, error and text
			// fields of wwwdata carry its result back here.
			game.thisScript.StartCoroutine(wwwData.www_worker(sb.ToString(), wwwdata));
			state = 10;
			menuLogo.setAll(true);
			return;
		}
		if (state == 10) {
			if (wwwdata.done == true) {
				// On error the logo is restored, the upgrade button is hidden and the normal wait
				// applies, so a failed request is retried after the same interval.
				if (wwwdata.error == true) {
					state = 999;
					lastUpdateTime = Time.time;
					thisAppUpToDate = true;
					
					menuLogo.transform.localScale = menuLogo.origScale;
					menuLogo.transform.localPosition = menuLogo.origPosition;
					menuUpgradeRoot.go.SetActive(false);
					Debug.Log("remoteUpdateError");
					return;
				}
				state = 50;
			}
			return;
		}
		if (state == 50) {
			// Called before parsing so values from the reply are applied on top of whatever it
			// sets.
			ads.setDefaultValues();
			thisAppUpToDate = true;
			
			// The reply is comma-separated key|value pairs, for example
			// CurrVer|124,RemoteInitInterval|120; entries without a pipe are skipped, and unknown
			// keys change nothing.
			string[] bits = wwwdata.text.Split(","[0]); // split into lines
			
			for (int i = 0; i < bits.Length; i++) {		// split lines into args and set stuff
				string[] line = bits[i].Split("|"[0]);
				if (line.Length > 1) {
					if (line[0] == "CurrVer") {
						int ver = 0;
						if (int.TryParse(line[1], out ver) == true) {
							// Dots are stripped from the app version before comparing, so 1.2.3
							// becomes 123; with CurrVer|124 the app counts as out of date.
							string appVerString = Analytics.Instance.appVersion.ToString();
							appVerString = appVerString.Replace(".",string.Empty);
							int appVer = 0;
							if (int.TryParse(appVerString, out appVer) == true) {
								if (appVer < ver) {
									thisAppUpToDate = false;	
								}
							}
						}
						
					} else if (line[0] == "ISampRate") {
						int nextInt = (int)ads.timeToNextInterstitial;
						// Each numeric key starts from the current value and assigns only when
						// parsing succeeds, so a malformed value leaves the setting unchanged.
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.setNextInterstitialTime( nextInt );
						}	
						
					} else if (line[0] == "BSampRate") {
						int nextInt = (int)ads.adWaitTime;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.setNextAdWaitTime( nextInt );
						}	
						
					} else if (line[0] == "updateURL") {
						updateURL = line[1];
						
					} else if (line[0] == "ScoreCheckTimeout") {
						float nextFloat = scoreMenu.scoreCheckTimeout;
						if (float.TryParse(line[1], out nextFloat) == true) {
							scoreMenu.scoreCheckTimeout = nextFloat;
						}
						
					} else if (line[0] == "RemoteInitInterval") {
						int nextInt = remoteInitInterval;
						if (int.TryParse(line[1], out nextInt) == true) {
							remoteInitInterval = nextInt;
						}	
						
					} else if (line[0] == "IScoreThresh") {
						int nextInt = ads.interstitialScoreThresh;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.interstitialScoreThresh = nextInt;
						}	
						
					} else if (line[0] == "IDuringGameplay") {
						bool nextBool = ads.interstitialDuringGameplay;
						if (bool.TryParse(line[1], out nextBool) == true) {
							ads.interstitialDuringGameplay = nextBool;
						}	
						
					} else if (line[0] == "CanShowInterstitial") {
						bool nextBool = ads.canShowInterstitial;
						if (bool.TryParse(line[1], out nextBool) == true) {
							ads.canShowInterstitial = nextBool;
						}	
						
					} else if (line[0] == "IGameplayScoreThresh") {
						int nextInt = ads.interstitialGameplayScoreThresh;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.interstitialGameplayScoreThresh = nextInt;
						}	
						
					} else if (line[0] == "canShowIncentivisedAds") {
						bool nextBool = ads.canShowIncentivisedAds;
						if (bool.TryParse(line[1], out nextBool) == true) {
							ads.canShowIncentivisedAds = nextBool;
						}
					
					} else if (line[0] == "incentivisedAdsMax") {
						int nextInt = ads.incentivisedAdsMax;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.incentivisedAdsMax = nextInt;
						}
					} else if (line[0] == "incentivisedAdsMin") {
						int nextInt = ads.incentivisedAdsMin;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.incentivisedAdsMin = nextInt;
						}
					} else if (line[0] == "incentivisedAdsTimeout") {
						int nextInt = ads.incentivisedAdsTimeout;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.incentivisedAdsTimeout = nextInt;
						}
					} else if (line[0] == "incentivisedAdsPenalty") {
						int nextInt = ads.incentivisedAdsPenalty;
						if (int.TryParse(line[1], out nextInt) == true) {
							ads.incentivisedAdsPenalty = nextInt;
						}
					}
					
					
					
					if (Debug.isDebugBuild) {
						Debug.Log(line[0]+" - "+line[1]);	
					}
				}
			}
			// An out-of-date app shows the upgrade button only if updateURL is non-empty and
			// contains one of the two accepted store host fragments; otherwise it is treated as up
			// to date.
			if (thisAppUpToDate == false) {
				if (updateURL == string.Empty) {
					thisAppUpToDate = true;	
				}
			}
			if (thisAppUpToDate == false) {
				if (updateURL.Contains("google.") == false && updateURL.Contains("apple.") == false)	{
					thisAppUpToDate = true;	
				}
			}
			
			if (thisAppUpToDate == true) {
				menuLogo.transform.localScale = menuLogo.origScale;
				menuLogo.transform.localPosition = menuLogo.origPosition;
				menuUpgradeRoot.go.SetActive(false);
				
				
			} else {
				menuUpgradeRoot.go.SetActive(true);

				// While out of date, the logo shrinks to 85% of its original scale and moves up
				// 0.01 as the upgrade button shows.
				menuLogo.transform.localScale = menuLogo.origScale * 0.85f;
				Vector3 lp = menuLogo.origPosition;
				lp.y += 0.01f;
				menuLogo.transform.localPosition = lp;
			}
			
			state = 999;
			lastUpdateTime = Time.time;	
			return;	
		}
		if (state == 999) {
			if (Time.time - lastUpdateTime > remoteInitInterval) {
				state = 0;	
			}
		}
	}
	
}
