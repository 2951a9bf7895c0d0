using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mirrors the Touch fields so the mouse and keyboard can feed the same GUI hit test as real
/// touches.
/// </summary>
internal class PcTouch
{
	public int fingerId;
	public Vector2 position;
	public TouchPhase phase;
}

public class InputController : MonoBehaviour
{
	public static int freeTouchIndex = -1;
	public static int mouseX;
	public static int mouseY;
	public static bool bGuiHit;
	public static Vector2 hitPos;
	
	
	bool bRunningOnDevice;

	List<PcTouch> pcTouches;
	public static TouchPhase touchPhase;

	GUILayer guiLayer;
	
	
	void Awake()
	{
		mouseX = 0;
		mouseY = 0;
		bGuiHit = false;
		hitPos = Vector2.zero;
		freeTouchIndex = -1;
		
		touchPhase = TouchPhase.Canceled;
	
	}

	void Start()
	{
		pcTouches = new List<PcTouch>();

		// Only iPhone takes the real-touch path. Every other platform, including Android, emulates
		// touches from the mouse and keys.
		bRunningOnDevice = (Application.platform == RuntimePlatform.IPhonePlayer) ? true : false;

		// Needs a camera tagged MainCamera at Start, or this throws. A missing GUILayer only
		// disables GUI hit testing.
		guiLayer = Camera.main.gameObject.GetComponent<GUILayer>();
	}
	
	void Update()
	{
		if(bRunningOnDevice == false)
		{
			//we are running on a pc
			//mouse simulating touches =================== Start
			int pcTouchIndex = -1;
			int pcRightTouchIndex = -1;
			Vector2 lastLeftPcTouchPositon = Vector2.zero;

			//see what modified touches we have from last frame
			for(int i = 0; i < pcTouches.Count; i ++)
			{
				PcTouch touch = pcTouches[i];

				// Only live phases carry over. An Ended touch from last frame is dropped, so the
				// next press starts as Began.
				if((touch.phase == TouchPhase.Began) || (touch.phase == TouchPhase.Moved) || (touch.phase == TouchPhase.Stationary))
				{
					//process left touch
					if(touch.fingerId == 0)
					{
						pcTouchIndex = i;
						lastLeftPcTouchPositon = touch.position;
					}
					//process right touch
					else if(touch.fingerId == 1)
					{
						pcRightTouchIndex = i;
					}
				}
			}

			// The list is rebuilt every frame and holds at most one touch per finger id.
			pcTouches.Clear();

			//process left finger
			if(Input.GetMouseButton(0))
			{
				PcTouch touch = new PcTouch();
				touch.position = Input.mousePosition;
				touch.fingerId = 0;

				if(pcTouchIndex == -1)
					touch.phase = TouchPhase.Began;
				else
				{
					Vector2 diffPos = lastLeftPcTouchPositon - touch.position;

					if(diffPos.sqrMagnitude != 0)
						touch.phase = TouchPhase.Moved;
					else
						touch.phase = TouchPhase.Stationary;
				}

				pcTouches.Add(touch);
			}
			else if(pcTouchIndex != -1)
			{
				PcTouch touch = new PcTouch();
				touch.position = Input.mousePosition;
				touch.fingerId = 0;
				touch.phase = TouchPhase.Ended;

				pcTouches.Add(touch);
			}
			
			
			// Any nonzero axis acts as a second finger fixed at 10% of the screen, for example
			// (192,108) on 1920x1080. Its position never follows the axis, and its phase goes
			// Began then Moved, never Stationary.
			float fVert = Input.GetAxis("Vertical");
			float fHor = Input.GetAxis("Horizontal");

			//process right finger
			if(fHor != 0 || fVert != 0)
			{
				PcTouch touch = new PcTouch();
				touch.fingerId = 1;

				Vector2 pos = Vector2.zero;

				if(pcRightTouchIndex == -1)
				{
					touch.phase = TouchPhase.Began;

					pos = new Vector2(0.1f * Screen.width, 0.1f * Screen.height);
				}
				else
				{
					touch.phase = TouchPhase.Moved;

					pos = new Vector2(0.1f * Screen.width, 0.1f * Screen.height);

				}

				touch.position = pos;

				pcTouches.Add(touch);
			}
			else if(pcRightTouchIndex != -1)
			{
				PcTouch touch = new PcTouch();
				touch.position = Vector2.zero;
				touch.fingerId = 1;
				touch.phase = TouchPhase.Ended;

				pcTouches.Add(touch);
			}

			
			//================================================================== End
			
			//we have to process atleast 1 touch
			//so that the other finger gui interactions can be ruled out
			PcTouch[] touches = pcTouches.ToArray();

			// Only the first touch is examined. On PC that is the mouse finger when it is down,
			// since it is added first.
			freeTouchIndex = -1;
			bGuiHit = false;
			
			//we find out if atleast 1 touch hit gui or not
			//gui always has priority for any touch
			for(int i = 0; i < Mathf.Min(1, touches.Length); i ++)
			{
				if(null != guiLayer && null != guiLayer.HitTest(touches[i].position))
				{
					//store hit pos
					if(touches[i].phase == TouchPhase.Began)
					{
						// bGuiHit is true only on the Began frame of a GUI touch, while hitPos and
						// touchPhase follow every phase.
						bGuiHit = true;
					}
					
					hitPos = touches[i].position;
					
					touchPhase = touches[i].phase;
				}
				else
				{
					freeTouchIndex = i;
				}
			}
			
			//process a non gui touch
			//either there is no gui or no touch hit any gui element
			if(freeTouchIndex > -1)
			{
				// These are truncated to whole pixels and keep their last values while no free
				// touch exists.
				mouseX = (int)touches[freeTouchIndex].position.x;
				mouseY = (int)touches[freeTouchIndex].position.y;
				
				touchPhase = touches[freeTouchIndex].phase;
			}
		}
		else
		{
			//we are running on device
			
			Touch[] touches = Input.touches;
			
			// Same rules as the PC path, applied to Input.touches. Only touches[0] can set the
			// free touch or the GUI hit.
			freeTouchIndex = -1;
			bGuiHit = false;
			
			//we find out if atleast 1 touch hit gui or not
			//gui always has priority for any touch
			for(int i = 0; i < Mathf.Min(1, touches.Length); i ++)
			{
				if(null != guiLayer && null != guiLayer.HitTest(touches[i].position))
				{
					//store hit pos
					if(touches[i].phase == TouchPhase.Began)
					{
						bGuiHit = true;
					}
					
					hitPos = touches[i].position;
					
					touchPhase = touches[i].phase;
				}
				else
				{
					freeTouchIndex = i;
				}
			}
			
			//process a non gui touch
			//either there is no gui or no touch hit any gui element
			if(freeTouchIndex > -1)
			{
				mouseX = (int)touches[freeTouchIndex].position.x;
				mouseY = (int)touches[freeTouchIndex].position.y;
				
				touchPhase = touches[freeTouchIndex].phase;
			}
		}
	}
}
