/*
 * Wraps a GameObject with cached component references, any of which may be null, plus the starting
 * position, scale, mesh and bounds size taken at construction. bounce scales from origScale
 * through a caller-supplied table. moveDirection and moveSpeed default to -1 and 0.005.
 */
using UnityEngine;

public class gameAsset {
	
	public GameObject go;
	
	public Transform trans;
	
	public MeshRenderer MR;
	public MeshFilter MF;
	
	public Rigidbody rb;
	
	public SphereCollider sphereColl;
	public BoxCollider boxColl;
	
	public Animation animation;
	
	public Mesh origMesh;
	
	public SkinnedMeshRenderer SMR;
	
	public TextMesh textMesh;
	
	public Vector3 origPos;
	public Vector3 origScale;
	
	public int bounceInx;

	public float height;
	public float width;
	
	public float xMin;
	public float xMax;
	
	public bool moving;
	public int moveDirection = -1;
	public float moveSpeed = .005f;

	public gameAsset(GameObject _go)
	{
		
		go = _go;
		
		trans = _go.transform;
		
		MR = _go.GetComponent<MeshRenderer>();
		MF = _go.GetComponent<MeshFilter>();
		
		rb = _go.GetComponent<Rigidbody>();
		
		sphereColl = _go.GetComponent<SphereCollider>();
		boxColl = _go.GetComponent<BoxCollider>();
		
		animation = _go.GetComponent<Animation>();
		
		textMesh = _go.GetComponent<TextMesh>();
		
		SMR = _go.GetComponent<SkinnedMeshRenderer>();
		
		setWidthHeight();
		
		if (MR != null && MF != null) {
			origMesh = MF.sharedMesh;
		}
	
		origScale = trans.localScale;
		
		origPos = trans.position;
		
	}
	
	public void setWidthHeight()
	{
		
		// Sizes come from world-space renderer bounds, preferring the mesh renderer; with neither
		// they stay 0.
		if (MR != null) {
		
			height = (MR.bounds.max.y-MR.bounds.min.y);
			width = (MR.bounds.max.x-MR.bounds.min.x);
		
		} else if (SMR != null) {
			
			height = (SMR.bounds.max.y-SMR.bounds.min.y);
			width = (SMR.bounds.max.x-SMR.bounds.min.x);
			
		}
		
	}
	
	public void bounce(float[] arr)
	{
		
		// A negative or finished index does not advance, so a bounce must restart at 0; bounceInx
		// defaults to 0, so the first calls play at once.
		if (bounceInx >= 0 && bounceInx < arr.Length) {
			trans.localScale = origScale*arr[bounceInx];
			bounceInx++;
		}

	}

}
