/*
 * Part of the ad and billing stand-ins (AdMob.cs, Billing.cs): their answers come on later frames,
 * as a network's or a store's would.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Runs the stand-ins' answers when they fall due, from a hidden kept object made on first use.
class StubRunner : MonoBehaviour {
	static StubRunner runner;
	readonly List<KeyValuePair<float, Action>> pending = new List<KeyValuePair<float, Action>> ();

	internal static void After (float seconds, Action action) {
		if (runner == null) {
			GameObject go = new GameObject ("StubRunner");
			UnityEngine.Object.DontDestroyOnLoad (go);
			runner = go.AddComponent<StubRunner> ();
		}
		runner.pending.Add (new KeyValuePair<float, Action> (Time.time + seconds, action));
	}

	void Update () {
		List<KeyValuePair<float, Action>> due = pending.FindAll (p => p.Key <= Time.time);
		pending.RemoveAll (p => p.Key <= Time.time);
		foreach (KeyValuePair<float, Action> p in due) {
			p.Value ();
		}
	}
}
