/*
 * Wraps a GUI GameObject, caching its text, texture and transform along with its starting scale,
 * position and colors. It also builds a tree of child wrappers from the transform hierarchy,
 * tagging children whose names contain hitBox or progress. Items start hidden; set, setChildren
 * and setAll toggle visibility down the tree while skipping the hit box. bounce and scaleBounce
 * step an index through static scale tables once per call, while scaleUp and depleteAlpha ease
 * values each frame. The static touchingItem returns escape when Escape is pressed, otherwise the
 * clicked item in touchingItems whose position lies nearest the mouse.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUIItem {

	public GUIText guiText;
	public Transform transform;
	public Vector3 origScale;
	public Vector3 origPosition;
	public Color origTextColor;
	public Color origTextureColor;
	public GUITexture guiTexture;
	public GUIItem progress = null;
	public GameObject go;
	public bool isEnabled = false;
	public float bounceInx = -1;
	public float scaleInx = -1;
	public float yDrift = 0;
	public GUIItem hitBox = null;

	public List<GUIItem> children = new List<GUIItem>();

	public GUIItem()
	{
		
	}

	/// <summary>
	/// Sentinel with no GameObject or transform, returned by touchingItem when Escape is pressed.
	/// </summary>
	public static GUIItem escape = new GUIItem();
	
	/// <summary>
	/// Multipliers for bounce, indexed by bounceInx and ending at 1 so the item settles at its
	/// original scale; bounce raises each to the power 1.75, so 1.225 becomes about 1.43.
	/// </summary>
	public static float[] bounceVals = new float[]{1.05f,1.125f,1.225f,1.125f,1.035f,.975f,.95f,.985f,1.05f,1.01f,1,1};
	/// <summary>
	/// Multipliers for scaleBounce: starts small at 0.2, overshoots to 1.2, then settles at 1.
	/// </summary>
	public static float[] scaleVals = new float[]{.2f,.7f,1.2f,1f,.92f,.98f,1,1};
	
	/// <summary>
	/// Candidates tested by touchingItem; on equal distance the earlier entry wins, since only a
	/// strictly nearer item replaces the pick.
	/// </summary>
	static public List<GUIItem> touchingItems = new List<GUIItem>();

	public GUIItem( GameObject _go )
	{
		
		go = _go;
		
		guiText = _go.guiText;	
		guiTexture = _go.guiTexture;
		
		transform = _go.transform;
		origScale = transform.localScale;
		origPosition = transform.localPosition;
		
		bounceInx = -1;
		
		if (guiText != null) {
			origTextColor = guiText.color;
		}
		
		if (guiTexture != null) {
			origTextureColor = guiTexture.color;
		}
		
		// Recursion wraps every descendant; a later matching child replaces an earlier hitBox or
		// progress pick, and a name containing both counts only as the hit box.
		foreach (Transform child in transform)
		{
			children.Add(new GUIItem(child.gameObject));
			if (child.gameObject.name.Contains("hitBox")) {
				hitBox = children[children.Count-1];
			} else if (child.gameObject.name.Contains("progress")) {
				progress = children[children.Count-1];
			}
		}
				
		set(false);
		
	}
	
	public GUIItem getChild( string childName )
	{
	
		for (int i=0; i<children.Count; i++) {
		
			if (children[i].go.name == childName) {
				return children[i];
			}
		}
		
		return null;
		
	}
	
	public void setScale( Vector3 scale )
	{
		
		if (transform != null) {
			transform.localScale = scale;
		}
		
	}
	
	public void fixAspect()
	{
		
		Vector3 scale = transform.localScale;
		// Height follows width times the screen aspect, e.g. x 0.1 on 1920x1080 gives y about
		// 0.178; storing it in origScale makes later bounces and resets use the corrected size.
		scale.y = scale.x * ((float)Screen.width/(float)Screen.height);
		transform.localScale = scale;
		
		origScale = scale;
		
	}
	
	public void bounce()
	{
		
		if (transform == null) {
			return;
		}
		
		// A negative index leaves the scale alone but still advances, so -1 reaches 0 after one
		// call; past the table the last applied scale remains while the index keeps counting.
		if (bounceInx < bounceVals.Length && bounceInx >= 0) {
			transform.localScale = origScale*Mathf.Pow(bounceVals[(int)(bounceInx)],1.75f);
		}

		bounceInx+=1;
		
	}

	public void scaleBounce()
	{
		
		
		// Shares the bounceInx counter with bounce but uses the shorter scaleVals table and no
		// exponent.
		if (bounceInx < scaleVals.Length && bounceInx >= 0) {
			transform.localScale = origScale*scaleVals[(int)(bounceInx)];
		}
		
		bounceInx+=1;

	}


	public void setChildren( bool val )
	{
	
		for (int i=0; i<children.Count; i++) {
		
			// The hit box and its own children are left out of the cascade, so their state is
			// never changed here.
			if (children[i] == hitBox) {
				continue;
			}
			
			children[i].set(val);
			children[i].setChildren(val);
		}

	}
	
	public void set( bool val )
	{
		
		isEnabled = val;
		
		if (guiText != null) {
			guiText.enabled = val;
			
			// With a text component, enabling returns here and leaves the texture's state
			// unchanged; disabling falls through and hides the texture too.
			if (val == true )
			{
				return;
			}
		}
				
		if (guiTexture != null) {
			guiTexture.enabled = val;
		}
		
	}

	public void setAll( bool val )
	{
		
		set(val);
		setChildren(val);
		
	}
	
	public void resetColor()
	{
		guiText.color = origTextColor;
		guiTexture.color = origTextureColor;
	}

	public void resetScale()
	{
		transform.localScale = origScale;
	}
	
	public void resetPosition()
	{
		transform.localPosition = origPosition;
	}
	
	public void scaleUp()
	{
		
		float speed = 15.0f;
		
		// Each call closes a frame-rate dependent share of the gap to origScale, e.g. a quarter at
		// 60 fps.
		setScale(Vector3.Lerp(transform.localScale, origScale, Time.deltaTime*speed));	

	}
	
	public bool clicked()
	{
	
		Rect rect;
		
		// Hit testing prefers the hit box's texture rect, then the item's own texture, and falls
		// back to the text rect with a logged message.
		if (hitBox != null) {
			rect = hitBox.guiTexture.GetScreenRect ();
		} else if (guiTexture != null) {
			rect = guiTexture.GetScreenRect ();
		} else {
			rect = guiText.GetScreenRect ();
			Debug.Log("ERROR! Button requires guitexture!");
		}
		
		if (rect.Contains(Input.mousePosition, true))
		{
			return true;
		}
		
		return false;
		
	}
	
	public void fullAlpha()
	{

		Color col = guiText.color;
		col.a = 1;
		guiText.color = col;
		
		for (int i=0; i<children.Count; i++) {
			children[i].fullAlpha();
		}
		
	}

	public void depleteAlpha()
	{
		
		Color col = guiText.color;
		// Each call removes Time.deltaTime*3.5 of the remaining alpha, so the fade slows as it
		// nears zero; children fade the same way.
		col.a = Mathf.Lerp(col.a, 0, Time.deltaTime*3.5f);
		guiText.color = col;
		
		for (int i=0; i<children.Count; i++) {
			children[i].depleteAlpha();
		}
		
	}
	
	static public GUIItem touchingItem()
	{
	
		if (Input.GetKeyDown(KeyCode.Escape)) {
			
			return escape;
		}
	
		float closestDist = 100000000;
		GUIItem closestItem = null;
	
		for (int i=0; i<touchingItems.Count; i++) {
		
			if (touchingItems[i].clicked()) {
			
				// The item's position is read as a viewport point through game.cam, so among
				// overlapping hits the one whose position is closest to the mouse wins.
				float dist = Vector2.Distance(Input.mousePosition, game.cam.ViewportToScreenPoint(touchingItems[i].transform.position));
				
				if (dist < closestDist) {
				
					closestDist = dist;
					closestItem = touchingItems[i];
				
				}
				
			}
					
		}
		
		return closestItem;

	}
	
}
