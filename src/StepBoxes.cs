/*
 * Recycles a fixed pool of boxes as climbing steps. addBox puts each box into boxes and a matching
 * collider into colls, so index i of one always pairs with index i of the other. When the player
 * touches a new collider, newStep moves the oldest box and collider to the end of both lists, and
 * genStep places that box above the player with a size, side placement and sliding motion that
 * change as the player climbs. Each frame, update plays the pop-in curve, shrinks scaleBox and
 * slides moving boxes along with their colliders. setup must run before genStep, and scaleBox must
 * be assigned before update runs.
 */
using UnityEngine;
using System.Collections.Generic;

// Controller for responding when a box is touched
public class stepBoxes : MonoBehaviour
{
	// Box that shrinks away where a step used to be
	public static gameAsset scaleBox;
	// Two lists for taking first element from one and adding it to the other
	public static List<gameAsset> boxes = new List<gameAsset>();
	public static List<collider> colls = new List<collider>();

	public static int boxInx;

	public static int currBoxID;

	// Collider which we are currently touching
	public static collider touchingColl;
	// Collider which we touched previous
	public static collider lastColl;
	// Box which we touched
	public static gameAsset lastBox;

	public static gameAsset worldText_01;

	// Height of the last generated step
	public static float lastY = 0;

	// Scale curves for popping in
	public static float[] bounceIn = {0.125112f, 0.423456f, 0.779544f, 1.07789f, 1.203f, 1.11563f, 0.95337f, 0.866f, 0.913963f, 1.00304f, 1.051f, 1.04303f, 1.0255f, 1.00797f, 1f};
	public static float[] textBounceIn = {0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0.125112f, 0.423456f, 0.779544f, 1.035f, 1.1f, 1.055f, 0.975f, 0.92f, 0.95f, 1f};

	// Things to print for the celebration text
	public static int stringInx = 0;
	public static string[] strings = {"keep going!", "don't stop now", "you can do it!", "wow!", "don't look down!", "incredible!", "wonderful!", "neat!", "climb higher!", "jump!"};

	public static int boxCount;
	public static ParticleEmitter boxBurst;
	/// <summary>
	/// World y of the towerHeight object; genStep divides the player's height by it.
	/// </summary>
	public static float towerHeight;

	// Initialize
	public static void setup()
	{
		// The celebration text starts hidden; genStep later emits boxBurst at each new step.
		worldText_01 = new gameAsset(GameObject.Find("_worldText_01"));
		worldText_01.MR.enabled = false;

		boxBurst = GameObject.Find("boxBurst").particleEmitter;
		towerHeight = GameObject.Find("towerHeight").transform.position.y;
	}

	// Called on all box objects to add them to the pool
	public static void addBox(gameAsset ga)
	{
		// Uses the first skinned renderer found, so every box needs at least one or the [0] index
		// throws.
		SkinnedMeshRenderer smr = ga.trans.GetComponentsInChildren<SkinnedMeshRenderer>()[0];
		ga.SMR = smr;
		ga.SMR.sharedMaterial = game.thisScript.boxMaterial;
		ga.SMR.updateWhenOffscreen = true;

		ga.setWidthHeight();
		Transform[] trans = ga.trans.GetComponentsInChildren<Transform>();
		// trans becomes the last child whose name contains "bone"; setWidthHeight above ran while
		// trans was still the box root.
		foreach (Transform tr in trans)
		{
			if (tr.gameObject.name.Contains("bone")) {
				ga.trans = tr;
			}
		}

		boxes.Add(ga);

		// A new parent is made at the bone's position: genStep and update move the parent, while
		// the bone's local scale drives the pop-in.
		GameObject parent = new GameObject("Box_parent");
		parent.transform.position = ga.trans.position;
		ga.trans.parent = parent.transform;

		ga.go.SetActive(false);

		// Adding -10000 to components y and w (the min and max y) registers the collider far below
		// play until genStep first places it.
		colls.Add(collisions.registerCollider(getExtents(ga) + new Vector4(0f, -10000f, 0f, -10000f)));
		colls[colls.Count-1].box = boxes[boxes.Count-1];
	}

	public static void removeAllBoxes()
	{
		// Parks every box and collider out of view but leaves the boxes active.
		for (int i=0; i<boxes.Count; ++i) {
			boxes[i].trans.parent.localPosition = new Vector3(0f, -100f, 0f);
			colls[i].extents = new Vector4(-100f, -100f, -100f, -100f);
		}
	}

	// Get next word to display in the celebration text
	public static string getText()
	{
		return strings[Random.Range(0, strings.Length)];
	}

	// Hide and move celebration text
	public static void resetWorldText()
	{
		worldText_01.MR.enabled = false;
		worldText_01.trans.position = new Vector3(0f, -100f, worldText_01.trans.position.z);
		stringInx = 0;
	}

	public static void newWorldText(float y)
	{
		worldText_01.textMesh.text = getText();
		worldText_01.trans.position = new Vector3(0f, y, worldText_01.trans.position.z);
		worldText_01.MR.enabled = true;
		worldText_01.bounceInx = 0;
	}

	// Get extents/bounds of a box
	public static Vector4 getExtents(gameAsset ga)
	{
		// Returns (xMin, yMin, xMax, yMax); the local z scale sizes the world y extent. Example: x
		// 2, width 1, localScale.x 1.5 gives xMin 1.25 and xMax 2.75.
		float xMin = ga.trans.position.x - (ga.width/2 * ga.trans.localScale.x);
		float xMax = ga.trans.position.x + (ga.width/2 * ga.trans.localScale.x);
		float zMin = ga.trans.position.y - (ga.height/2 * ga.trans.localScale.z);
		float zMax = ga.trans.position.y + (ga.height/2 * ga.trans.localScale.z);
		return new Vector4(xMin, zMin, xMax, zMax);
	}

	// Move an existing box somewhere new
	public static void genStep(collider coll, gameAsset box, float x, float y)
	{
		sound.playSound(sound.thisScript.bubblePop, 0.4f, Random.Range(0.75f, 1.15f));
		boxCount++;

		lastColl = coll;
		lastBox = box;

		// A box still showing at its old spot hands its position and scale to scaleBox, so the old
		// step shrinks away while this box jumps up.
		if (box.go.activeSelf) {
			scaleBox.trans.position = box.trans.parent.position;
			scaleBox.trans.localScale = box.trans.localScale;
			scaleBox.go.SetActive(true);
		}

		box.go.SetActive(true);

		float maxHeight = 2;
		float minHeight = 3;
		float maxWidth = 0.75f;
		float minWidth = 1.15f;
		// scalePer is the player's height as a fraction of towerHeight, capped at 1; size,
		// movement chance and speed all follow it.
		float scalePer = Mathf.Min(1f, Mathf.Min(towerHeight, beanboy.boy.trans.position.y) / towerHeight);
		float startScale = Random.Range(maxHeight, minHeight);
		float endScale = Random.Range(maxWidth, minWidth);
		// Example: towerHeight 100 and player y 25 give scalePer 0.25; with start 2.5 and end 1,
		// xScale is 2.125, and about one time in four it halves to 1.0625, never below end.
		float xScale = Mathf.Lerp(startScale, endScale, scalePer);
		if (Random.Range(0f, 1.001f) < scalePer) {
			xScale *= 0.5f;
			xScale = Mathf.Max(endScale, xScale);
		}

		startScale = Random.Range(maxHeight, minHeight);
		endScale = Random.Range(maxWidth, minWidth);
		float zScale = Mathf.Lerp(startScale, endScale, scalePer);
		if (Random.Range(0f, 1.001f) < scalePer) {
			zScale *= 0.5f;
			zScale = Mathf.Max(endScale, zScale);
		}

		float xm = game.leftTower.extents.x + beanboy.radius - (box.width/2 * xScale);
		float xM = game.rightTower.extents.z - beanboy.radius + (box.width/2 * xScale);
		box.xMin = xm - (beanboy.radius * 2.5f);
		box.xMax = xM + (beanboy.radius * 2.5f);

		box.moving = false;
		// Lerps between an integer in 0..4 and one in 0..1 and truncates; the box moves only on 0,
		// a one-in-five chance at scalePer 0 and one-in-two at 1.
		int randMov = (int)Mathf.Lerp(Random.Range(0, 5), Random.Range(0, 2), Mathf.Min(1f, scalePer));
		if (randMov == 0) {
			box.moving = true;
		}
		box.moveSpeed = Mathf.Lerp(Random.Range(0.001f, 0.002f), Random.Range(0.0035f, 0.0085f), Mathf.Min(1f, scalePer));
		box.moveDirection = Random.Range(0, 2);
		if (box.moveDirection == 0) {
			box.moveDirection = -1;
		}

		// -100 asks for a random x between xm and xM.
		if (x == -100) {
			x = Random.Range(xm, xM);
		} else {
			x = Mathf.Max(xM, Mathf.Min(xm, x));
		}

		coll.roomOnLeft = false;
		coll.roomOnRight = false;
		// Within 2.5 player radii of a limit, x either snaps onto it or is pushed 2.5 radii past
		// it, which marks room on the opposite side; away from both limits, both sides have room.
		if (Mathf.Abs(x-xm) < beanboy.radius*2.5) {
			if (Random.Range(0, 2) == 0) {
				x = xm;
			} else {
				x = xm - (beanboy.radius*2.5f);
				coll.roomOnRight = true;
			}
		} else if (Mathf.Abs(x-xM) < beanboy.radius*2.5) {
			if (Random.Range(0, 2) == 0) {
				x = xM;
			} else {
				x = xM + (beanboy.radius*2.5f);
				coll.roomOnLeft = true;
			}
		} else {
			coll.roomOnLeft = true;
			coll.roomOnRight = true;
		}

		// -100 asks for a random height between 0.4 plus the scaled box height and 0.8 above the
		// body bone; only this case updates lastY.
		if (y == -100) {
			y = Random.Range(beanboy.bodybone.position.y+0.4f + (box.height*zScale), beanboy.bodybone.position.y+0.8f);
			lastY = y;
		}

		if (box.moving) {
			coll.roomOnLeft = false;
			coll.roomOnRight = false;
		}

		box.trans.parent.position = new Vector3(x, y, box.trans.parent.position.z);
		boxBurst.transform.position = box.trans.parent.position;
		boxBurst.Emit();

		// The full scale is set first so the collider and origScale get the final size; the box is
		// then flattened so update can grow it back.
		box.trans.localScale = new Vector3(xScale, 1f, zScale);
		box.origScale = box.trans.localScale;

		coll.resetExtents(getExtents(box));

		box.trans.localScale = new Vector3(0, 1f, 0);
		box.bounceInx = 0;

		newWorldText(beanboy.bodybone.transform.position.y + 0.25f);
	}

	// Come up with a new point for a game object to reflect off/spin around
	public static void newStep(collider touchColl)
	{
		newStep(touchColl, true);
	}
	public static void newStep(collider touchColl, bool canMove)
	{
		// Touching collider we arleady touched
		if (touchColl == touchingColl || touchColl == game.leftTower || touchColl == game.rightTower) {
			return;
		}

		// Hit ground - kill player
		if (touchColl == game.ground) {
			// On the ground the score drops to zero and every box and collider is cleared, then
			// the code still goes on to place a new step.
			game.setScore(0);
			game.canScore = false;
			for (int i=0; i<boxes.Count; ++i) {
				boxes[i].go.SetActive(false);
				boxes[i].moving = false;
				colls[i].resetExtents(new Vector4(0, -10000f, 0, -10000f));
			}
		}

		// Touched collider is new one
		touchingColl = touchColl;

		// Pop oldest collider - will be the one closest below us
		collider coll = colls[0];
		// Both lists rotate together, so the pairing that update relies on holds.
		colls.RemoveAt(0);
		colls.Add(coll);

		// Pop oldest box and move it up to the next position
		gameAsset box = boxes[0];
		genStep(coll, box, -100, -100);

		if (!canMove) {
			box.moving = false;
		}

		boxes.RemoveAt(0);
		boxes.Add(box);

		// Spawn some stars
		stars.addStars(coll);
	}

	public static void update()
	{
		// At 60 fps each frame keeps about 58% of the scale, so a scale of 1 falls below 0.01 and
		// hides after about nine frames.
		scaleBox.trans.localScale = Vector3.Lerp(scaleBox.trans.localScale, new Vector3(0, 1f, 0), Time.deltaTime * 25f);
		if (scaleBox.trans.localScale.x < 0.01) {
			scaleBox.go.SetActive(false);
		}

		for (int i=0; i<boxes.Count; ++i) {
			if (boxes[i].go.activeSelf) {
				// Advances one curve entry per frame, so the pop-in takes 15 frames whatever the
				// frame rate and ends at origScale.
				if (boxes[i].bounceInx < bounceIn.Length) {
					boxes[i].trans.localScale = new Vector3(boxes[i].origScale.x * bounceIn[boxes[i].bounceInx], 1, boxes[i].origScale.z * bounceIn[boxes[i].bounceInx]);
					boxes[i].bounceInx++;
				}
				if (boxes[i].moving) {
					Vector3 pos = boxes[i].trans.parent.position;
					// Direction -1 adds speed and stops at xMin, direction 1 subtracts and stops
					// at xMax; on reaching the limit the box is clamped there and reverses.
					if (boxes[i].moveDirection == -1) {
						pos.x += boxes[i].moveSpeed;
						if (pos.x > boxes[i].xMin) {
							pos.x = boxes[i].xMin;
							boxes[i].moveDirection *= -1;
						}
					} else if (boxes[i].moveDirection == 1) {
						pos.x -= boxes[i].moveSpeed;
						if (pos.x < boxes[i].xMax) {
							pos.x = boxes[i].xMax;
							boxes[i].moveDirection *= -1;
						}
					}

					boxes[i].trans.parent.position = pos;
					colls[i].resetExtents(getExtents(boxes[i]));
				}
			}
		}
	}

	// Show debug bounds for boxes
	public static void draw2D()
	{
		for (int i=0; i<colls.Count; ++i) {
			colls[i].draw();
		}
	}
}
