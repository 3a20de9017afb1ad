/*
 * Shows an info panel with two buttons that open fixed web pages and a back button that closes it.
 * init finds, places and hides the panel once. update, driven while the menu is open, waits for
 * the pointer to be released. It then hit-tests a press against the three buttons, bounces the
 * button that was hit and runs that button's action when the bounce ends.
 */
using UnityEngine;
 
public class infoMenu : menuItem
{
	public GUIItem twitterButton;
	public GUIItem wwwButton;
	public GUIItem backButton;

	public infoMenu() 
	{
		init();
	}

	public override void init()
	{
		if ( thisMenu != null )
			return;

		thisMenu = GameObject.Find ("_subMenu_info");
		if( resolution.xRatio < 1 )
			thisMenu.transform.localScale *= resolution.xRatio;

		thisMenu.transform.localPosition = new Vector3( startX, thisMenu.transform.localPosition.y, 0 );
		
		state = menuState.waitForNoInput;
		
		twitterButton = new GUIItem( GameObject.Find("_subMenu_info_twitter") );
		twitterButton.setAll( true );
		
		wwwButton = new GUIItem( GameObject.Find("_subMenu_info_www") );
		wwwButton.setAll( true );

		backButton = new GUIItem( GameObject.Find("_subMenu_info_back") );
		backButton.setAll( true );

		thisMenu.SetActive( false );
	}

	public void openTwitter() 
	{
		// Opening a page leaves the menu open; after the bounce, update goes back to init and
		// waits for release again.
		Application.OpenURL( "http://www.twitter.com/quanolix/" );
	}

	public void openWWW()
	{
		Application.OpenURL( "http://www.quanolix.com" );
	}

	public void back()
	{
		sound.playMenuClose();
		baseState = menuState.close;
	}
	
	public override bool update ()
	{
		if ( state == menuState.init )
		{
			state = menuState.waitForNoInput;
		}

		if ( state == menuState.waitForNoInput ) 
		{
			// Waiting for release keeps a touch that is still held from the previous screen from
			// pressing a button.
			if ( Input.GetMouseButton(0) == false )
				state = menuState.waitForInput;
		}
		else if ( state == menuState.waitForInput )
		{
			if ( Input.GetMouseButton(0) == true || Input.GetKeyDown(KeyCode.Escape) ) 
			{
				// check input
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add(twitterButton);
				GUIItem.touchingItems.Add(wwwButton);
				GUIItem.touchingItems.Add(backButton);
				touchingItem = GUIItem.touchingItem();
				
				// Only a hit starts the bounce and click sound; a miss falls through to the last
				// else and waits for release.
				if ( touchingItem != null ) 
				{
					state = menuState.bounceButton;
					touchingItem.bounceInx = 0;
					menu.buttonSound();
				}
				
				if ( touchingItem == twitterButton ) 
				{
					pressButton = openTwitter;
				} 
				else if ( touchingItem == wwwButton ) 
				{
					pressButton = openWWW;
				}
				else if ( touchingItem == backButton || touchingItem == GUIItem.escape ) 
				{
					// Escape is redirected to the back button so the bounce has a real button to
					// animate.
					touchingItem = backButton;
					pressButton = back;				
				}
				else
				{
					state = menuState.waitForNoInput;
				}

				if ( touchingItem != null ) 
				{
					// Returns true only on the frame a button is hit.
					return true;
				}				
			}
		}
		else if ( state == menuState.bounceButton ) 
		{
			touchingItem.bounce();
			if ( touchingItem.bounceInx >= GUIItem.bounceVals.Length ) 
			{
				pressButton();
				state = menuState.init;
			}
		}
		return false;
	}
}
