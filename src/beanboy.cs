/*
 * Keeps the player character's state in static fields, so every member is reached through the
 * class and shared by all callers. setup must run before the other methods: it binds scene objects
 * by name, copies the arrow, assigns animation layers and builds the trail line. boyTrailUpdate is
 * then called repeatedly to slide the trail history along by one point and shrink its width.
 * stopAnims stops clips by name.
 */
using UnityEngine;
using Vectrosity;

public class beanboy : MonoBehaviour {
	public static gameAsset boy;
	public static gameAsset arrow;
	public static gameAsset leftArm, rightArm;
	
	public static Transform 	leftSqueeze, rightSqueeze, root;
	
	public static Vector3 		velocity;
	public static Vector3 		gravity;
	
	public static Vector3 		ledgePos;
	public static Vector3		ledgeArmPos;
	public static int			ledgeDir;
	public static Transform		ledgeParent;
	public static Vector3 		ledgeParentPos;
	public static collider		ledge;
	public static collider		ledgeIgnoreBottom;
	
	public static int			ledgeBounceInx;
	public static float[]		ledgeBounce = new float[] {
		 1.12366f,
 		 1.36368f,
		 1.49292f,
		 1.41197f,
		 1.21895f,
		 0.988573f,
		 0.795553f,
		 0.714609f,
		 0.770629f,
		 0.904215f,
		 1.06366f,
		 1.19724f,
		 1.25326f,
		 1.21026f,
		 1.10772f,
		 0.985325f,
		 0.882781f,
		 0.839779f,
		 0.880578f,
		 0.970337f,
		 1.0601f,
		 1.1009f,
		 1.08593f,
		 1.05025f,
		 1.00766f,
		 0.971982f,
		 0.957019f,
		 0.964216f,
		 0.981379f,
		 1.00186f,
		 1.01903f,
		 1.02622f,
		 1.02326f,
		 1.01586f,
		 1.00624f,
		 0.996624f,
		 0.989223f,
		 0.986263f,
		 0.987283f,
		 0.989833f,
		 0.993147f,
		 0.996461f,
		 0.999011f,
		 1.00003f, 
		 1.00003f, 
		 1.00003f, 
		 1.00003f, 
		 1.00003f, 
		 1.00003f, 
		 1.00003f};
	
	public static Vector3[]		trailPoints;
	public static float[]		trailWidths;
	
	public static Transform bodybone;
	public static float radius = 0.055f;
	public static ParticleEmitter pSys;
	public static VectorLine boyTrail;
	
	public static Vector3 boxPosOffset;
	public static Vector3 lastTrailPos = Vector3.zero;

	
	/// <summary>
	/// Stops the clips named exactly "idle" and "squeeze", and stops the four poke clips only when
	/// stopPokes is true.
	/// </summary>
	public static void stopAnims(bool	stopPokes)
	{
		boy.animation.Stop("idle");
		boy.animation.Stop("squeeze");
		
		if (stopPokes)
		{
			boy.animation.Stop("poke_01");
			boy.animation.Stop("poke_02");
			boy.animation.Stop("poke_03");
			boy.animation.Stop("poke_04");
		}
	}

	public static void setup()
	{
		boy	 = new gameAsset(GameObject.Find("beanboy"));
		
		// The arrow in use is a detached copy; the found original is then deactivated so only the
		// copy remains, and the copy is itself hidden further down until something activates it.
		arrow	= new gameAsset((Instantiate(GameObject.Find("arrow")) as GameObject));
		arrow.trans.parent = null;
		GameObject.Find("arrow").SetActive(false);
		
		leftArm	 = new gameAsset(GameObject.Find("leftArm"));
		rightArm = new gameAsset(GameObject.Find("rightArm"));
		
		bodybone	  = GameObject.Find("bodybone").transform;
		leftSqueeze	  = GameObject.Find("leftSqueeze").transform;
		rightSqueeze  = GameObject.Find("rightSqueeze").transform;
		root 		  = GameObject.Find("beanboyRoot").transform;
		
		boy.SMR = GameObject.Find("boybody").GetComponent<SkinnedMeshRenderer>();
		
		// Blink is restricted to the eye bone and put on layer 250, so it wins on that bone while
		// other clips drive the body.
		boy.animation["blink"].AddMixingTransform(	GameObject.Find("eyebone").transform);
		boy.animation["blink"].layer = 250;		boy.animation.Play("blink");
		
		// Idles and tutorial sit on layer 0, pokes on 10, squeezes on 50 and hangs on 75; higher
		// layers take priority over lower ones on shared bones.
		boy.animation["poke_01"			  ].layer = 10;
		boy.animation["poke_02"			  ].layer = 10;
		boy.animation["poke_03"			  ].layer = 10;
		boy.animation["poke_04"			  ].layer = 10;
		boy.animation["idle_01"			  ].layer = 0;
		boy.animation["idle_02"			  ].layer = 0;
		boy.animation["idle_03"			  ].layer = 0;
		boy.animation["idle_04"			  ].layer = 0;
		boy.animation["idle_05"			  ].layer = 0;
		boy.animation["idle_06"			  ].layer = 0;
		boy.animation["tutorial" 		  ].layer = 0;
		boy.animation["leftSqueeze"		  ].layer = 50;
		boy.animation["rightSqueeze"	  ].layer = 50;
		boy.animation["topSqueeze"		  ].layer = 50;
		boy.animation["bottomSqueeze"	  ].layer = 50;
		boy.animation["hang_left"		  ].layer = 75;
		boy.animation["hang_right"		  ].layer = 75;
		
		
		ledgeParent	 = new GameObject("ledgeParent").transform;
		
		pSys = GameObject.Find("particles").particleEmitter;
		
		boy.SMR.enabled				= false;
		
		gravity = new Vector3(0f, -0.0065f, 0f);
		
		arrow.go.SetActive(false);
		
		// set up beanboy trail
		trailPoints = new Vector3[10];
		// A continuous line of 10 points has 9 segments, hence one fewer width than points.
		trailWidths = new float[trailPoints.Length - 1];
		// Draw3DAuto keeps the line redrawn automatically, so later changes to width and points
		// need no draw call.
		boyTrail = new VectorLine("_boyTrail", trailPoints, null, 75.0f, LineType.Continuous, Joins.Weld);
		boyTrail.Draw3DAuto();
		
		boyTrail.material = game.thisScript.boyTrailMaterial;
		boyTrail.continuousTexture = true;
		boyTrail.layer = 8;
		
		VectorLine.SetCamera(game.cam);
	}
	

	
	public static void SetPos(Vector3 pos)
	{
		boy.trans.position = pos;
	}
	
	public static void boyTrailUpdate()
	{	
		// Copying from the end down moves each point before its predecessor is overwritten; after
		// three calls, slots 0 to 2 hold the three latest body bone positions.
		for (int i = trailPoints.Length - 1; i > 0; i--)
		{
			trailPoints[i] = trailPoints[i - 1];
		}
		trailPoints[0] = bodybone.transform.position;
		
		// Widths from index 1 upward halve on each call, 100 becoming 50 then 25.
		for (int i = trailWidths.Length - 1; i > 0; i--)
		{
			trailWidths[i] *= 0.5f;
		}
		
		if (game.state == gameState.flickBoy)
		{
			// While flicking, the widths are reset to 7.5% of the mean screen side: 1920x1080
			// gives 1500 * 0.075 = 112.5.
			for (int i = trailWidths.Length - 1; i > 0; i--)
			{
				trailWidths[i] = (Screen.width + Screen.height) / 2.0f * 0.075f;
			}
			lastTrailPos = boy.trans.position;
		}
		
		// Only width slot 2 sizes the whole line, so it stays full while flicking and halves each
		// call afterward, 112.5 then 56.25.
		boyTrail.lineWidth = trailWidths[2];
		
		// Weld distance tracks width at 5%, so 112.5 gives 5.625.
		boyTrail.maxWeldDistance = boyTrail.lineWidth * 0.05f;
	}
}
