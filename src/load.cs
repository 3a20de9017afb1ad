/*
 * On awake, logs, calls ads.loadInterstitial, then loads the beanboy_01 scene.
 */
using UnityEngine;

public class load : MonoBehaviour {

	void Awake () 
	{
		
		Debug.Log ("loading beanboy....");
		
		ads.loadInterstitial();
		
		Application.LoadLevel("beanboy_01");
		
	}

}
