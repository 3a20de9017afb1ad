/*
 * Runs the help screen: each time it opens, it plays the character's tutorial animation. While the
 * clip runs, it draws an aiming arrow and plays jump sounds according to how far the clip has
 * progressed. Then it reveals the second text and the back button. init finds and hides the scene
 * objects once. update is driven by menuItem.baseUpdate while the menu is open and moves through
 * the states init, processMenu, waitForNoInput, waitForInput and bounceButton. game.state is held
 * at processMenu during the tutorial and restored from lastState when it ends.
 */
using UnityEngine;

 
public class helpMenu : menuItem
{
	public GUIItem backButton;
	
	/// <summary>
	/// Time.time when the tutorial started; the tutorial is treated as finished once 85% of the
	/// clip length has passed since then.
	/// </summary>
	public float time;
	public GUIItem text1;
	public GUIItem text2;
	public GUIItem helpRoot;
	public Transform fingerTip;
	/// <summary>
	/// Makes the jump sounds play once per tutorial run; reset whenever update re-enters init.
	/// </summary>
	public bool jumped = false;
	
	public helpMenu() 
	{
		init();
	}
	
	public override void init()
	{
		// Makes init run only once; after thisMenu is found, later calls return at once.
		if ( thisMenu != null )
			return;
		
		thisMenu = GameObject.Find ("_subMenu_help");
		thisMenu.transform.localPosition = new Vector3( startX, thisMenu.transform.localPosition.y, 0 );
		// On screens where xRatio is below 1, the whole panel shrinks by that ratio.
		if( resolution.xRatio < 1 )
			thisMenu.transform.localScale *= resolution.xRatio;
		
		state = menuState.processMenu;
		
		backButton = new GUIItem( GameObject.Find("_subMenu_help_back") );
		backButton.setAll( true );

		text1 = new GUIItem( GameObject.Find("_subMenu_help_text1") );
		text2 = new GUIItem( GameObject.Find("_subMenu_help_text2") );

		helpRoot = new GUIItem( GameObject.Find("_subMenu_help_") );

		// Starts hidden; menuItem.baseUpdate activates it after the opening bounce.
		thisMenu.SetActive( false );

		time = Time.time;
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
			// Restarting the clock here lets every reopening replay the full tutorial.
			time = Time.time;
			state = menuState.processMenu;
			lastState = game.state;
			game.state = gameState.processMenu;

			beanboy.boy.animation.Play("tutorial");
			fingerTip = GameObject.Find( "fingerTip").transform;

			jumped = false;


			// Hides the back button and second text until the tutorial ends, and returns the root
			// to its original spot after the lift applied on a previous run.
			backButton.setAll( false );
			helpRoot.transform.localPosition = helpRoot.origPosition;
			text2.set( false );
			text1.set( true );


		}
		
		if ( state == menuState.processMenu ) 
		{
			game.needsHelpHint = false;
			// normalizedTime runs from 0 to 1 over the clip; the arrow shows between 10% and 55%,
			// and the jump happens at 55%.
			float normalTime = beanboy.boy.animation["tutorial"].normalizedTime;
			float startTime = 0.1f;
			float jumpTime = 0.55f;
			if ( normalTime >= startTime && normalTime <= jumpTime ) 
			{
				// The direction is flattened to the z plane and set to length 0.175, so in
				// practice the arrow's z scale is 0.525, the texture scale is (1+8.75)*0.1 =
				// 0.975, and the offset scrolls once per real second shifted by 0.875.
				Vector3 dir = (fingerTip.position - beanboy.boy.trans.position);
				dir.z = 0;
				dir = dir.normalized * 0.175f;
				sound.dostretch(dir.magnitude);
				
				beanboy.arrow.go.SetActive(true);
				beanboy.arrow.trans.position = beanboy.bodybone.position + new Vector3(0,0,-0.15f);
				beanboy.arrow.trans.rotation = Quaternion.LookRotation( dir.normalized, Vector3.forward );		
				beanboy.arrow.trans.localScale= new Vector3( beanboy.arrow.trans.localScale.x, beanboy.arrow.trans.localScale.y, (dir.magnitude)*3);
				beanboy.arrow.MR.sharedMaterial.SetTextureOffset("_MainTex", new Vector2( 0, -(Time.realtimeSinceStartup%1f)+-dir.magnitude*5));
				beanboy.arrow.MR.sharedMaterial.SetTextureScale("_MainTex", new Vector2( 1, (1+dir.magnitude*50)*0.1f ));
			}
			else 
			{
				beanboy.arrow.go.SetActive(false);
			}

			// Fires on the first frame at or past 55%, even if frames skip over that exact point.
			if ( normalTime >= jumpTime && jumped == false ) 
			{
				jumped = true;
				sound.playRandSound( sound.thisScript.springs, 0.65f, 3 );
				sound.playRandSound( sound.thisScript.springs, 0.5f, 4.5f );
				sound.playRandSound( sound.thisScript.whips, 0.7f, 1 );
			}


			// Example: a 4-second clip ends the tutorial 3.4 seconds after it started.
			if ( Time.time - time > beanboy.boy.animation["tutorial"].length * 0.85f)
			{
				state = menuState.waitForNoInput;
				game.state = lastState;
				beanboy.arrow.go.SetActive(false);
				backButton.setAll( true );
				// Zero scale lets scaleUp in the branch below grow the button and the text into
				// view.
				backButton.transform.localScale = Vector3.zero;

				text2.set( true );
				text2.transform.localScale = Vector3.zero;
			}
		}
		else 
		{
			// Runs in every state after the tutorial. Time.deltaTime*15 is 0.25 at 60 frames per
			// second, so the root eases a quarter of the way toward 0.1 above its original height
			// each frame.
			backButton.scaleUp();
			
			Vector3 rootPos = helpRoot.origPosition;
			rootPos.y += 0.1f;
			helpRoot.transform.localPosition = Vector3.Lerp( helpRoot.transform.localPosition, rootPos, Time.deltaTime * 15 );


			text2.scaleUp();
		}
		
		if ( state == menuState.waitForNoInput ) 
		{
			// Waiting for release keeps a touch that is still held from counting as a press.
			if ( Input.GetMouseButton(0) == false )
				state = menuState.waitForInput;
		}
		else if ( state == menuState.waitForInput )
		{
			if ( Input.GetMouseButton(0) == true || Input.GetKeyDown(KeyCode.Escape) ) 
			{
				// check input
				GUIItem.touchingItems.Clear();
				GUIItem.touchingItems.Add(backButton);
				touchingItem = GUIItem.touchingItem();
				if ( touchingItem != null )
				{
					state = menuState.bounceButton;
					touchingItem.bounceInx = 0;
					menu.buttonSound();
				}
				
				// Escape is mapped onto the back button so the bounce animates a real button.
				if ( touchingItem == backButton || touchingItem == GUIItem.escape ) 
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
				// Returning to init makes the next opening replay the tutorial.
				state = menuState.init;
			}
		}
		return false;
	}
}
