/*
 * Captures screenshots while the right mouse button is held, at most one per 0.33 s of real time,
 * when doScreenshots is set. Each file is numbered by inx and saved at three times screen
 * resolution.
 */
using UnityEngine;

public class screenshots {
	public static bool doScreenshots = false;
	public static int inx = 0;
	public static int seed = 0;
	
	public static float timePassed = 0f;
	public static float lastTime = 0f;
	
	public static void setup() {
		if (doScreenshots) {
			Debug.Log("WARNING! SCREENSHOT CAPTURE IS ENABLED!");
		}
		if (doScreenshots) {
			Random.seed = (int)(Time.realtimeSinceStartup * 1000000f);			
		}
	}
	
	public static void update() {
		timePassed += Time.realtimeSinceStartup - lastTime;
		lastTime = Time.realtimeSinceStartup;
		if (doScreenshots == true && timePassed > 0.33 && Input.GetMouseButton(1)) {
			Application.CaptureScreenshot("V:\\Projects\\BeanBoy\\Screencaps\\Editor\\capture_"+seed+"_"+inx+".png", 3);
			timePassed = 0f;
			inx++;
		}
	}
}
