/*
 * Keeps the static list of colliders and runs each query over it in list order. checkCollisions
 * resumes from startInx so a caller can loop to gather successive push vectors. checkLedges takes
 * the first ledge, cancels it when any collider also reports ground, and records the result on
 * beanboy.ledge. collID is a shared counter that checkLedges bumps to mark the chosen ledge and
 * collider.checkCollision bumps on each contact.
 */
using UnityEngine;
using System.Collections.Generic;

public class collisions : MonoBehaviour {

	static public int collID = 0;
	static public List<collider> colliders = new List<collider>();
	
	static public collider registerCollider( Vector4 extents )
	{
		
		collider col = new collider(extents);
		
		colliders.Add (col);
		
		return col;
	}
	
	static public void removeCollider( int _id )
	{
		
		for (int i=0; i<colliders.Count; i++) {
			
			// Ids are unique, so stopping at the first match removes at most one collider.
			if (colliders[i].id == _id) {
				colliders.RemoveAt (i);
				break;
			}
		
		}
		
	}
	
	static public Vector4 checkCollisions( ref int startInx, Vector3 pos )
	{
	    
		Vector4 checkVal = Vector4.zero;
		
		int count = 0;
		
		// Returns the first non-zero result and moves startInx past it, e.g. a hit at index 3 sets
		// it to 4; with no hit startInx is unchanged and zero is returned.
		for (int i=startInx; i<colliders.Count; i++) {
		
			Vector4 extents = colliders[i].checkCollision(pos);
			
			if (extents != Vector4.zero) {
				checkVal+=extents;
				count++;
				startInx = i+1;
				return checkVal;
			}
						
		}
		
		return checkVal;
	}

	static public bool touchingGround( Vector3 pos, ref Vector3 groundPos )
	{
	    
		// Stays zero when no collider reports ground.
		groundPos = Vector3.zero;
		
		for (int i=0; i<colliders.Count; i++) {
			
			groundPos = colliders[i].checkGround(pos);
			
			if (groundPos != Vector3.zero) {
				return true;
			}
		}
		
		return false;
	}
	
	static public collider touchingGroundColl( Vector3 pos )
	{
		
		for (int i=0; i<colliders.Count; i++) {
			
			Vector3 check = colliders[i].checkGround(pos);
			
			if (check != Vector3.zero) {
				return colliders[i];
			}
		}
		
		return null;
	}

	static public Vector3 checkLedges(Vector3 pos)
	{
	
		Vector3 ledgeMove = Vector4.zero;
		
		collider ledgeCollider = null;

		bool touching = false;
		
		// check walls first
		for (int i=0; i<colliders.Count; i++) {
			
			Vector3 ledgePoint = colliders[i].checkLedge(pos);
			
			if (ledgePoint != Vector3.zero) {
				
				touching = true;
				ledgeMove = ledgePoint;
				ledgeCollider = colliders[i];
				break;
			}
						
		}
		
		// if were touching a wall, check if we could be touching ground at same time. In which case return zero
		if (touching) {
		
			// Ground anywhere cancels the ledge, so it is not grabbed while standing.
			for (int i=0; i<colliders.Count; i++) {
		
				Vector3 ground = colliders[i].checkGround(pos);
				
				if (ground != Vector3.zero) {
					
					ledgeMove = Vector3.zero;
					break;
				}
				
			}
		}
		
		if (ledgeMove != Vector3.zero) {
			
			// Pre-increment gives the ledge a fresh value that checkLedge skips until
			// checkCollision advances the counter.
			ledgeCollider.collID = ++collID;

			beanboy.ledge = ledgeCollider;
			
		} else {
			
			beanboy.ledge = null;
		
		}
		
		return ledgeMove;
		
	}

	static public bool IsFallingAllTheWayDown()
	{
		
		if (beanboy.boy.trans.parent != null) {
			return false;
		}
		
		if (beanboy.ledge != null) {
			return false;
		}
		
		// Counts as falling all the way only above ten radii and when every collider reports
		// beanboy below it.
		if (beanboy.boy.trans.position.y > beanboy.radius*10) {
			
			bool foundPlatform = false;
			
			for (int i=0; i<colliders.Count; i++) {
				
				if (!colliders[i].beanBoyIsBelow()) {
					foundPlatform = true;
					break;
				}
				
			}
			
			if (!foundPlatform) {
				return true;
			}
			
		}
	
		return false;
	
	}
	
}
