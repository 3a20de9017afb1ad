/*
 * Shows one shared on-screen message with an optional spinner and animates it in and out. setup
 * must run first; init resets the message to zero scale in state waitForNoInput, and update,
 * polled each frame, returns true only on the frame the shrunken message is hidden.
 */
using UnityEngine;

public class popups {
	public static GUIItem message;
	public static msgState state;
	public static float initTime;
	public static Vector3 upScale = Vector3.one;
	public static bool waitForUpdate = false;
	public static float msgDisplayTime = 0f;
	
	public static void setup () {
		message = new GUIItem(GameObject.Find ("_GUI_message"));
	}
	
	public static void init(string msg, Color col) {
		init(msg, col, false);
	}
	
	public static void init(string msg, Color col, bool showSpinner) {
		waitForUpdate = showSpinner;
		message.go.SetActive(true);
		message.set(true);
		message.children[0].set(true);
		message.children[0].getChild("_GUI_message_text").set(true);
		message.children[0].getChild("_GUI_message_text").guiText.text = msg;
		message.children[0].getChild("_GUI_message_text").guiText.color = col;
		message.transform.localScale = Vector3.zero;
		
		state = msgState.waitForNoInput;
		initTime = Time.realtimeSinceStartup;
		
		if (showSpinner) {
			message.children[0].getChild("_GUI_message_spinner").set(true);
		} else {
			message.children[0].getChild("_GUI_message_spinner").set(false);
		}
	}
	
	public static bool update() {
		if (state != msgState.exit) {
			// The lerp covers about a third of the remaining distance per frame at 60 fps (0.0167
			// * 20), so the popup eases up to upScale.
			message.transform.localScale = Vector3.Lerp(message.transform.localScale, upScale, Time.deltaTime * 20f);
			message.children[0].getChild("_GUI_message_spinner").guiTexture.texture = game.thisScript.spinningWheel[(int)game.spinningWheelInx];
		}
		if (state == msgState.waitForNoInput) {
			// The 0.75 s delay uses real time, and the state then waits for the mouse to be
			// released, so the click that opened the popup can't also close it.
			if (Time.realtimeSinceStartup - initTime > 0.75f) {
				if (!Input.GetMouseButton(0)) {
					state = msgState.waitForInput;
					msgDisplayTime = Time.time;
				}
			}
		} else if (state == msgState.waitForInput) {
			// While waitForUpdate is true, neither the 5 s timeout (counted in game time from the
			// release) nor a click closes the message; it stays until code outside update changes
			// state or waitForUpdate.
			if (waitForUpdate == false) {
				if (Time.time - msgDisplayTime > 5f) {
					state = msgState.exit;
				}
			}
			if (Input.GetMouseButton(0)) {
				if (waitForUpdate == false) {
					state = msgState.exit;
				}
			}
		} else if (state == msgState.exit) {
			message.children[0].getChild("_GUI_message_spinner").set(false);
			message.transform.localScale = Vector3.Lerp(message.transform.localScale, Vector3.zero, Time.deltaTime * 30f);
			if (message.transform.localScale.x < 0.005f) {
				message.go.SetActive(false);
				return true;
			}
		}
		
		return false;
	} 
}
