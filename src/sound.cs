/*
 * Plays the game's sound effects through a pool of one-shot sources plus five looping sources
 * created in Awake. The looping sources start playing silent, and update, called each frame, fades
 * the rocket loops by game state and fades the stretch loop out unless dostretch ran since the
 * previous update. One-shot clips go through playSound, which reuses pool sources in turn.
 * playSound, dostretch, unstretch and update each return early when saveData.data.soundEnabled is
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

public class sound : MonoBehaviour {
	public static sound thisScript;
	
	public AudioClip[] boings;
	public AudioClip[] flare_boings;
	public AudioClip[] springs;
	public AudioClip[] whips;
	public AudioClip[] slaps;
	public AudioClip[] hardSteps;
	public AudioClip[] squishSteps;
	public AudioClip[] pokes;
	public AudioClip rocket_blast_01;
	public AudioClip rocket_blast_02;
	public AudioClip rocket_exhaust;
	public AudioClip bubblePop;
	public AudioClip ledgeGrab;
	public AudioClip bell;
	public AudioClip bellSpecial;
	
	public AudioClip whistle_loop;
	public AudioClip stretch_loop;
	public AudioClip wind_loop;
	public AudioClip rocket_exhaust_loop_clip;
	
	public AudioClip rocket_whistle_loop_clip;
	
	public static AudioSource whistle;
	public static AudioSource stretch;
	public static AudioSource rocket_exhaust_loop;
	
	public static AudioSource rocket_whistle_loop;
	public static AudioSource wind;
	
	/// <summary>
	/// Round-robin pool: the 31st sound reuses the first source, cutting it off if it is still
	/// playing.
	/// </summary>
	public static List<AudioSource> pool;
	public static int poolInx = 0;
	
	public static float randRocketPitch = 1f;
	
	public static float lastStepSound = 0f;
	
	
	public static float whistleStart;

	public static bool stretchThisFrame = false;
	
	public void Awake() {
		thisScript = this;
		whistle = new GameObject("_sound_whistle").AddComponent<AudioSource>();
		whistle.transform.parent = thisScript.transform;
		whistle.clip = whistle_loop;
		whistle.Play();
		whistle.loop = true;
		// The loops keep playing from startup at volume 0, and later code fades their volume and
		// pitch.
		whistle.volume = 0f;
		whistle.pitch = 1.25f;

		wind = new GameObject("_sound_wind").AddComponent<AudioSource>();
		wind.transform.parent = thisScript.transform;
		wind.clip = wind_loop;
		wind.loop = true;
		wind.Play();
		wind.loop = true;
		wind.volume = 0f;
		wind.pitch = 0.85f;
		
		rocket_whistle_loop = new GameObject("_sound_rocket_whistle").AddComponent<AudioSource>();
		rocket_whistle_loop.transform.parent = thisScript.transform;
		rocket_whistle_loop.clip = rocket_whistle_loop_clip;
		rocket_whistle_loop.volume = 0f;
		rocket_whistle_loop.Play();
		rocket_whistle_loop.loop = true;

		rocket_exhaust_loop = new GameObject("_sound_rocket_exhaust").AddComponent<AudioSource>();
		rocket_exhaust_loop.transform.parent = thisScript.transform;
		rocket_exhaust_loop.clip = rocket_exhaust_loop_clip;
		rocket_exhaust_loop.volume = 0f;
		rocket_exhaust_loop.Play();
		rocket_exhaust_loop.loop = true;

		stretch = new GameObject("_sound_stretch").AddComponent<AudioSource>();
		stretch.transform.parent = thisScript.transform;
		stretch.clip = stretch_loop;
		stretch.loop = true;
		stretch.volume = 0f;
		stretch.Play();

		// pool
		pool = new List<AudioSource>();
		for (int i = 0; i < 30; i++) {
			pool.Add( new GameObject("_sound_pool").AddComponent<AudioSource>() );
			pool[i].loop = false;
			pool[i].playOnAwake = false;
		}
	}
	
	public static void setup() {
		
	}
	
	public static void playSound(AudioClip clip, float vol, float pitch) {
		if (saveData.data.soundEnabled == false) {
			return;	
		}
		pool[poolInx].clip = clip;
		pool[poolInx].volume = vol;
		pool[poolInx].pitch = pitch;
		pool[poolInx].Play();
		
		poolInx++;
		if (poolInx >= pool.Count) {
			poolInx = 0;	
		}
	}
	
	public static void playRandSound(AudioClip[] clips, float vol, float pitch) {
		// Random.Range with ints excludes the upper bound, so any index of clips can be picked;
		// clips must not be empty.
		playSound(clips[Random.Range(0, clips.Length)], vol,pitch);
	}

	public static void playStepSound(float volMult, float pitchMult) {
		float smoothRand = 3.25f;
		// With smoothRand at 3.25, the hard step plays at 0.75–1.25 * 1.625 * pitchMult and the
		// squish at twice that pitch.
		playRandSound(thisScript.hardSteps, (0.5f*volMult), Random.Range(0.75f, 1.25f) * (0.5f)*smoothRand* pitchMult);
		playRandSound(thisScript.squishSteps, (0.1f*volMult), Random.Range(0.75f, 1.25f) *smoothRand* pitchMult);
	}
	
	public static void playStepSound() {
		// Steps closer than 0.03 s apart are dropped so overlapping footfalls don't stack.
		if ((Time.time - lastStepSound) < 0.03) {
			return;	
		}
		lastStepSound = Time.time;
		if (beanboy.velocity.magnitude > 0.01) {
			
			// Speed is normalized against 35% of game.maxMag and squared. At half that speed, norm
			// is 0.25, giving pitch 4.375 and squish volume 0.044, so faster steps sound lower and
			// louder.
			float norm = Mathf.Min(1f, beanboy.velocity.magnitude/(game.maxMag*0.35f));
			norm = Mathf.Pow(norm,2);
			
			float pitch = (Mathf.Lerp(5f, 2.5f, norm));
			float vol = (Mathf.Lerp(0.025f, 0.1f, norm));

			playRandSound(thisScript.hardSteps, (0.5f), Random.Range(0.75f, 1.25f) * pitch*(0.5f));
			playRandSound(thisScript.squishSteps, vol, Random.Range(0.75f, 1.25f) * pitch);
		}
	}
	
	public static void playMenuOpen() {
		playSound(thisScript.whips[0], 0.6f, Random.Range(1.25f, 1.4f));
	}
	
	public static void playMenuClose() {
		playSound(thisScript.whips[0], 0.5f, Random.Range(1.1f, 1.25f));
	}
	
	public static void dostretch(float mag) {
		if (saveData.data.soundEnabled == false) {
			return;	
		}
		// Sets the flag that update reads, so dostretch must be called every frame, before update,
		// for the stretch sound to hold.
		stretchThisFrame = true;
		// The targets rise from volume 0.2 to 1 and fall from pitch 1.35 to 0.85 as mag goes from
		// 0 to game.maxMag; Mathf.Lerp clamps, so a larger mag acts as maxMag.
		stretch.volume = Mathf.Lerp(stretch.volume, Mathf.Lerp(0.2f, 1f, mag/game.maxMag), Time.deltaTime*5f);
		stretch.pitch = Mathf.Lerp(stretch.pitch, Mathf.Lerp(1.35f, 0.85f, mag/game.maxMag), Time.deltaTime*3f);
	}
	
	public static void unstretch() {
		if (saveData.data.soundEnabled == false) {
			return;	
		}
		stretch.volume = Mathf.Lerp(stretch.volume, 0f, Time.deltaTime*15f);
		stretch.pitch = Mathf.Lerp(stretch.pitch, 1.5f, Time.deltaTime*15f);
	}
	
	public static void update() {
		if (saveData.data.soundEnabled == false) {
			return;	
		}
		
		if (game.state == gameState.rocketBoost) {
			// Volume fades in at rate 15 while pitch climbs at rate 0.5, so the rocket is heard at
			// once and rises in pitch over several seconds.
			rocket_exhaust_loop.volume = Mathf.Lerp(rocket_exhaust_loop.volume, 1f, Time.deltaTime*15f);
			rocket_whistle_loop.volume = Mathf.Lerp(rocket_whistle_loop.volume, .2f, Time.deltaTime*15f);
			
			rocket_exhaust_loop.pitch = Mathf.Lerp(rocket_exhaust_loop.pitch, 2.5f*randRocketPitch, Time.deltaTime*.5f);
			rocket_whistle_loop.pitch = Mathf.Lerp(rocket_whistle_loop.pitch, 3.5f*randRocketPitch, Time.deltaTime*.5f);
		} else {
			rocket_exhaust_loop.volume = Mathf.Lerp(rocket_exhaust_loop.volume, 0f, Time.deltaTime*15f);
			rocket_whistle_loop.volume = Mathf.Lerp(rocket_whistle_loop.volume, 0f, Time.deltaTime*15f);
			
			rocket_exhaust_loop.pitch = Mathf.Lerp(rocket_exhaust_loop.pitch, 0.5f, Time.deltaTime*15f);
			rocket_whistle_loop.pitch = Mathf.Lerp(rocket_whistle_loop.pitch, 0.5f, Time.deltaTime*15f);
		}
		
		if (stretchThisFrame == false) {
			unstretch();
		}
		// Cleared after the check so the next frame starts unstretched unless dostretch runs
		// again.
		stretchThisFrame = false;
	}
}
