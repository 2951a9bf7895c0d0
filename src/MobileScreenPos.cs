using UnityEngine;

public class MobileScreenPos : MonoBehaviour {
	public Vector3 mobileScaleUp;
	public Vector3 posOffset;

	// Use this for initialization
	void Awake () {
		WindowResized ();
	}// Awake
	
	/// <summary>
	/// The offset is added to the current position on every call, while the scale is set outright.
	/// Each call on a mobile screen moves the object by the offset again.
	/// </summary>
	public void WindowResized () {
		if (WindowSizeHandler.GetInstance ().IsMobileScreen ()) {
			transform.localScale = mobileScaleUp;
			Vector3 pos = transform.position;
			pos += posOffset;
			transform.position = pos;
		} // If - not desktop
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}// Function
}
