/*
 * Shared opaque colours from 0–1 floats, used for popup text: red for errors, orange for success.
 */
using UnityEngine;

public class colors{

	public static Color orange = new Color( 1.0f, 150.0f/255,  15.0f/255, 1 ); 
	public static Color red = new Color( 230.0f/255,  100.0f/255,  100.0f/255, 1 );
	public static Color green = new Color( 75.0f/255,  160.0f/255,  85.0f/255, 1 );


}
