/*
 * Stretches the GUI and menu roots horizontally to match the screen's aspect, using a 2:3
 * width:height screen as the base. With 480x800, xRatio is 0.6 / 0.667 = 0.9, so each root's x
 * scale becomes about 1.11.
 */
using UnityEngine;

public class resolution {
	public static float xRatio;

	public static void setup() {
		xRatio = (float)Screen.width / (float)Screen.height / (2f/3f);

		
		Vector3 v3;
		
		GameObject go = GameObject.Find("_GUI_right");
		v3 = go.transform.localScale;
		v3.x = 1f / xRatio;
		go.transform.localScale = v3;

		go = GameObject.Find("_GUI_left");
		v3 = go.transform.localScale;
		v3.x = 1f / xRatio;
		go.transform.localScale = v3;

		go = GameObject.Find("_GUI_center");
		v3 = go.transform.localScale;
		v3.x = 1f / xRatio;
		go.transform.localScale = v3;

		go = GameObject.Find("__menu");
		v3 = go.transform.localScale;
		v3.x = 1f / xRatio;
		go.transform.localScale = v3;
		// This multiplies in place, so calling setup twice would scale startX twice.
		menuItem.startX *= xRatio;
		
	}
}
