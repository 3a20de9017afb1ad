/*
 * Models an axis-aligned rectangle used in beanboy's collision checks, padded on every side by
 * beanboy.radius so tests can treat beanboy as a point. checkCollision returns a push vector plus
 * contact point, checkLedge looks for a top corner within reach and records the grab on beanboy,
 * and checkGround looks for a surface just below. game.leftTower, game.rightTower and game.ground
 * get special half-plane rules instead of the rectangle test. Each instance takes an increasing id
 * from the static ID counter. collID ties it to collisions.collID so a ledge just grabbed is
 * skipped.
 */
using UnityEngine;
using System.Collections.Generic;

public class collider {

	public float ignoreTime = 0;
	
	/// <summary>
	/// x and y are the left and bottom, z and w the right and top, after padding by resetExtents.
	/// </summary>
	public Vector4 extents;
	
	/// <summary>
	/// Incremented per construction, so the first collider gets id 1 and ids never repeat.
	/// </summary>
	static public int ID = 0;
	public int id;
	
	public bool roomOnLeft;
	public bool roomOnRight;
	
	public gameAsset box = null;
	
	/// <summary>
	/// Set by collisions.checkLedges when this ledge is chosen; checkLedge returns nothing while it
	/// matches collisions.collID.
	/// </summary>
	public int collID = -1;
	
	public List<ParticleData> particles = new List<ParticleData>();

	public collider( Vector4 _extents )
	{
		
		ID++;
		id = ID;
		
		resetExtents(_extents);
		
	}

	public void draw()
	{
		
	}
	
	public void resetExtents( Vector4 _extents )
	{
		
		// Padding with radius 0.1 turns bounds (0,0)-(1,1) into (-0.1,-0.1)-(1.1,1.1).
		extents = _extents;
		
		float dist = beanboy.radius;
		
		extents.x -= dist;
		extents.y -= dist;
		
		extents.z += dist;
		extents.w += dist;
		
	}
	
	public float clamp(float x, float lower, float upper)
	{
		
		return Mathf.Max(lower, Mathf.Min(upper, x));
	
	}
	
	public Vector2 getNearestPointInPerimeter(float left, float top, float width, float height, float x, float y)
	{
		
		// top is the upper edge and height extends downward from it.
		float bottom = top - height;
		float right = left + width;
		
		x = clamp (x, left, right);
		y = clamp (y, bottom, top);
		
		float dx0 = Mathf.Abs(x-left);
		float dx1 = Mathf.Abs(x-right);
		
		float dy0 = Mathf.Abs(y-bottom);
		float dy1 = Mathf.Abs(y-top);
		
		// With no strict minimum, min stays dy0, and the checks below then favour top, bottom,
		// then left; at the centre of a square all four distances tie and the top edge is
		// returned.
		float min = dy0;
		
		if (dx0 < dx1 && dx0 < dy1 && dx0 < dy0) {
			min = dx0;
		} else if (dx1 < dx0 && dx1 < dy1 && dx1 < dy0) {
			min = dx1;
		} else if (dy1 < dx0 && dy1 < dx1 && dy1 < dy0) {
			min = dy1;
		}
		
		if (min == dy1) {
			return new Vector2(x,top);
		} else if (min == dy0) {
			return new Vector2(x,bottom);
		} else if (min == dx0) {
			return new Vector2(left,y);
		} else {
			return new Vector2(right,y);
		}
		
	}
	
	public bool beanBoyIsBelow()
	{
		
		// The towers and ground always count as above beanboy; any other collider counts only when
		// its padded bottom exceeds beanboy's y plus two radii.
		if (this == game.leftTower || this == game.rightTower || this == game.ground) {
			return true;
		}
		
		if (beanboy.boy.trans.position.y + beanboy.radius*2 < extents.y) {
			return true;
		}
		
		return false;
	}
	public Vector4 checkCollision( Vector3 pos )
	{
		
		Vector4 offset = Vector4.zero;
		
		if (this == beanboy.ledgeIgnoreBottom) {
			return offset;
		}
		
		bool isTouching = false;
			
		Vector2 nearestPoint = Vector2.zero;
		
		// The left tower touches any point right of its padded left edge, and the right tower any
		// point left of its padded right edge, snapping x to that edge.
		if (this == game.leftTower) {
		
			if (pos.x > extents.x) {
			
				nearestPoint = new Vector2(extents.x, pos.y);
				isTouching = true;

			}
			
		} else if (this == game.rightTower) {
		
			if (pos.x < extents.z) {
				
				nearestPoint = new Vector2(extents.z, pos.y);
				isTouching = true;

			}
			
		} else if (this == game.ground) {
			
			if (pos.y < extents.w) {

				nearestPoint = new Vector2(pos.x, extents.w);
				isTouching = true;
				

			}
			
		} else if (pos.x > extents.x && pos.x < extents.z && pos.y > extents.y && pos.y < extents.w) {
		
			nearestPoint = getNearestPointInPerimeter( extents.x, extents.w, extents.z-extents.x, extents.w-extents.y, pos.x, pos.y );
			isTouching = true;
		}
		
		if (isTouching) {
			
			Vector2 dir = new Vector2(nearestPoint.x, nearestPoint.y)-new Vector2(pos.x, pos.y);
			
			// Packs the push vector in x,y and the contact point in z,w, e.g. pos (0.5,0.9) inside
			// (0,0)-(1,1) gives (0,0.1,0.5,1).
			offset = new Vector4(dir.x, dir.y, nearestPoint.x, nearestPoint.y);
			
			
			// Advancing the shared counter lets a ledge whose collID matched pass checkLedge
			// again.
			collisions.collID++;
		}
		
		return offset;
		
	}

	/// <summary>
	/// Clips the segment's x range to the rect, evaluates the segment's line at the clipped ends,
	/// then tests that y range against the rect; a nearly vertical segment keeps its endpoint ys,
	/// and touching an edge counts as a hit.
	/// </summary>
	private bool SegmentIntersectRectangle(float a_rectangleMinX, float a_rectangleMinY, float a_rectangleMaxX, float a_rectangleMaxY, float a_p1x, float a_p1y, float a_p2x, float a_p2y)
	{
		//Find min and max X for the segment

		float minX = a_p1x;
		float maxX = a_p2x;

		if(a_p1x > a_p2x)
		{
			minX = a_p2x;
			maxX = a_p1x;
		}

		//Find the intersection of the segment's and rectangle's x-projections

		if(maxX > a_rectangleMaxX)
		{
			maxX = a_rectangleMaxX;
		}

		if(minX < a_rectangleMinX)
		{
			minX = a_rectangleMinX;
		}

		if(minX > maxX) //If their projections do not intersect return false
		{
			return false;
		}

		//Find corresponding min and max Y for min and max X we found before

		float minY = a_p1y;
		float maxY = a_p2y;

		float dx = a_p2x - a_p1x;

		if(Mathf.Abs(dx) > 0.0000001)
		{
			float a = (a_p2y - a_p1y) / dx;
			float b = a_p1y - a * a_p1x;
			minY = a * minX + b;
			maxY = a * maxX + b;
		}

		if(minY > maxY)
		{
			float tmp = maxY;
			maxY = minY;
			minY = tmp;
		}

		//Find the intersection of the segment's and rectangle's y-projections

		if(maxY > a_rectangleMaxY)
		{
			maxY = a_rectangleMaxY;
		}

		if(minY < a_rectangleMinY)
		{
			minY = a_rectangleMinY;
		}

		if(minY > maxY) //If Y-projections do not intersect return false
		{
			return false;
		}

		return true;
	}

	public Vector3 checkLedge( Vector3 pos )
	{
		
		Vector3 ledgePoint = Vector3.zero;
		
		// Skips the ledge most recently chosen by collisions.checkLedges until the shared counter
		// moves on.
		if (collID == collisions.collID) {
			return ledgePoint;
		}
		
		if (this == game.leftTower || this == game.rightTower) {
			return ledgePoint;
		}
		
		float checkDist = .05f;
		float edgeDist = beanboy.radius*2.5f;
		
		checkDist = .04f;
		
		// check if its an edge

		if ( SegmentIntersectRectangle( extents.x, extents.y, extents.z, extents.w, pos.x-checkDist, pos.y, pos.x+checkDist, pos.y ) && extents.w > pos.y && extents.w < pos.y + edgeDist ) {
			
			// Reached when a short horizontal probe through pos hits the padded rect and the
			// padded top lies less than 2.5 radii above pos; within one radius of the right edge
			// picks the right corner facing -1, otherwise the left corner facing 1.
			if (pos.x > extents.z - beanboy.radius) {
			
				// The hang point sits 3.15 radii below the padded top, and the arm point 0.85
				// radii inward and 1.75 up from it.
				ledgePoint = new Vector3(extents.z, extents.w - beanboy.radius*3.15f, beanboy.boy.trans.position.z);
				
			    beanboy.ledgeDir = -1;
				beanboy.ledgeArmPos = ledgePoint + new Vector3(-beanboy.radius*.85f, beanboy.radius*1.75f, 0);
				
			} else {
			
				ledgePoint = new Vector3(extents.x, extents.w - beanboy.radius*3.15f, beanboy.boy.trans.position.z);
				
				beanboy.ledgeDir = 1;
				beanboy.ledgeArmPos = ledgePoint + new Vector3(beanboy.radius*.85f, beanboy.radius*1.75f, 0);
				
			}
			
			if (box != null) {
				// For a collider tied to a box, the arm point is stored relative to the box's
				// position.
				beanboy.ledgeArmPos -= box.trans.position;
			}
			
			beanboy.ledge = this;

			return ledgePoint;
				
		}
		
		
		
		return ledgePoint;
		
	}
	
	public Vector3 checkGround( Vector3 pos )
	{
		
		Vector3 groundPos = Vector3.zero;
		
		float checkDist = beanboy.radius*1.025f;
		
		if (this == game.leftTower || this == game.rightTower) {
			return groundPos;
		}
		
		// A vertical segment from pos down 1.025 radii is tested against the rect narrowed by one
		// radius on each side, which undoes the x padding; a hit snaps y to the padded top.
		if ( SegmentIntersectRectangle( extents.x+beanboy.radius, extents.y, extents.z-beanboy.radius, extents.w, pos.x, pos.y, pos.x, pos.y-checkDist ) ) {
		
			
			groundPos = new Vector3(pos.x, extents.w, pos.z);
		}

		return groundPos;
	}
	
}

public enum ledgeClingState{
	idle,
	moveIn,
	waitForMoveRelease,
	pull,
	releaseFirst,
	jump,
	dead
}
