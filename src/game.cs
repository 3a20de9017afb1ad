/*
 * Runs the whole game loop as one static state machine, with nearly all state kept in static
 * fields so other classes can read and change it. Awake sets up the subsystems. The first
 * FixedUpdate then builds the scene, colliders and GUI. After that, each FixedUpdate moves the
 * camera, steps the branch for the current `state` (hop-in, waiting, dragging, flight, ledge
 * hanging, rocket, restart and ad states), and then updates the trail, score, stars and bonuses.
 * setFingerStart, setFingerEnd and fingerRelease turn a press and drag into a slingshot launch
 * velocity. LateUpdate then overrides the animated body tilt and the arm positions while hanging.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;
using System;

public class game : MonoBehaviour {
	
	/// <summary>
	/// Set in Awake so static code can reach inspector fields on this instance, such as boxMaterial
	/// when the scale box is built.
	/// </summary>
	public static game thisScript;
	public UnityEngine.Font fontNormal;
	public UnityEngine.Font fontDynamic;
	public Texture2D[] spinningWheel;
	/// <summary>
	/// Goes up by 0.5 on each FixedUpdate and wraps to 0 once it reaches the wheel frame count, so
	/// a whole-number frame index stays the same for two fixed steps.
	/// </summary>
	public static float spinningWheelInx;
public 	Material boxMaterial;
public 	Material swipeMaterial;
public 	Material boyTrailMaterial;
	
public 	bool drawBoxes;
	
	/// <summary>
	/// Every FixedUpdate branches on this value; lastState copies it each step, and prevState holds
	/// the state to resume after a gameplay ad.
	/// </summary>
	public static gameState state;
	public gameState lastState;
	public gameState prevState;
	/// <summary>
	/// Sub-phase within flickBoy, hangLedge and rocketBoost; the code uses only 0 (enter or idle)
	/// and 10 (aiming or flying).
	/// </summary>
	public static int subState;
	public static float time;

	/// <summary>
	/// Computed once at class load from the screen size: for a 1920x1080 screen, (1920+1080)/2 *
	/// 0.035 = 52.5.
	/// </summary>
	public static float swipeWidth = (Screen.width+Screen.height)/2.0f * 0.035f;
	public static VectorLine swipe;
	public static bool showSwipe;
	public static Vector3[] swipePoints = new Vector3[2] ;
	/// <summary>
	/// Viewport points with z set to 0 and x multiplied by the aspect ratio; Vector3.zero means "no
	/// press recorded". The Orig copies keep the raw viewport points for the swipe line.
	/// </summary>
	public static Vector3 fingerStart, fingerEnd;
	public static Vector3 fingerStartOrig, fingerEndOrig;
	
	public static Vector3 lastPos;
	public static bool noCollisions;
	/// <summary>
	/// Aim vector from setFingerEnd: twice the drag, clamped to maxMag, with x mirrored.
	/// </summary>
	public static Vector3 arrowDir;
	
	/// <summary>
	/// x and z stay fixed; each fixed step overwrites y from camPosY.
	/// </summary>
	private Vector3 camPos = new Vector3(0,0.2f,5.4587f);

	
	public static bool gameIsReady = false;
	/// <summary>
	/// Caps both the aim arrow and the launch vector, so launch speed is at most 0.3 * 0.75 =
	/// 0.225.
	/// </summary>
	public static float maxMag = 0.3f;
	
	public static collider leftTower, rightTower, ground, endBlock;
	
	public static Camera cam, cam_GUI;
	
	public static GUIItem scoreText, scoreBestText;
	public static float score;
	public static int bestScore;
	/// <summary>
	/// Time of the last jump off a ledge; for 0.25 s after it, ledges are only grabbed while
	/// falling.
	/// </summary>
	public static float ignoreLedgeTime = 0;
	public static bool canScore=false;
	public static bool hasLanded;
	public static bool canStartJump;

	
	
	

	public static float camPosY = 0.2f;
	/// <summary>
	/// Extra downward camera offset that builds up while the boy falls all the way down.
	/// </summary>
	public static float camPosY2 = 0;
	
	/// <summary>
	/// Set while steering a fall so the same press is not read as a launch; it is cleared whenever
	/// the button is up.
	/// </summary>
	public static bool inputLocked = false;
	
	public static Vector3 landedPos;
	public static bool isFallingAllTheWayDown;
	public static float lastFallX = 0;
	
	public static GUIItem fingerStartTex;
	
	public static bool hasGottenOffGround = false;
	public static float idleTime=0;
	public static float idleLength=0;
	
	public static bool canResetLastScore = false;
	
	private Vector3 turnVec = Vector3.zero;
	private Vector3 lerpVec = Vector3.zero;
	public static float velMag;
	
	public static ParticleEmitter rocketParticles;
	
	public static bool menuClicked=false;
	public static bool needsHelpHint = true;
	
	/// <summary>
	/// Hash of `time` at rocket start; the flight ends early if `time` is later set to a value
	/// whose hash differs.
	/// </summary>
	public static int timeHash;
	
	public static float pokeLength;
	public static float pokeTime;
	public static string animString;
	
	/// <summary>
	/// Strings for 0 to 14999, built once so score text updates do not allocate a new string each
	/// time.
	/// </summary>
	public static List<string> scoreVals;
	
	public static float fingerStartTime;
	public static float pitchMult2;
	
	void Awake(){
		
		ads.setDefaultValues();
		
		Shader.WarmupAllShaders();		

		resolution.setup();
		thisScript = this;
		// The first FixedUpdate sees `setup` and runs the one-time scene build.
		state = gameState.setup;
		Application.targetFrameRate = 60;
		
		saveData.setup();
		remoteUpdate.setup();
		ads.setup();
		iaps.setup();
		
		music.setup();
		
		sound.setup();
		GameObject.Find("__analytics").GetComponent<Analytics>().setup();
		
		menu.setup();
		comets.setup();
		quality.setup();
		
		scoreVals = new List<string>();
		for(var a=0;a<15000;a++){
			scoreVals.Add( a.ToString());
		}
	}
	
	
	/// <summary>
	/// Packs a bounds rectangle as (minX, minY, maxX, maxY), the layout that registerCollider takes
	/// and that ledge extents are read in later (.x/.z for x span, .w for top). Bounds centred at
	/// (0,1) with size (2,4) give (-1,-1,1,3).
	/// </summary>
	public static Vector4 getExtents(Bounds b){
		var v4 = Vector4.zero;
		
		v4.x = b.min.x;
		v4.y = b.min.y;
		
		v4.z = b.max.x;
		v4.w = b.max.y;
		
		return v4;
	}
	
	/// <summary>
	/// Starts far in the past so the first setScore call updates the text at once.
	/// </summary>
	public static float lastScoreTime = -100;
	
	/// <summary>
	/// Falls back to ToString for negative values and values of 15000 or more.
	/// </summary>
	public static string getScoreVal(int val){
		if( val >= 0 && val < scoreVals.Count ){
			return scoreVals[val];
		}
		return val.ToString();
	}
	
	public static int lastBestScore = 0;
	/// <summary>
	/// Turns a height in world units into an integer score (×10, truncated). It keeps the run, best
	/// and today's scores in saveData, and refreshes the text at most every 0.15 s. A zero score
	/// arms canResetLastScore, so the first nonzero score afterwards resets the stored last score
	/// once before taking the max.
	/// </summary>
	public static void setScore(float height){
		
		var scoreScale = 10;
		
		if( height == 0 )score = 0;
		else score = height;
		
		// Heights under 0.3 units count as 0; for example 0.25 gives 2.5 < 3.
		if(score*scoreScale < 3)score = 0;
		
		if(score == 0){
			canResetLastScore = true;
			
		}else{
			if(canResetLastScore == true){
				saveData.setLastScore(0);
				canResetLastScore = false;
			}
				
		}
		
		// Truncates toward zero: a height of 1.234 gives 12.34, which becomes 12.
		var finalScore = (int)(score*scoreScale);
		
		ads.setInterstitialScore( finalScore );
		
		
		
		saveData.updateTodaysScore( finalScore );
		
		
		// Highest score this run; it is sent to analytics on restart and then zeroed.
		lastBestScore = Mathf.Max( lastBestScore, finalScore );
		saveData.setLastScore( Mathf.Max(saveData.data.lastScore, finalScore));
		
		if( saveData.getBestScore() < finalScore )
		{
			
			// A new best is only flagged while the camera is above the menu height.
			if(cam.transform.position.y > menu.minCamY){
				scoreMenu.bestIsNew = true;
			}
			
			saveData.setBestScore( finalScore );
		}
		// Throttles text changes to one every 0.15 s, so the label can lag the true score
		// slightly.
		if(Time.time-lastScoreTime > .15){
			scoreText.guiText.text = getScoreVal( finalScore );
			
			scoreBestText.guiText.text = getScoreVal( saveData.getBestScore() );	
			
			lastScoreTime = Time.time;
		}
		if(finalScore == 0){
			scoreText.guiText.color = Color.white;
		}else{
			if(scoreMenu.bestIsNew && cam.transform.position.y > menu.minCamY ){
				// Green tint when a flagged new best is showing high enough; white otherwise and
				// at zero.
				scoreText.guiText.color = new Color(150/255.0f,230/255.0f,160/255.0f, 1);
			}else{
				scoreText.guiText.color = Color.white;
			}
		}
		
	}
	
	

	public static float shakeScale = 0;
			
	/// <summary>
	/// Tracks the last save; saveData.save runs at most every 5 seconds.
	/// </summary>
	public static float lastSaveTime = 0;
	
	void FixedUpdate () {
		
		spinningWheelInx+=.5f;
		if(spinningWheelInx >= spinningWheel.Length){
			spinningWheelInx = 0;
		}
		
		if( lastState != state)
			lastState = state;
		
		BBProfiler.BeginSample("updatebanner");
		ads.updateBanner();
		BBProfiler.EndSample();
		
		BBProfiler.BeginSample("updateStepBoxes");
		// Step boxes only update for states at or after dragInput in the enum order.
		if(state >= gameState.dragInput)
			stepBoxes.update();
		BBProfiler.EndSample();
			
		if(gameIsReady){
			BBProfiler.BeginSample("updateaudio");
			music.update();
			sound.update();
			BBProfiler.EndSample();

			comets.update();
			menu.updateMenuPos();
			
			BBProfiler.BeginSample("save");
			if(Time.time - lastSaveTime > 5.0f){
				saveData.save();
				lastSaveTime = Time.time;
			}
			
			BBProfiler.EndSample();
			
			BBProfiler.BeginSample("camera");
			stepBoxes.worldText_01.bounce(stepBoxes.textBounceIn);
			
							
			// The camera's per-step lerp factor grows with the vertical gap: a gap of 1 unit gives
			// 0.325.
			var dist = Mathf.Abs( cam.transform.position.y - (beanboy.boy.trans.position.y+0.2f) ) * 0.325f;							
			// Near the ground the factor is raised toward at least 0.25, fully at y = 0 and not at
			// all from y = 0.1 upward, so the camera settles quickly at the bottom.
			dist = Mathf.Lerp( dist, Mathf.Max(dist, 0.25f), Mathf.Max(0, 1-(beanboy.boy.trans.position.y*10) ) );
			
			
			var tmpY = beanboy.boy.trans.position.y+0.2f;
			// Low positions snap the target to the 0.2 rest height.
			if( tmpY < 0.35 )tmpY = 0.2f;
			isFallingAllTheWayDown = collisions.IsFallingAllTheWayDown();
			
			camPosY = Mathf.Lerp(camPosY, tmpY,dist);
			
			
			// While falling all the way down, the offset eases toward 0.225 so the view drops
			// ahead of the boy; otherwise it decays 15 times faster.
			if(collisions.IsFallingAllTheWayDown() && beanboy.velocity.y < 0){
				camPosY2 = Mathf.Lerp(camPosY2, 0.225f, Time.deltaTime);
			}else{
				camPosY2 = Mathf.Lerp(camPosY2, 0, Time.deltaTime * 15);
			}
			
			
			camPosY -= camPosY2;
			
			
			// The camera never goes below its resting height of 0.2.
			if(camPosY<0.2){
				camPosY = 0.2f;
			}
			
			camPos.y = camPosY;
						
			cam.transform.position = camPos;
			
				
			if(state==gameState.rocketBoost){
				shakeScale = 0.0025f;
			}else{
				// Outside rocket boost the shake shrinks to a quarter each step, fading out within
				// a few frames.
				shakeScale*=0.25f;
			}
			
			Vector3 shake = new Vector3(UnityEngine.Random.Range(-shakeScale,shakeScale),UnityEngine.Random.Range(-shakeScale,shakeScale),0);
			cam.transform.position+= shake;
			// Base facing is 180° about y; the shake offset is reused, ×20, as a small rotation
			// jitter.
			cam.transform.localEulerAngles = new Vector3(0,180,0) + shake*20;
			
			
			BBProfiler.EndSample();
			
		}
		
		if(!Input.GetMouseButton(0)){
			inputLocked = false;
		}
		
		// Runs once only, because it leaves `state` at beanboy_hopin and sets gameIsReady.
		if(state == gameState.setup){
			idleTime = Time.time;
			
			screenshots.setup();
			popups.setup();
			gameIsReady = true;
			
			cam = GameObject.Find("Camera").camera;
			cam_GUI = GameObject.Find("Camera_GUI").camera;
			cam_GUI.enabled = showSwipe;
			
			beanboy.setup();
			
			beanboy.boy.SMR.enabled = true;
			
			beanboy.boy.animation.Rewind("hop_in");
			beanboy.boy.animation.Play("hop_in");
			state = gameState.beanboy_hopin;
			time = Time.time;
			nextHopinStepTime = 0.4f;
			
			// Base floor spanning ±10000 in x with its top at y = 0. Landing on this collider
			// after leaving it triggers a restart.
			ground = collisions.registerCollider( new Vector4(-10000, -10000, 10000,0) );
			stepBoxes.lastColl = ground;
			
			leftTower = collisions.registerCollider( getExtents(GameObject.Find("tower_left").renderer.bounds));
			rightTower = collisions.registerCollider( getExtents(GameObject.Find("tower_right").renderer.bounds));
			
			// Two step boxes are cloned from the template before stepBoxes.setup runs.
			for(var i=0;i<2;i++){
				var b = Instantiate( GameObject.Find("stepBox_root")) as GameObject;
				stepBoxes.addBox( new gameAsset(b) );
			}
			
			stepBoxes.setup();
			
			
			// Extra clone used as a scale box; its trans is replaced by the last child whose name
			// contains "bone".
			stepBoxes.scaleBox = new gameAsset( Instantiate( GameObject.Find("stepBox_root") ) as GameObject);
			stepBoxes.scaleBox.SMR = stepBoxes.scaleBox.trans.GetComponentsInChildren<SkinnedMeshRenderer>()[0];
			stepBoxes.scaleBox.SMR.sharedMaterial = thisScript.boxMaterial;
			
			var t = stepBoxes.scaleBox.trans.GetComponentsInChildren<Transform>();
			foreach(var q in t){
				if( q.gameObject.name.Contains("bone") ){
					stepBoxes.scaleBox.trans = q;
				}
			}

			stepBoxes.scaleBox.go.SetActive(false);

			
			stepBoxes.resetWorldText();
			
			// Hides the template after it has been cloned.
			GameObject.Find("stepBox").SetActive(false);

			scoreText = new GUIItem( GameObject.Find( "_GUI_score") );
			scoreBestText = new GUIItem( GameObject.Find( "_GUI_bestScore") );

			// Shows 0 and arms canResetLastScore before the first run.
			setScore(0);
			scoreText.set( true );
			scoreBestText.set( true );
			
			if(showSwipe){
				// The swipe trail is created only when showSwipe was set; setFingerEnd writes its
				// two points.
				swipe = new VectorLine("_swipeTrail", swipePoints, null, swipeWidth, LineType.Continuous, Joins.Weld);
				swipe.Draw3DAuto();
				swipe.material = swipeMaterial;
				swipe.continuousTexture = true;
				swipe.lineWidth = 50;
				swipe.smoothWidth = true;
				swipe.maxWeldDistance = 20;
				swipe.layer = 8;
				VectorLine.SetCamera(cam);
				
			}
			var fingerScale = GameObject.Find( "fingerStart" ).transform.localScale;
			// Multiplies the y scale by width/height so the marker is not squashed by the
			// non-square viewport.
			fingerScale.y = fingerScale.x*((float)Screen.width / (float)Screen.height);
			GameObject.Find("fingerStart").transform.localScale = fingerScale;			
			
			fingerStartTex = new GUIItem(GameObject.Find( "fingerStart" ));
			fingerStartTex.go.SetActive(false);
			
			
			stars.setup();
			
			bonuses.setup();
			rocketParticles = GameObject.Find("rocketParticles").particleEmitter;
			
			saveData.updateTodaysScore(0);
			
			
			
			
			
		}
		
		// Nothing below runs until the setup branch has finished.
		if(!gameIsReady)return;
		
		// While a restart interstitial is up, all other updates (trail, score, bonuses) are
		// skipped; once it ends, play goes to restart_over.
		if(state == gameState.showInterstitial){
			ads.mockupInterstitialInteract();
			
			//check if it started and if we should hide
			if(ads.interstitialFinished()){
				state = gameState.restart_over;
			}
			return;
		}
		
		
		// When menu.update() returns true, the press belongs to the menu: finger points clear, the
		// boy is dropped to y = 0, and the rest of the step is skipped. This check is not made
		// during rocket boost.
		if( state != gameState.rocketBoost && menu.update()){			
			
			fingerStart = Vector3.zero;
			fingerEnd = Vector3.zero;
			
			var p2 = beanboy.boy.trans.position;
			p2.y = 0;
			beanboy.boy.trans.position  = p2;
			
			menuClicked = true;
			return;
		}
		
		
		// After a menu press, the state machine is held until the button is released, so the same
		// press cannot start a drag.
		if(menuClicked){
			if(!Input.GetMouseButton(0)){
				menuClicked = false;
			}
			
		}else if(state == gameState.restart){
			
			// Reports this run's best height and the star count before the run values are reset.
			BBanalytics.sendHit("Game", "Restart", "LastHeight", lastBestScore );
			BBanalytics.sendHit("Game", "Restart", "Stars", saveData.getStars() );
			
			lastBestScore = 0;
			
			stepBoxes.resetWorldText();
			stepBoxes.lastY = 0;
			

			hasGottenOffGround = false;
			state = gameState.initInterstitial;
			
		}else if(state == gameState.initInterstitial){
			
			// Restart goes either to a shown interstitial or straight to restart_over.
			if(ads.shouldShowInterstitial()){
				ads.showInterstitial();
				
				state = gameState.showInterstitial;
			}else{
				//exit
				state = gameState.restart_over;
				
			}
			
		}else if(state == gameState.restart_over){
			
			// Queues the next ad, places a new step from the ground, and waits for a press.
			ads.queueNewInterstitial();
			
		
			stepBoxes.newStep(ground, false);
			state = gameState.waitForInput;
			
		}else if( state == gameState.beanboy_hopin){
			//this is the hop in animation
			if(Time.time-time >= nextHopinStepTime){
				sound.playStepSound(1, UnityEngine.Random.Range(.7f,1.2f));
				nextHopinStepTime+=.25f;
			}

			
			if(Time.time-time > beanboy.boy.animation["hop_in"].length*0.75f ){
				state = gameState.waitForNoInput;
				stepBoxes.newStep(ground, false);
			}
			
		}else if(state == gameState.waitForNoInput){
			// Waits for the button to go up, so a press that is still held cannot begin a new
			// drag.
			if(!Input.GetMouseButton(0)){
				state = gameState.waitForInput;
			}
			fingerStart = Vector3.zero;
			fingerEnd = Vector3.zero;
			
		}else if(state == gameState.waitForInput){
			
			BBProfiler.BeginSample("waitForInput");
	
			hasLanded = false;
			
			
			
			// A blink plays once the current idle clip's length has passed; 2.5 s later a random
			// idle clip is chosen, unless a poke is still playing.
			if( Time.time-idleTime > idleLength && !beanboy.boy.animation.IsPlaying("blink") ){
				beanboy.boy.animation.Play("blink");
			}
			
			if( Time.time-idleTime > idleLength + 2.5){
				
				if(Time.time-pokeTime > pokeLength){

					beanboy.boy.animation.Stop("blink");
					
					AnimationState aState = null;
				
					// The integer Range excludes 7, so the values run from 0 to 6 and each picks
					// one of seven idle clips.
					int a = UnityEngine.Random.Range(0,7);
					
					if(a == 0){
						animString = "idle";
						
					}else if(a == 1){
						animString = "idle_01";
						
					}else if(a == 2){
						animString = "idle_02";
						
					}else if(a == 3){
						animString = "idle_03";
						
					}else if(a == 4){
						animString = "idle_04";
						
					}else if(a == 5){
						animString = "idle_05";
						
					}else if(a == 6){
						animString = "idle_06";
						
					}
					
					aState = beanboy.boy.animation[animString];
					
					// Restarts the idle timer, so the next pick waits for this clip's length plus
					// 2.5 s.
					idleTime = Time.time;
					idleLength = aState.length;
					
					beanboy.boy.animation.CrossFade(animString, 0.1f);
				}
			}
			
			if(Input.GetMouseButton(0)){
				
				if(fingerStart == Vector3.zero){
					setFingerStart();
				}
				
				beanboy.stopAnims(false);
				
				state = gameState.dragInput;
			}
			
			BBProfiler.EndSample();
		}else if(state == gameState.dragInput){
			
			// A locked press (from steering a fall) is dropped, and the state waits for release.
			if(inputLocked){
				state = gameState.waitForNoInput;
				return;
			}
			
			BBProfiler.BeginSample("drag");
			
			beanboy.arrow.go.SetActive(false);
			
			
			// On release, fingerRelease switches to flickBoy itself when it launches; a false
			// return means no launch.
			if(!Input.GetMouseButton(0)){
				if( !fingerRelease() ){
					state = gameState.waitForNoInput;
				}
				
			}else{
				setFingerEnd(true);
				
			}
			
			BBProfiler.EndSample();
			
		}else if(state == gameState.flickBoy){
			
			BBProfiler.BeginSample("flick");
			
			if(subState == 0){
				
				beanboy.boy.trans.localScale = beanboy.boy.origScale;
				
				//update gravity
				var p = beanboy.boy.trans.position + beanboy.velocity*.5f;
				beanboy.SetPos(p);
				
				beanboy.velocity*=.975f;
				var inx =0;
				var hit = Vector4.one;
				var vertBounce = false;
				
				if(beanboy.velocity.y < 0){
					collisions.collID ++;
				}
				
				// The ignored ledge only stays set while rising and while the body's x stays
				// within the ledge's x span.
				if(beanboy.velocity.y < 0){					
					beanboy.ledgeIgnoreBottom = null;
				}else{
					if(beanboy.ledgeIgnoreBottom != null){
						//remove
						if(beanboy.bodybone.position.x < beanboy.ledgeIgnoreBottom.extents.x || beanboy.bodybone.position.x > beanboy.ledgeIgnoreBottom.extents.z){
							beanboy.ledgeIgnoreBottom = null;
						}
					}
				}
				
				// Resolves contacts repeatedly until checkCollisions returns zero. A hit holds a
				// push direction in x,y and a corrected point in z,w, and that point is checked at
				// the body centre, one radius above the boy's origin.
				while(hit != Vector4.zero){
					var pOffset = new Vector3(0,beanboy.radius,0);
					
					hit = collisions.checkCollisions(ref inx, beanboy.boy.trans.position + pOffset);
						
					if(hit != Vector4.zero){
						//bounce
						
						var tmpPos = beanboy.boy.trans.position;
						tmpPos.x = hit.z;
						tmpPos.y = hit.w;
						
						tmpPos-= pOffset;
						
						// Whichever axis dominates the hit direction picks a horizontal or a
						// vertical bounce.
						var hitDown = (Vector2)new Vector3(hit.x, hit.y, 0).normalized;
						
						// Slower hits start the squeeze clip further in: speed 0.1 gives (0.25)² =
						// 0.0625, and the cap 0.5² = 0.25 applies at speeds of 0.05 or below.
						var squeezeAmm = Mathf.Pow(Mathf.Min(0.5f, 0.025f/beanboy.velocity.magnitude ),2);
						
						
						// Impact particles only appear above the floor and at speeds over 0.125.
						if(beanboy.boy.trans.position.y > 0.02f && beanboy.velocity.magnitude > 0.125){
							beanboy.pSys.transform.position = beanboy.bodybone.position + new Vector3(0,0,0.15f);
							beanboy.pSys.Emit();
						}
						
						if( Mathf.Abs(hitDown.x) > Mathf.Abs(hitDown.y)){
							//horz
							vertBounce = false;
							// Wall bounces keep their speed; floor and ceiling bounces flip y and
							// then halve the whole velocity.
							beanboy.velocity.x*=-1;
							// A squeeze animation only plays on the first hit after 0.25 s without
							// any contact.
							if(beanboy.velocity.magnitude > 0.025f && noCollisions){
								noCollisions = false;
								time = Time.time;
								
								if(beanboy.velocity.x < 0){
									beanboy.boy.animation.CrossFade("rightSqueeze", 0.075f);
									beanboy.boy.animation["rightSqueeze"].normalizedTime = squeezeAmm;
								}else{
									beanboy.boy.animation.CrossFade("leftSqueeze", 0.075f);
									beanboy.boy.animation["leftSqueeze"].normalizedTime = squeezeAmm;
								}
							}
													
							
						}else{
							//vert
							vertBounce = true;
							beanboy.velocity.y*=-1;
							beanboy.velocity *= .5f;
							if(beanboy.velocity.magnitude > 0.025f && noCollisions){
								noCollisions = false;
								time = Time.time;
								
								if(beanboy.velocity.y < 0){
									beanboy.boy.animation.CrossFade("topSqueeze", 0.075f);
									beanboy.boy.animation["topSqueeze"].normalizedTime = squeezeAmm;
								}else{
									beanboy.boy.animation.CrossFade("bottomSqueeze", 0.075f);
									beanboy.boy.animation["bottomSqueeze"].normalizedTime = squeezeAmm;
								}
							}
						}
						
						beanboy.SetPos(tmpPos);
						sound.playStepSound();
						
					}else{
						
						if(Time.time-time > 0.25f){
							noCollisions = true;
						}
						
						if(beanboy.velocity.magnitude > 0.02f){
							
							if(beanboy.velocity.y > 0){
								beanboy.boy.animation.CrossFade("fly_up", 0.35f);
							}else{
								beanboy.boy.animation.CrossFade("fly_down", 0.35f);
							}
						
						
						}else{
							beanboy.boy.animation.CrossFade("idle", 0.15f);
						}
					}
				}
				if(beanboy.ledgeIgnoreBottom != null){
					beanboy.ledgeIgnoreBottom.draw();
				}
				// Returns Vector3.zero when no ledge is in reach.
				beanboy.ledgePos = collisions.checkLedges( beanboy.bodybone.transform.position );
				
				if(beanboy.ledgePos != Vector3.zero){
					
					//ignore ledge if just hit from jump
					if( Time.time - ignoreLedgeTime > 0.25f || beanboy.velocity.y < 0){
						velMag = beanboy.velocity.magnitude;
						// Slow grabs get a higher pitch: speed 0 gives 2, and speeds of 0.075
						// (maxMag/4) or more give 1.
						var lowMag = 1.0f+Mathf.Pow(1 -Mathf.Min(1,velMag/(maxMag*.25f)),2);
						sound.playSound(sound.thisScript.ledgeGrab, .7f, UnityEngine.Random.Range(.9f,2.5f)*lowMag);
						//hit top of ledge
						state = gameState.hangLedge;
						subState = 0;
						
						
						// The hang pivot is parented to the ledge box's parent so it moves with
						// that box. It is placed in world space first, and its local position is
						// then stored as the rest point.
						beanboy.ledgeParent.parent = beanboy.ledge.box.trans.parent;
						
						if(beanboy.ledgeDir > 0)
							beanboy.ledgeParentPos = beanboy.ledgePos + new Vector3(beanboy.radius,beanboy.radius*2,0);
						else
							beanboy.ledgeParentPos = beanboy.ledgePos + new Vector3(-beanboy.radius,beanboy.radius*2,0);
						
						
						beanboy.ledgeParent.position = beanboy.ledgeParentPos;
						beanboy.ledgeParentPos = beanboy.ledgeParent.localPosition;
						
						beanboy.boy.trans.parent = beanboy.ledgeParent;
						
						beanboy.ledgeBounceInx= 0;
						// A rising grab starts five entries into the bounce curve.
						if(beanboy.velocity.y > 0)beanboy.ledgeBounceInx=5;
						
						stepBoxes.newStep( beanboy.ledge );
						
						sound.playStepSound(1.25f, 0.5f);
						
						BBProfiler.EndSample();
						
						if(ads.shouldShowInterstitial()){
							// Gameplay ads save the current state in prevState so gamePlayAd can
							// restore it afterwards.
							prevState = state;
							state = gameState.gamePlayAd;
							ads.showInterstitial();
						}
						
						return;
					}
				}
				
				// This local shadows the static base floor; it is compared against game.ground to
				// detect touching the floor, which resets bonuses, the box count and the world
				// text.
				var ground = collisions.touchingGroundColl(beanboy.bodybone.position);
				if(ground == game.ground){
					menu.resetBest=true;
					bonuses.reset();
					stepBoxes.boxCount = 0;
					stepBoxes.resetWorldText();
				}
				
				// add gravity
				beanboy.velocity += beanboy.gravity;
				
				// While falling, total speed is limited to 0.1, and vertical speed to ±0.1.
				if(beanboy.velocity.y < 0){
					
					var vy = beanboy.velocity.y;
					beanboy.velocity = Vector3.ClampMagnitude(beanboy.velocity, 0.1f);
					beanboy.velocity.y = Mathf.Max(-0.1f, Mathf.Min(0.1f, vy));
				}
				
				
				
				hasLanded = collisions.touchingGround( beanboy.bodybone.position, ref landedPos );
				if(hasLanded){
					bonuses.inTheAir+=1;
				}
				
				
				// Movement since the last step; fingerRelease sets lastPos to x = -1000 so the
				// first step after a launch never counts as resting.
				var dist = (lastPos - beanboy.boy.trans.localPosition).magnitude;
				
				var distY = Mathf.Abs(lastPos.y - beanboy.boy.trans.localPosition.y);
				
				lastPos = beanboy.boy.trans.localPosition;
				
				// Coming to rest on a collider ends the flight: on the base floor after having
				// left it, the game restarts; otherwise a new step is placed and the boy is
				// parented to the box he stands on.
				if( hasLanded &&
					dist < 0.001f &&
					distY < 0.0001f){
					
					if(ground == game.ground && hasGottenOffGround){
						state = gameState.restart;
						
						BBProfiler.EndSample();
						return;
					}
								
					stepBoxes.newStep( ground );
					
					state = gameState.waitForInput;
					
					if(ground.box != null){
						beanboy.boy.trans.parent = ground.box.trans.parent;
					}
					
					
					
					
				}else{

					// A press during flight records the start point early, so the next aim begins
					// from it.
					if(Input.GetMouseButton(0)){
						if(fingerStart == Vector3.zero){
							setFingerStart();
						}
						
						

					if(
						dist < 0.001f && 
						hasLanded && 
						distY < 0.0001f){
							
							if(ground == game.ground && hasGottenOffGround){
								state = gameState.restart;
							
								BBProfiler.EndSample();
								return;
							}
							
							stepBoxes.newStep( ground );
							
							state = gameState.waitForInput;
							
							if(ground.box != null){
								beanboy.boy.trans.parent = ground.box.trans.parent;
							}
						}
						
					}else{			
						// With no press, any early start point is dropped.
						fingerStart = Vector3.zero;
						
					}
				}
				
				// Holding during a fall steers: x velocity eases toward the horizontal gap between
				// the touch and the body, and the press is locked so releasing it does not launch.
				if(collisions.IsFallingAllTheWayDown() && Input.GetMouseButton(0)){
					
					var p1 = beanboy.velocity;
					
					var mousePos = Input.mousePosition;
					
					mousePos.z = cam.transform.position.z;
					
					var worldPosX = cam.ScreenToWorldPoint(mousePos).x;
					
					var dist1 = worldPosX - beanboy.bodybone.position.x;
					
					
					
					if(worldPosX<0){
						p1.x = Mathf.Lerp(p1.x, dist1, Time.deltaTime*3);
					}else{
						p1.x = Mathf.Lerp(p1.x, dist1, Time.deltaTime*3);
					}
					
					beanboy.velocity = p1;
					
					
					inputLocked = true;
				}
			}
			
			BBProfiler.EndSample();
			
		}else if(state == gameState.hangLedge){
			
			// Marks this ledge to be ignored from below after the next jump.
			beanboy.ledgeIgnoreBottom = beanboy.ledge;
			
			BBProfiler.BeginSample("ledge");
			
			beanboy.velocity = Vector3.zero;
			//update horz squash
			beanboy.boy.trans.localScale = beanboy.boy.origScale;
			
			var off = Vector3.zero;
			// ledgeDir ≥ 1 hangs on the left side and offsets the boy left; otherwise he hangs on
			// the right.
			if(beanboy.ledgeDir >= 1){
				beanboy.boy.animation.CrossFade( "hang_left" , 0.1f);
				off = new Vector3(-beanboy.radius, -beanboy.radius*2.5f, 0);
			}else{
				beanboy.boy.animation.CrossFade( "hang_right" , 0.1f);
				off = new Vector3(beanboy.radius, -beanboy.radius*2.5f, 0);
				
			}
			
			beanboy.boy.trans.localPosition = Vector3.Lerp( beanboy.boy.trans.localPosition, off, Time.deltaTime*25);
			
			// Idle breathing offset that oscillates between -0.02 and 0.
			var lerpY = -(Mathf.Sin( Time.time*10)+1)*.01f;
			
			if(
				
				subState == 0
				
			){
				
				// Plays the grab squash curve: yScale = ledgeBounce[i]^(2·ammPow), with ammPow =
				// velMag/0.125 clamped to [0.35, 1.5]. For velMag 0.0625 the exponent is 1, so
				// yScale equals the table entry. x uses the inverse scale, both are capped at
				// 1.15, and after the last entry the scale eases back to one.
				if(beanboy.ledgeBounceInx  < beanboy.ledgeBounce.Length){
					
					var ammPow = Mathf.Max(0.35f,Mathf.Min(1.5f, velMag/0.125f ));
					var yScale = Mathf.Pow(beanboy.ledgeBounce[ beanboy.ledgeBounceInx++ ], ammPow*2);
					
					var xScale = (1/yScale);
					
					beanboy.ledgeParent.localScale = Vector3.Lerp( beanboy.ledgeParent.localScale ,
					new Vector3( Mathf.Min(1.15f, xScale),Mathf.Min(1.15f,yScale),1), Time.deltaTime*20);
					
					beanboy.ledgeParent.localPosition = Vector3.Lerp( beanboy.ledgeParent.localPosition ,
					beanboy.ledgeParentPos + new Vector3(0,(yScale-1)*0.15f,0) + new Vector3(0,lerpY,0), Time.deltaTime*20);
				
				}else{
					//leave squash
					beanboy.ledgeParent.localScale = Vector3.Lerp( beanboy.ledgeParent.localScale ,
					Vector3.one, Time.deltaTime*20);
					
					var tmp = beanboy.ledgeParent.localPosition;
					tmp.y = beanboy.ledgeParentPos.y + lerpY;
					beanboy.ledgeParent.localPosition = Vector3.Lerp( beanboy.ledgeParent.localPosition,
					tmp, Time.deltaTime*20);
				
					
				}
				
			}
			
			
			
			if(subState == 0){
				// Aiming is only accepted after 15 bounce steps.
				if(beanboy.ledgeBounceInx > 15 && Input.GetMouseButton(0)){
					
					if(fingerStart == Vector3.zero){
						setFingerStart();
					}
					
					subState = 10;
				}
			}else if(subState == 10){
				
				setFingerEnd(false);
				
				
				
				var mag = arrowDir.magnitude;
				
				// The downward stretch grows with aim strength: mag 0.3 gives lerpY2 1.525 and
				// lowers the pivot by about 0.19.
				var lerpY2 = 1+mag*1.75f;
				
				var tmp = beanboy.ledgeParentPos;
				
				tmp.y -= lerpY2*0.125f;
				
				// setFingerEnd clamps upward drags to just above fingerStart, so this catches them
				// and removes the stretch.
				if(fingerEnd.y > fingerStart.y){
					lerpY2 = 1;
					//this should let the user to do the frog jump up!
					tmp.y = beanboy.ledgeParentPos.y;
				}
				
				
				
				
				// Fast jitter whose amplitude is 0.225 × aim strength, so full aim shakes more.
				var wave = Mathf.Sin ( Time.time*50)*mag*0.225f;
				tmp.y-=wave;
				beanboy.ledgeParent.localPosition = Vector3.Lerp( beanboy.ledgeParent.localPosition, tmp ,Time.deltaTime*5);
				beanboy.ledgeParent.localScale = Vector3.Lerp( beanboy.ledgeParent.localScale, new Vector3(Mathf.Lerp(1-wave,1/lerpY2+wave,.5f), lerpY2, 1) ,Time.deltaTime*5);
				
				if(!Input.GetMouseButton(0)){
					
					// A successful release leaves the ledge in flickBoy; a failed one goes back to
					// waiting on the ledge.
					if(fingerRelease()){
						ignoreLedgeTime = Time.time;
						beanboy.ledgeParent.localScale = Vector3.one;
						beanboy.boy.animation.Stop("hang_right");
						beanboy.boy.animation.Stop("hang_left");
						beanboy.arrow.go.SetActive(false);
						
						
						
						state = gameState.flickBoy;
						subState = 0;
						
					}else{
						subState = 0;
						beanboy.arrow.go.SetActive(false);
					}
				}
			}
			
			BBProfiler.EndSample();
		}else if(state == gameState.gamePlayAd){
			
			// Clears finger points so no press made during the ad carries over.
			fingerStart = Vector3.zero;
			fingerEnd = Vector3.zero;
			
			ads.mockupInterstitialInteract();
			
			//check if it started and if we should hide
			if(ads.interstitialFinished()){
				state = prevState;
				prevState = gameState.none;
			}
			return;
			
		}else if(state == gameState.rocketBoost){
			
			canScore = true;
			
			beanboy.ledgeIgnoreBottom = null;
			
			
			//fly up super fast
			if(subState == 0){
				
				sound.randRocketPitch = UnityEngine.Random.Range(0.65f,1.75f);
				
				
				
				beanboy.boy.trans.parent = null;
				beanboy.boxPosOffset = Vector3.zero;
				
				// Clears any pending drag; it may set `state` to flickBoy, which is why
				// rocketBoost is set again right after.
				fingerRelease();
				
				state = gameState.rocketBoost;
				beanboy.boy.animation.Stop();
				beanboy.boy.animation.Play("blink");
				beanboy.boy.animation.Play("idle");
				beanboy.boy.animation.CrossFade("rocket", 0.15f);
				beanboy.boy.trans.localScale = beanboy.boy.origScale;
				
				// Launches at 0.5 upward, moving 0.35 × velocity per step and losing 0.75% speed
				// each step.
				beanboy.velocity = new Vector3(0,0.5f,0);
				
				subState = 10;
				time = Time.time;
				
				timeHash = time.GetHashCode();
				
				rocketParticles.transform.position = beanboy.bodybone.transform.position;
				rocketParticles.transform.parent = beanboy.boy.trans;
				
				sound.playSound(sound.thisScript.rocket_blast_01, 0.75f, UnityEngine.Random.Range(1f,1.3f) );
				sound.playSound(sound.thisScript.rocket_blast_02, 0.75f, UnityEngine.Random.Range(1f,1.3f) );
				
				
				// The loop volumes are only raised when sound is enabled.
				if(saveData.data.soundEnabled){
					sound.rocket_exhaust_loop.volume = 0.7f;
					sound.rocket_whistle_loop.volume = 0.7f;
					
					sound.rocket_exhaust_loop.pitch = 0.7f;
					sound.rocket_whistle_loop.pitch = 1.5f;
				}
			
			
			}else if(subState == 10){
				
				
				beanboy.velocity *= 0.9925f;
				rocketParticles.Emit();
				
				
				
				
			}
			
			
			
			var p = beanboy.boy.trans.position+beanboy.velocity*.35f;
			beanboy.SetPos(p);
			
			var wasHit = time.GetHashCode()!= timeHash;
			
			// The rocket ends after 2 s or a hit. A stopped step is then made three radii below
			// the boy, play returns to flickBoy, and the rocket cost rises by 25 up to 10000.
			if(wasHit || Time.time-time > 2){
				
				beanboy.velocity *= 0.75f;
				
				stepBoxes.genStep(stepBoxes.lastColl, stepBoxes.lastBox, beanboy.boy.trans.position.x, beanboy.boy.trans.position.y - beanboy.radius*3);
				stepBoxes.lastColl.box.moving = false;
				
				
				bonuses.rocketColl = stepBoxes.lastColl;
				
				state = gameState.flickBoy;
				subState = 0;
				
				sound.playSound(sound.thisScript.rocket_exhaust, 0.65f, UnityEngine.Random.Range(2.0f,2.2f) );
				
				bonuses.rocket.cost = Mathf.Min(10000, bonuses.rocket.cost+25);
				bonuses.rocket.setCostText();
			}
			
			
		}
		
		
		BBProfiler.BeginSample("trail");
		
		// Not reached in steps where a branch above returned early.
		beanboy.boyTrailUpdate();
		
		BBProfiler.EndSample();
		
		
		
		BBProfiler.BeginSample("score");
		if(canScore){
			
			// While hanging, the score uses the ledge top minus the radius instead of the bouncing
			// body height.
			if(beanboy.ledge != null && beanboy.boy.trans.parent == beanboy.ledgeParent){
				setScore( beanboy.ledge.extents.w - beanboy.radius);
			}else{
				
				setScore( (beanboy.boy.trans.position.y) );
			}
		}
		BBProfiler.EndSample();
		
		BBProfiler.BeginSample("stars");
		stars.update();
		BBProfiler.EndSample();
		
		BBProfiler.BeginSample("bonuses");
		bonuses.update();
		BBProfiler.EndSample();
		
		BBProfiler.BeginSample("remoteUpdate");
		remoteUpdate.update();
		BBProfiler.EndSample();
		
		
	}
	
	/// <summary>
	/// Starts a drag. pitchMult2 resets even when locked. The marker shows at the raw viewport
	/// point and grows from zero scale. fingerStart has x scaled by the aspect ratio, so on
	/// 1920x1080 a viewport x of 0.5 becomes about 0.889.
	/// </summary>
	private void setFingerStart(){
		pitchMult2 = 1.5f;
		
		if(inputLocked)return;
		
		fingerStart = cam_GUI.ScreenToViewportPoint(Input.mousePosition);
		fingerStartOrig = cam_GUI.ScreenToViewportPoint(Input.mousePosition);
		fingerStartTex.guiTexture.enabled = true;
		fingerStartTex.transform.position = fingerStart;
		
		fingerStartTex.bounceInx = 0;
		
		fingerStartTex.transform.localScale = Vector3.zero;
		
		
		fingerStart = cam_GUI.ScreenToViewportPoint(Input.mousePosition);
		fingerStart.z = 0;
		fingerStart.x *= (float)Screen.width / (float)Screen.height;
		
		
		fingerStartTime = Time.time;
	}
	
	private void setFingerEnd(bool bounce){
		
		// Eases toward 0.5, so holding a drag longer lowers the launch spring pitch.
		pitchMult2 = Mathf.Lerp(pitchMult2, 0.5f, Time.deltaTime*1.5f);
		
		fingerStartTex.scaleBounce();
		if(inputLocked)return;
		
		fingerEndOrig = cam_GUI.ScreenToViewportPoint(Input.mousePosition);
			
		fingerEnd = cam_GUI.ScreenToViewportPoint(Input.mousePosition);
		fingerEnd.z = 0;
		fingerEnd.x *= (float)Screen.width / (float)Screen.height;
		
		// Drags above the start are clamped to 0.0001 above it, which makes the aim almost zero.
		if(fingerEnd.y > fingerStart.y){
			fingerEnd = fingerStart;
			fingerEnd.y +=0.0001f;
		}
		
		arrowDir = (fingerEnd - fingerStart);
		arrowDir = arrowDir.normalized * (fingerStart-fingerEnd).magnitude;
		// Aim is twice the drag, capped at maxMag: a drag of 0.1 down gives 0.2.
		arrowDir = (fingerEnd - fingerStart) *  2;
		arrowDir = Vector3.ClampMagnitude(arrowDir, maxMag );

		if(arrowDir.magnitude > 0.05f)
			sound.dostretch( arrowDir.magnitude );
		
		
		
		beanboy.boy.trans.localScale = beanboy.boy.origScale;
		
		// Aim strength from 0 to 1, used to scrub the squeeze clip and size the wobble.
		var perc = Mathf.Min(1, arrowDir.magnitude/maxMag); // 0-1
		
		if(arrowDir.magnitude > 0){
			// Mirroring x makes the arrow point away from the drag, like a slingshot.
			arrowDir.x*=-1;
			
			beanboy.arrow.go.SetActive(true);
			beanboy.arrow.trans.position = beanboy.bodybone.position + new Vector3(0,0,-0.15f) + (-arrowDir.normalized ) * 0.065f;
			
			beanboy.arrow.trans.rotation = Quaternion.LookRotation( arrowDir.normalized, Vector3.forward );
			var tmp = beanboy.arrow.trans.localScale;
			
			tmp.z = arrowDir.magnitude*3;
			
			beanboy.arrow.trans.localScale = tmp;
			// The arrow texture scrolls over real time, shifted further and tiled more densely as
			// aim grows.
			beanboy.arrow.MR.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(0, -(Time.realtimeSinceStartup%1) +(-arrowDir.magnitude*5) ) );
			beanboy.arrow.MR.sharedMaterial.SetTextureScale( "_MainTex", new Vector2(1,(1+arrowDir.magnitude*50)*0.1f) );
		}
		
		
		
		// Only dragInput passes true. The squeeze clip is frozen at speed 0 and scrubbed toward
		// perc, and a wobble at 65 rad/s adds up to 5% on y and 3.5% on x and z.
		if(bounce){
			var boyFinalSqueeze = Mathf.Lerp( beanboy.boy.animation["squeeze"].normalizedTime , perc, Time.deltaTime*10);
			
			if(boyFinalSqueeze > 0){
				beanboy.stopAnims(true);
			}
				
			beanboy.boy.animation.Play("squeeze");
			beanboy.boy.animation["squeeze"].speed = 0;
			
			beanboy.boy.animation["squeeze"].normalizedTime = boyFinalSqueeze;
			
			
			
			//update horz squash
			
			
			var tmp = beanboy.boy.origScale;
			
			var dy = 65f;
			tmp.y *= 1+Mathf.Sin(Time.time*dy ) * perc * 0.05f;
			tmp.x *= 1+-(Mathf.Sin(Time.time*dy ) * perc * 0.035f);
			tmp.z *= 1+-(Mathf.Sin(Time.time*dy ) * perc * 0.035f);
			
			beanboy.boy.trans.localScale  = tmp;
		}
		
		if(showSwipe){
			var swipePoints0 = fingerStartOrig;
			swipePoints0.z =1;
			
			var swipePoints1 = fingerEndOrig;
			swipePoints1.z =1;
			
			// Swipe ends are taken from unscaled viewport points at depth 1 in front of the GUI
			// camera.
			swipePoints[0] = cam_GUI.ViewportToWorldPoint(swipePoints0);
			swipePoints[1] = cam_GUI.ViewportToWorldPoint(swipePoints1);
		}
	}
	
	public static float nextHopinStepTime=0;
	
	/// <summary>
	/// Turns the drag into a launch. It returns true and sets flickBoy with velocity 0.75 × p,
	/// where p is twice the start-minus-end drag, clamped to maxMag, with x mirrored. It returns
	/// false for locked, missing, unchanged or tiny drags. A quick tap on the body plays a poke
	/// instead.
	/// </summary>
	public static bool fingerRelease(){
		
		beanboy.boxPosOffset = Vector3.zero;
		fingerStartTex.guiTexture.enabled = false;
		
		if(inputLocked){
			return false;
		}
		
		// Body position in the same aspect-scaled viewport space as the finger points.
		var sPos = cam.WorldToViewportPoint( beanboy.bodybone.transform.position );
		sPos.x *= (float)Screen.width / (float)Screen.height;

		sPos.z = 0;
		fingerStart.z = 0;
		fingerEnd.z = 0;
		
		var p = (fingerStart-fingerEnd ) * 2 ;
		
		p = Vector3.ClampMagnitude(p, maxMag );
		
		
		p.x*=-1;
		
		var epsilon = 0.05f;
		// A poke needs a drag under 0.05, no ledge, the last poke 80% done, both points within
		// 0.05 of the body, and under 0.3 s of pressing.
		if(p.magnitude < 0.05f && 
		   beanboy.ledge == null && 
		    Time.time-pokeTime >= pokeLength*0.8f &&  
			Vector3.Distance(fingerStart, sPos ) < epsilon &&  
			Vector3.Distance(fingerEnd, sPos) < epsilon && 
			Time.time-fingerStartTime < 0.3f){
			
			sound.playRandSound(sound.thisScript.pokes, 0.75f, UnityEngine.Random.Range(0.75f,0.9f) );
			
			// The integer Range excludes 4, giving 0 to 3 and one of four poke clips.
			var inx = UnityEngine.Random.Range(0,4);
			
			
			
			if(inx ==0){
				animString = "poke_01";
			}else if(inx ==1){
				animString = "poke_02";
			}else if(inx ==2){
				animString = "poke_03";
			}else if(inx ==3){
				animString = "poke_04";
			}
			
			beanboy.boy.animation.Stop();
			beanboy.boy.animation.Rewind(animString);
			beanboy.boy.animation.Play(animString);
			pokeLength = beanboy.boy.animation[animString].length;
			pokeTime = Time.time;
		}
		
		
		
		// No usable drag: returns false and clears the start point.
		if(fingerStart == Vector3.zero ||
		fingerEnd == Vector3.zero ||
		fingerStart == fingerEnd){
			if(p.magnitude >= 0.05f)
				beanboy.boy.animation.CrossFade( "idle" , 0.1f);
			fingerStart = Vector3.zero;
			return false;
		}
		
		
		
		// An upward drag clears the start point but continues; p is then near zero, so on the
		// ground it fails below, and on a ledge it gives the fixed hop.
		if(fingerEnd.y > fingerStart.y){
			if(p.magnitude >= 0.05f)
				beanboy.boy.animation.CrossFade( "idle" , 0.1f);
			fingerStart = Vector3.zero;
		}
		
		// A tiny drag on the ground is not a launch.
		if(beanboy.ledge == null && p.magnitude < 0.05f ){
			
			return false;
		}
			
		
		state = gameState.flickBoy;
		
		if(p.magnitude >= 0.05f){
			beanboy.boy.animation.Play( "idle" );
			idleTime = -100;
		}
		
		//: JUMP
		
		if(UnityEngine.Random.Range(0, 25) == 0){
			sound.playRandSound(sound.thisScript.flare_boings, 0.5f, UnityEngine.Random.Range(1.35f,1.75f));
		}
				
		// Weaker pulls sound higher: full strength with pitchMult2 at 0.5 gives 1 × 0.5 = 0.5,
		// while a near-zero pull at 1.5 gives 2.625.
		var tmpPitch = Mathf.Lerp(1.75f, 1, arrowDir.magnitude/maxMag ) * pitchMult2;
		sound.playRandSound( sound.thisScript.springs, 0.65f, UnityEngine.Random.Range(2.0f,2.5f)*tmpPitch );
		
		sound.playRandSound( sound.thisScript.springs, UnityEngine.Random.Range(0.2f,0.6f),  UnityEngine.Random.Range(4.0f,4.5f)*tmpPitch );
		
		
		sound.playRandSound( sound.thisScript.whips, 0.7f, UnityEngine.Random.Range(0.75f,1.25f));
		
		beanboy.velocity = p*.75f;
		
		
		
		lastPos = new Vector3(-1000,0,0);
		subState = 0;
		noCollisions = true;
		canScore = true;
		
		// On a ledge, a weak (<0.15) or upward drag becomes a fixed small hop toward the ledge
		// side while staying parented; any other launch detaches the boy from the ledge.
		if(beanboy.ledge != null && (p.magnitude < 0.15f || fingerEnd.y > fingerStart.y)){
			if(beanboy.ledgeDir >= 1){
				beanboy.velocity = new Vector3(0.01f,0.1f,0);
			}else{
				beanboy.velocity = new Vector3(-0.01f,0.1f,0);
			}
		}else{
			beanboy.boy.trans.parent = null;
			beanboy.ledge = null;
			
		}
		
		
		fingerStart = Vector3.zero;
		return true;
		
	}
	
	/// <summary>
	/// Runs after animation, so its rotation and arm positions override the clips. In flight the
	/// body tilts 500 × speed degrees, capped at 50 and signed by x velocity, so speed 0.05 gives
	/// 25°. While aiming it tilts -150 × arrowDir.x. The tilt eases at 15 × deltaTime, and other
	/// states snap straight to (270, 0, 0).
	/// </summary>
	void LateUpdate(){

		if(state == gameState.flickBoy || state == gameState.dragInput){
			
			if(state == gameState.flickBoy){
				var speedScale = 500;
				var maxTilt = 50;
				
				var vel = beanboy.velocity.magnitude;
						
				turnVec = new Vector3(270, Mathf.Min(maxTilt,speedScale*vel), 0);

				if(beanboy.velocity.x < 0){
					turnVec = new Vector3(270, Mathf.Max(-maxTilt,-speedScale*vel), 0);
				}
			}else{
				
				turnVec = new Vector3(270, arrowDir.x *  - 150, 0.5f);
			}
			
			
			
			lerpVec = Vector3.Lerp(lerpVec, turnVec, Time.deltaTime*15);
			
			beanboy.root.localEulerAngles = lerpVec;
		}else{
			
			turnVec = new Vector3(270,0,0);
			lerpVec = turnVec;
		}
		
		
		// While hanging, both arms are pinned to ledgeArmPos relative to the ledge box's parent,
		// keeping their own z. They are scaled (1/s, s, 1) from the pivot's y scale s.
		if( state == gameState.hangLedge)
		{
		
			var p = Vector3.zero;
		
			var tmpScale = beanboy.ledgeParent.localScale.y;
		
			p = beanboy.leftArm.trans.position; 
			
			var tz = p.z;
			

			
			p = new Vector3(beanboy.ledgeArmPos.x, beanboy.ledgeArmPos.y, p.z );
			
			p +=beanboy.ledge.box.trans.parent.position;
			
			p.z = tz;
			
			beanboy.leftArm.trans.position = p;
			beanboy.leftArm.trans.localScale = new Vector3(1/tmpScale, tmpScale, 1);
			
			p = beanboy.rightArm.trans.position; 
			
			tz = p.z;
			

			
			p = new Vector3(beanboy.ledgeArmPos.x, beanboy.ledgeArmPos.y, p.z );
			
			p += beanboy.ledge.box.trans.parent.position;
			
			p.z = tz;
			
			beanboy.rightArm.trans.position = p;
			beanboy.rightArm.trans.localScale = new Vector3(1/tmpScale, tmpScale, 1);
			
		}
		
		
	}
	
}
