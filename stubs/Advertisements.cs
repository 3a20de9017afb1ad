/*
 * Stand-in for the engine's rewarded-video service (UnityEngine.Advertisements). Supported, and
 * ready once initialised; Show prints a line and reports the video watched to the end (Finished).
 */
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public bool pause;
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		static bool initialized;

		public static bool isSupported { get { return true; } }
		public static bool allowPrecache { get; set; }

		public static void Initialize (string gameId, bool testMode) {
			initialized = true;
		}

		public static bool isReady (string zone) {
			return initialized;
		}

		public static void Show (string zone, ShowOptions options) {
			Debug.Log ("ad: rewarded video shown (" + zone + ")");
			if (options != null && options.resultCallback != null) {
				options.resultCallback (ShowResult.Finished);
			}
		}
	}
}
