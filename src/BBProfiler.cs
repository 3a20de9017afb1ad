/*
 * Static paired begin and end sampling calls, each guarded by Debug.isDebugBuild.
 */
using UnityEngine;

public class BBProfiler : MonoBehaviour {
	
	public static void BeginSample( string s ){
		if( Debug.isDebugBuild ){
		}
	}
	
	
	public static void EndSample(){
		if( Debug.isDebugBuild ){
		}
	}
}
