/*
 * Shows the local score summary and a world rank for today's best score, fetched from a score
 * server. While the menu is waiting for input, update calls updateOnlineScore every frame, which
 * steps through subState. In subState 0 it chooses between a cached rank and a new request, 10
 * polls the request, 100 and 200 publish the result, and 999 idles until the next opening resets
 * it to 0. Rank results are static, so they persist between openings and limit how often the
 * server is asked.
 */
using UnityEngine;
using System;
using System.Text;

 
public class scoreMenu : menuItem
{
	public GUIItem backButton;
	public GUIItem scoreText;
	public GUIItem scoreText1;
	public GUIItem scoreText2;
	public GUIItem scoreLoading1;
	public GUIItem scoreLoading2;
	public wwwData wwwdata;

	/// <summary>
	/// A rank of 0 means the server failed or gave an unparsable reply; any value above 0 is the
	/// rank itself.
	/// </summary>
	public static int rank; // -1 is not submitted, -2 don't show
	/// <summary>
	/// Cached rank that is replayed while the last check is still fresh.
	/// </summary>
	public static int lastRank;
	/// <summary>
	/// Server-supplied template: ~r~ becomes the rank, ~n~ becomes a newline, and ~null~ is
	/// removed.
	/// </summary>
	public static string rankText;
	/// <summary>
	/// A single shared builder, cleared by setting Length to 0 before each use.
	/// </summary>
	public static StringBuilder sb = new StringBuilder();

	public int subState = 0;

	public static bool todayBestIsNew = false;
	public static bool bestIsNew = false;
	/// <summary>
	/// Starting at -100 puts the first check at least 100 seconds past, beyond the 60-second
	/// timeout, so a request is made.
	/// </summary>
	public static float lastScoreCheckTime = -100f;
	public static float scoreCheckTimeout = 60;
	/// <summary>
	/// Set when today has no score; it halves how long a cached rank is reused and enables the
	/// fetching message.
	/// </summary>
	public static bool startClimbing = false;

	public scoreMenu() 
	{
		init();
	}

	public override void init()
	{
		if ( thisMenu != null )
			return;

		thisMenu = GameObject.Find ("_subMenu_score");
		thisMenu.transform.localPosition = new Vector3( startX, thisMenu.transform.localPosition.y, 0 );
		if( resolution.xRatio < 1 )
			thisMenu.transform.localScale *= resolution.xRatio;
		
		state = menuState.waitForNoInput;
	

		backButton = new GUIItem( GameObject.Find("_subMenu_score_back") );
		backButton.setAll( true );

		scoreText = new GUIItem( GameObject.Find("_subMenu_score_text") );
		scoreText.setAll( true );

		scoreText1 = new GUIItem( GameObject.Find("_subMenu_score_text1") );
		scoreText1.setAll( true );
		scoreText1.guiText.text = string.Empty;

		scoreText2 = new GUIItem( GameObject.Find("_subMenu_score_text2") );
		scoreText2.setAll( true );
		scoreText2.guiText.text = string.Empty;

		scoreLoading1 = new GUIItem( GameObject.Find("_subMenu_score_loading1") );
		scoreLoading2 = new GUIItem( GameObject.Find("_subMenu_score_loading2") );

		Vector3 y = scoreText.transform.localPosition;
		y.y = 0.035f;
		scoreText.transform.localPosition = y;

		thisMenu.SetActive( false );
		// -2 keeps the rank text hidden until a check has produced a result.
		rank = -2;
		lastRank = rank;

	}

	public void back()
	{
		sound.playMenuClose();
		baseState = menuState.close;
	}

	public void setScoreText()
	{
		saveData.updateTodaysScore( 0 ); // just in case the user's around midnight
		sb.Length = 0;
		sb.Append("last climb: <color=#4da057FF>");
		sb.Append(saveData.data.lastScore);
		sb.Append("</color>\n");
		
		// The new-best markers stay until the player leaves with back, which clears both flags.
		if ( todayBestIsNew ) 
		{
			sb.Append("<color=#4daae5FF>Æ</color> ");
		}
		sb.Append("best today: <color=#4da057FF>");
		sb.Append(saveData.data.bestScoreToday.score);
		sb.Append("</color>\n");
		
		if( bestIsNew ) 
		{
			sb.Append("<color=#4daae5FF>Æ</color> ");
		}
		sb.Append("best ever: <color=#4da057FF>");
		sb.Append(saveData.data.bestScore);
		sb.Append("</color>\n");
		
		scoreText1.guiText.text = sb.ToString(); 
	}

	public void setScoreText2()
	{
		Color c = colors.orange;
		sb.Length = 0;
		scoreText2.guiText.font = game.thisScript.fontNormal;
		// A visible spinner while startClimbing is set means a fetch is pending, so a placeholder
		// replaces any old rank.
		if ( scoreLoading2.guiTexture.enabled == true && startClimbing == true ) 
		{
			scoreText2.guiText.color = c;
			scoreText2.guiText.text = "\nfetching rank...";
			scoreText2.set( true );
			return;
		}

		if ( rank > 0 ) 
		{
			// Example: the template "#~r~~n~" with rank 42 becomes "#42" followed by a newline.
			string temp = rankText.Replace("~r~", rank.ToString() );
			temp = temp.Replace("~n~", "\n" );
			temp = temp.Replace("~null~", string.Empty );

			sb.Append(temp);
		} 
		else if( rank == 0 ) 
		{
			// Only this message uses the dynamic font; every call first resets to the normal font.
			scoreText2.guiText.font = game.thisScript.fontDynamic;
			sb.Append("world rank unavailable\n<color=#ff6161FF><size=200>(can't connect to score server)</size></color>\n");
		} 
		else if( rank == -1 ) 
		{
			// Any other value, such as -2, leaves the text empty.
			sb.Append("\nstart climbing!!");
		}

		scoreText2.guiText.color = c;
		scoreText2.guiText.text = sb.ToString();
		scoreText2.set( true );
	}

	public void updateOnlineScore() 
	{
		// Both spinners receive the current animation frame on every call and then start hidden;
		// only the cached branch below may show one.
		scoreLoading1.guiTexture.texture = game.thisScript.spinningWheel[ (int)game.spinningWheelInx ];		
		scoreLoading2.guiTexture.texture = game.thisScript.spinningWheel[ (int)game.spinningWheelInx ];

		scoreLoading1.set( false );
		scoreLoading2.set( false );

		if ( subState == 0 )
		{
			if ( saveData.data.bestScoreToday.score > 0 )
			{
				// Reuses lastRank when the last check is under 60 seconds old, or under 30 seconds
				// if startClimbing is set. For example, 45 seconds after a check, the cache is
				// reused only when startClimbing is false.
				if ( (Time.time-lastScoreCheckTime) < scoreCheckTimeout && startClimbing == false ||
				     (Time.time-lastScoreCheckTime) < scoreCheckTimeout && startClimbing == true && (Time.time - lastScoreCheckTime) < scoreCheckTimeout / 2 )
				{
					rank = lastRank;
					scoreLoading2.set( true );
					setScoreText2();

					if ( startClimbing == false ) 
						scoreLoading2.set( false );
					scoreText2.set( true );
				}
				else
				{
					startClimbing = false;
					// Stamping the time before sending keeps the next openings within the timeout
					// from requesting again.
					lastScoreCheckTime = Time.time;
					wwwdata = new wwwData();
					string hash = saveData.getHash();
					// The request runs as a coroutine that fills wwwdata; subState 10 polls it
					// each frame.
					game.thisScript.StartCoroutine( wwwData.www_worker("CheckRank.php?score="+saveData.data.bestScoreToday.score + "&hash=" + hash, wwwdata ) );
					subState = 10;
				}
			}
			else
			{
				// With no score today there is nothing to rank, so the prompt is shown and no
				// request is sent.
				startClimbing = true;
				rank = -1;
				lastRank = -1;
				setScoreText();
				setScoreText2();
				subState = 999;
			}
		}
		else if ( subState == 10 ) 
		{
			if ( wwwdata.error == true )
				subState = 100;
			else if ( wwwdata.done == true ) 
			{
				if ( wwwdata.text == "FALSE" ) 
				{
					rank = -2;
					lastRank = -2;
				} 
				else if ( wwwdata.text.Contains("TRUE") == true && wwwdata.text.Contains("~null~") == true ) 
				{
					int thisRank;
					string[] split = wwwdata.text.Split( "|"[0] );
					bool hasRank = false;
					if ( split[0] == "TRUE" && int.TryParse( split[1], out thisRank ) ) 
					{
						hasRank = true;
						rank = thisRank;
						lastRank = rank;
						rankText = split[2];
					}
					if ( hasRank == false ) 
					{
						rank = 0;
						lastRank = rank;
					}
				} 
				else 
				{
					rank = 0;
					lastRank = 0;
				}
				subState = 200;
			}
		}
		else if ( subState == 100 ) 
		{
			// A failure also stamps the time, so a retry waits for the timeout.
			lastScoreCheckTime = Time.time;
			rank = 0;
			lastRank = 0;
			setScoreText2();
			subState = 999;
		}
		else if ( subState == 200 ) 
		{
			lastScoreCheckTime = Time.time;
			setScoreText2();
			subState = 999;
		}
	}

	public override bool update ()
	{
		// loop is turned into init, so the reset happens on the following frame.
		if ( state == menuState.loop ) 
			state = menuState.init;
		else if ( state == menuState.init )
		{
			state = menuState.waitForNoInput;

			subState = 0;

			setScoreText();
			setScoreText2();
			
			scoreText2.set( false );
		}

		// Runs every frame: with the rank hidden, the score text eases to y 0.035; otherwise it
		// rises to 0.1 to make room for the rank.
		if ( rank == -2 ) 
		{
			Vector3 y = scoreText.transform.localPosition;
			y.y = 0.035f;
			scoreText.transform.localPosition = Vector3.Lerp( scoreText.transform.localPosition, y, Time.deltaTime * 15 );
			scoreText2.set( false );
		} 
		else 
		{
			Vector3 y = scoreText.transform.localPosition;
			y.y = 0.1f;
			scoreText.transform.localPosition = Vector3.Lerp( scoreText.transform.localPosition, y, Time.deltaTime * 15 );
			scoreText2.set( true );
		}

		if ( state == menuState.waitForNoInput ) 
		{
			updateOnlineScore();
			if ( Input.GetMouseButton(0) == false )
				state = menuState.waitForInput;
		}
		else if ( state == menuState.waitForInput )
		{
			updateOnlineScore();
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
				
				if ( touchingItem == backButton || touchingItem == GUIItem.escape ) 
				{
					// Marks any pending request with exitFast before the menu closes.
					if ( wwwdata != null ) 
						wwwdata.exitFast = true;
					touchingItem = backButton;
					pressButton = back;
					// Clearing the flags makes the new-best markers show for only one visit.
					todayBestIsNew = false;
					bestIsNew = false;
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
				state = menuState.init;
			}
		}
		return false;
	}
}
