/*
 * Plays a shuffled sequence of music clips through an AudioSource added in Awake. queueNewTrack
 * draws a random index from trackList without replacement and refills the list when it empties;
 * before the first track it excludes index 0. update starts the next track once playback stops
 * after the first 1.5 seconds, otherwise easing pitch and volume back, and silences output while
 * saveData disables music.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class track
{
	public AudioClip clip;
}

public class music : MonoBehaviour {
	
	public track[] musicTracks;
	
	static public music thisScript;
	
	static public AudioSource src;
	
	static public track activeTrack;
	
	static public bool firstTrackPlayed = false;
	
	static public int trackInx = 0;
	
	static public List<int> trackList = new List<int>();
	
	static public float musicVol = .5f;
	
	static public float trackTime = 0;
	
	void Awake()
	{
		
		thisScript = this;
		
		src = gameObject.AddComponent<AudioSource>();
		
		fillTrackList();
		
	}
	
	static public void fillTrackList()
	{
		
		trackList.Clear();
		
		for (int i=0; i<thisScript.musicTracks.Length; i++) {
			trackList.Add(i);
		}
		
	}
	
	static public void queueNewTrack()
	{
		
		if (firstTrackPlayed == false) {
		
			// The first pick excludes track 0, e.g. four tracks give the list 1,2,3.
			trackList.Clear();

			for (int i=1; i<thisScript.musicTracks.Length; i++) {
				trackList.Add(i);
			}
		}
		
		int pickInx = Random.Range(0,trackList.Count);
		activeTrack = thisScript.musicTracks[trackList[pickInx]];
		trackList.RemoveAt(pickInx);
		
		
		if (trackList.Count == 0)
		{
			// Refilling right after the last removal means a new cycle may start with the track
			// just played.
			fillTrackList();
		}
		
		firstTrackPlayed = true;
		
		src.clip = activeTrack.clip;
		src.pitch = 1;
		src.volume = musicVol;
		src.loop = false;
		src.Play();
		
		trackTime = Time.time + src.clip.length;
		
	}
	
	static public void setup()
	{
		
	}

	static public void update()
	{
		
		if (src.isPlaying == false && Time.time > 1.5f) {
			
			queueNewTrack();
			
		} else {
			
			src.pitch = Mathf.Lerp(src.pitch, 1, Time.deltaTime*10);
			// Volume climbs by up to five units per second, capped at musicVol.
			src.volume = Mathf.Min(musicVol, src.volume + Time.deltaTime*5);
			
		}
		
		if (!saveData.data.musicEnabled) {
			src.volume = 0;
		}
		
	}
	
}
