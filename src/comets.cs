/*
 * Drives a single shooting star through a two-state machine held in static fields; setup finds the
 * emitters and records starting values, and update runs per frame afterwards. In state 0, once the
 * random wait has passed and beanboy is above the satellites' lowest bound outside rocketBoost, it
 * launches from a random side with random speed and gravity. In state 10 it moves, emits and
 * curves down until it passes startX, then waits again.
 */
using UnityEngine;

public class comets : MonoBehaviour {
	
	static public ParticleEmitter comet;
	static public ParticleEmitter cometSparkle;
	
	static public float startX = 1.5f;
	
	static public int state;
	
	static public Vector3 velocity;
	
	static public float origZ;
	
	static public float speed;
	static public float gravMult;
	static public int dir;
	static public float origWVel;
	
	static public float nextCometTime;
	static public float cometTime;
	
	static public float minCometY;
	
	static public void setup()
	{
	
		state = 0;
	
		comet = GameObject.Find("shootingStar").particleEmitter;
		cometSparkle = GameObject.Find("shootingStarSparkle").particleEmitter;
	
		origWVel = comet.worldVelocity.x;
		
		origZ = comet.transform.position.z;
		
		minCometY = GameObject.Find("satellites").renderer.bounds.min.y;
				
	}
	
	static public void update()
	{
		
		// nextCometTime starts at 0, so the first comet can launch as soon as the other conditions
		// hold.
		if (state == 0 && (Time.time - cometTime > nextCometTime)) {
			
			if (beanboy.boy.trans.position.y > minCometY && game.state!=gameState.rocketBoost) {
				
				dir = 1;
				
				if (Random.Range(0,2) == 0) {
					dir = -1;
				}

				velocity = new Vector3(1*dir,Random.Range(-.1f,.35f), 0);
				comet.transform.position = new Vector3(-startX*dir,beanboy.bodybone.transform.position.y + Random.Range(.5f, 1.75f), origZ);
				
				speed = Random.Range(.75f, 2f);
				gravMult = Random.Range(.5f,2f);
				
				state = 10;
				
				// Emission stays off on the launch frame, so no particles trail from the old spot
				// to the new start.
				comet.emit = false;
				cometSparkle.emit = false;
				
				Vector3 vel = comet.worldVelocity;
				vel.x = origWVel*dir;
				comet.worldVelocity = vel;
				
				nextCometTime = Random.Range(10f,30f);

			}
			
		} else if (state == 10) {
			
			comet.transform.position += velocity*.01f*speed;
			
			comet.emit = true;
			cometSparkle.emit = true;
			
			// Gravity scales with speed, e.g. speed 2 and gravMult 1 lower vertical velocity by
			// 0.002 per call.
			velocity += new Vector3(0, -.001f*gravMult, 0)*speed;
			
			if (Mathf.Abs(comet.transform.position.x) > startX+.1f) {
				
				state = 0;
				
				cometTime = Time.time;
			}
			
		}
		
	}
	
}
