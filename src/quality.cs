/*
 * Sets graphics quality at startup: anti-aliasing is turned off, and a low-quality flag gates
 * hiding the cloud and planet-glow renderers.
 */
using UnityEngine;


public class quality : MonoBehaviour {
	public static bool lowQuality = false;

	public static void setup() {
		lowQuality = false;
		QualitySettings.antiAliasing = 0;
		if (lowQuality)
		{
			QualitySettings.antiAliasing = 0;
			GameObject.Find("clouds1").renderer.enabled = false;
			GameObject.Find("clouds2").renderer.enabled = false;
			GameObject.Find("clouds4").renderer.enabled = false;
			GameObject.Find("planets_glow").renderer.enabled = false;
		}
	}
}
