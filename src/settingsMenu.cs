/*
 * Shows the settings panel: toggles for music, sound and analytics, a purchase button for removing
 * ads, a test-purchase button in debug builds, and a back button. setCheck and the toggle actions
 * write to whichever item touchingItem holds, so callers point it at a button first. Unlike the
 * other menus, update runs the pressed action immediately and bounces afterwards. The purchase
 * actions then move to the iap state, where the action repeats every frame until the iaps call
 * reports completion and lastState is restored.
 */
using UnityEngine;

public class settingsMenu : menuItem
{
	public GUIItem musicButton;
	public GUIItem soundButton;
	public GUIItem GAButton;
	public GUIItem adsButton;
	public GUIItem backButton;

	/// <summary>
	/// Built in init but hidden there.
	/// </summary>
	public GUIItem restoreButton = null;
	public GUIItem testIAPButton = null;
	/// <summary>
	/// Reset to 0 at the start of each purchase flow.
	/// </summary>
	public int subState = 0;

	public settingsMenu() 
	{
		init();
	}
	
	public override void init()
	{
		if ( thisMenu != null )
			return;
		
		thisMenu = GameObject.Find ("_subMenu_settings");
		thisMenu.transform.localPosition = new Vector3( startX, thisMenu.transform.localPosition.y, 0 );
		if ( resolution.xRatio < 1 )
			thisMenu.transform.localScale *= resolution.xRatio;
		
		state = menuState.waitForNoInput;

		// touchingItem is pointed at each new button because setCheck writes through it; it is
		// cleared at the end of init.
		touchingItem = musicButton = new GUIItem( GameObject.Find("_subMenu_settings_music") );
		// The item is retargeted to its circle child, so bouncing and scaling act on the circle,
		// and origScale is read again from it.
		musicButton.transform = musicButton.transform.Find( "_subMenu_circle" );
		musicButton.origScale = musicButton.transform.localScale;
		musicButton.guiText = musicButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		musicButton.setAll( true );
		setCheck( saveData.data.musicEnabled );

		touchingItem = soundButton = new GUIItem( GameObject.Find("_subMenu_settings_sound") );
		soundButton.transform = soundButton.transform.Find( "_subMenu_circle" );
		soundButton.origScale = soundButton.transform.localScale;
		soundButton.guiText = soundButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		soundButton.setAll( true );
		setCheck( saveData.data.soundEnabled );

		touchingItem = GAButton = new GUIItem( GameObject.Find("_subMenu_settings_analytics") );
		GAButton.transform = GAButton.transform.Find( "_subMenu_circle" );
		GAButton.origScale = GAButton.transform.localScale;
		GAButton.guiText = GAButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		GAButton.setAll( true );
		setCheck( saveData.data.GAEnabled );


		touchingItem = adsButton = new GUIItem( GameObject.Find("_subMenu_settings_ads") );
		adsButton.transform = adsButton.transform.Find( "_subMenu_circle" );
		adsButton.origScale = adsButton.transform.localScale;
		adsButton.guiText = adsButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		// The ads row also keeps the check's texture, which setPurchaseButton hides.
		adsButton.guiTexture = adsButton.transform.Find( "_subMenu_circleCheck" ).guiTexture;
		adsButton.setAll( true );
		setPurchaseButton( adsButton.guiText, saveData.data.noAds_bought, saveData.data.noAds );

		
		touchingItem = restoreButton = new GUIItem( GameObject.Find("_subMenu_settings_restoreIAP") );
		restoreButton.transform = restoreButton.transform.Find( "_subMenu_circle" );
		restoreButton.origScale = restoreButton.transform.localScale;
		restoreButton.guiText = restoreButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		restoreButton.guiTexture = restoreButton.transform.Find( "_subMenu_circleCheck" ).guiTexture;
		restoreButton.setAll( false );

		touchingItem = testIAPButton = new GUIItem( GameObject.Find("_subMenu_settings_testIAP") );
		testIAPButton.transform = testIAPButton.transform.Find( "_subMenu_circle" );
		testIAPButton.origScale = testIAPButton.transform.localScale;
		testIAPButton.guiText = testIAPButton.transform.Find( "_subMenu_circleCheck" ).guiText;
		testIAPButton.guiTexture = testIAPButton.transform.Find( "_subMenu_circleCheck").guiTexture;
		testIAPButton.setAll( true );

		// The test-purchase row is kept only in debug builds or when forceTestPurchase is set;
		// update uses the same condition when hit-testing.
		if ( UnityEngine.Debug.isDebugBuild || iaps.thisScript.forceTestPurchase ) 
		{
		} 
		else 
		{
			GameObject.Find("_subMenu_settings_testIAP").SetActive( false);
		}

		backButton = new GUIItem( GameObject.Find("_subMenu_settings_back") );
		backButton.setAll( true );

		thisMenu.SetActive( false );
		touchingItem = null;
	}

    public void setRestoreButton()
    {
        restoreButton.guiText.enabled = true;
        restoreButton.guiTexture.enabled = false;
        restoreButton.guiText.transform.localPosition = new Vector3(-0.03f, 0.03f, 500);
        restoreButton.guiText.transform.localScale = new Vector3(1.3f, 1, 1);
    }

	public void setPurchaseButton( GUIText item, bool val, bool val2 )
	{
		// Hides the texture and shows the text on the same object before choosing one of three
		// looks.
		item.GetComponent<GUITexture>().enabled = false;
		item.guiText.enabled = true;
		// Bought and enabled uses setCheck's true mark and color; bought but disabled uses its
		// false mark and color; not bought shows a green BUY label scaled to 0.7 by 0.35 and
		// raised by 0.05.
		if ( val == true )
		{
			if ( val2 == true ) 
			{
				item.text = "¹";
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				item.color = new Color( 240 / 255f, 165 / 255f, 25 / 255f, 1 );
			}
			else 
			{
				item.text = "¸";
				item.transform.localScale = Vector3.one;
				item.transform.localPosition = Vector3.zero;
				item.color = new Color( 230 / 255f, 100 / 255f, 100 / 255f, 1 );
			}
		} 
		else 
		{
			item.text = "BUY";
			item.transform.localScale = new Vector3( 0.7f, 0.35f, 1 );
			item.transform.localPosition = new Vector3( 0, 0.05f, 0 );
			item.color = new Color( 75 / 255f, 160 / 255f, 85 / 255f, 1 );
		}
	}

	public void setCheck( bool val )
	{
		// Writes to touchingItem rather than a parameter, so touchingItem must already point at
		// the intended button.
		if ( val == true ) 
		{
			touchingItem.guiText.text = "¹";
			touchingItem.guiText.color = new Color( 240 / 255f, 165 / 255f, 25 / 255f, 1 );
		}
		else 
		{
			touchingItem.guiText.text = "¸";
			touchingItem.guiText.color = new Color( 230 / 255f, 100 / 255f, 100 / 255f, 1 );
		}
	}
	
	public void setMusic()
	{
		// Flips and saves the flag, then redraws the mark on touchingItem, which update set to the
		// pressed button before calling this.
		bool val = !saveData.data.musicEnabled;
		saveData.setMusic( val );
		setCheck( val );
	}
	
	public void setSound()
	{
		bool val = !saveData.data.soundEnabled;
		saveData.setSound( val );
		setCheck( val );
	}

	public void setGA()
	{
		bool val = !saveData.data.GAEnabled;
		saveData.setGA( val );
		setCheck( val );
	}

	/// <summary>
	/// Runs on the press and then every frame in iap. In iap, it polls iaps.updateDisableAds and
	/// returns to init with a redrawn button once that call reports true. Outside iap, a bought
	/// upgrade simply flips noAds; an unbought one does nothing here, and the purchase starts after
	/// the bounce.
	/// </summary>
	public void setAds() 
	{
		bool adsChanged = false;
		if ( state == menuState.iap ) 
		{
			game.state = gameState.processMenu;
			if ( iaps.updateDisableAds() ) 
			{
				game.state = lastState;
				lastState = gameState.none;
				state = menuState.init;
				setPurchaseButton( adsButton.guiText, saveData.data.noAds_bought, saveData.data.noAds  );
				adsChanged = true;
			}
		} 
		else 
		{
			if ( saveData.data.noAds_bought == true )
			{
				bool val = !saveData.data.noAds;
				saveData.setAds( val );
				setPurchaseButton( adsButton.guiText, saveData.data.noAds_bought,saveData.data.noAds  );
				adsChanged = true;
				if ( state == menuState.iap )
					state = menuState.init;
			}
		}
		// The banner changes only on a real change: it is removed when noAds is set, or shown
		// again with currentAdInx reset to -1.
		if ( adsChanged ) 
		{
			if( saveData.data.noAds )
			{
				ads.removeBanner();
			}
			else
			{
				ads.currentAdInx = -1;
				ads.showBanner();
			}
		}
	}
	
	/// <summary>
	/// Polled every frame in iap; game.state stays processMenu until updateRestorePurchases returns
	/// true.
	/// </summary>
	public void restoreIAP() 
	{
		game.state = gameState.processMenu;
		if ( iaps.updateRestorePurchases() ) 
		{
			game.state = lastState;
			lastState = gameState.none;
			state = menuState.init;
		}
	}
	
	public void testIAP() 
	{
		// Called once on the press and then every frame in iap until iaps.testIAP returns true.
		game.state = gameState.processMenu;
		if ( iaps.testIAP() ) 
		{
			game.state = lastState;
			lastState = gameState.none;
			state = menuState.init;
		}
	}
	
	public void back()
	{
		sound.playMenuClose();
		baseState = menuState.close;
	}
	
	public override bool update ()
	{
		// Each opening redraws every mark from saveData, moving touchingItem across the toggles
		// because setCheck writes through it.
		if ( state == menuState.init )
		{
			touchingItem = GAButton;
			setCheck( saveData.data .GAEnabled );

			touchingItem = musicButton;
			setCheck( saveData.data.musicEnabled );
			
			touchingItem = soundButton;
			setCheck( saveData.data.soundEnabled );

			setPurchaseButton( adsButton.guiText, saveData.data.noAds_bought, saveData.data.noAds  );

			state = menuState.waitForNoInput;
		}
		
		if ( state == menuState.waitForNoInput ) 
		{
			if ( Input.GetMouseButton(0) == false )
				state = menuState.waitForInput;
		}
		else if ( state == menuState.waitForInput )
		{
			if ( Input.GetMouseButton(0) == true || Input.GetKeyDown(KeyCode.Escape) ) 
			{
				// check input
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add( musicButton);
				GUIItem.touchingItems.Add( soundButton);
				GUIItem.touchingItems.Add( GAButton);
				GUIItem.touchingItems.Add( adsButton);
				GUIItem.touchingItems.Add(backButton);
				if ( UnityEngine.Debug.isDebugBuild || iaps.thisScript.forceTestPurchase ) 
				{
					GUIItem.touchingItems.Add( testIAPButton);
				}
				touchingItem = GUIItem.touchingItem();
				
				if ( touchingItem == musicButton ) 
				{
					pressButton = setMusic;
				} 
				else if ( touchingItem == soundButton ) 
				{
					pressButton = setSound;
				}
				else if ( touchingItem == GAButton ) 
				{
					pressButton = setGA;
				}
				else if ( touchingItem == testIAPButton ) 
				{
					// Purchase flows reset subState, call iaps.init and save game.state so it can
					// be restored when the flow completes.
					subState = 0;
					iaps.init();
					lastState = game.state;
					pressButton = testIAP;
				}
				else if ( touchingItem == adsButton ) 
				{
					// iaps is prepared only when the upgrade is not yet bought; a bought upgrade
					// just toggles.
					if ( saveData.data.noAds_bought == false ) 
					{
						subState = 0;
						iaps.init();
						lastState = game.state;
					}
					pressButton = setAds;
				}
				else if ( touchingItem == restoreButton ) 
				{
					subState = 0;
					iaps.init();
					lastState = game.state;
					pressButton = restoreIAP;
				}
				else if ( touchingItem == backButton || touchingItem == GUIItem.escape ) 
				{
					touchingItem = backButton;
					pressButton = back;
				}
				else
				{
					state = menuState.waitForNoInput;
				}

				if ( touchingItem != null ) 
				{
					// The action runs on the press itself, so a toggle changes before its bounce
					// plays.
					pressButton();
					state = menuState.bounceButton;
					touchingItem.bounceInx = 0;
					menu.buttonSound();
					return true;
				}
			}
		}
		else if ( state == menuState.bounceButton ) 
		{
			touchingItem.bounce();
			if ( touchingItem.bounceInx >= GUIItem.bounceVals.Length )
			{
				// Purchase flows continue in iap; every other button returns to init, which
				// redraws all marks.
				if ( touchingItem == adsButton && saveData.data.noAds_bought == false ) 
				{
					state = menuState.iap;
				}
				else if ( touchingItem == testIAPButton ) 
				{
					state = menuState.iap;
				}
				else if ( touchingItem == restoreButton ) 
				{
					state = menuState.iap;
				}
				else
				{
					state = menuState.init;
				}
			}
		}
		else if ( state == menuState.iap )
		{
			// pressButton still holds the purchase action, which keeps being called until it sets
			// state back to init.
			pressButton();
		}
		return false;
	}
}
