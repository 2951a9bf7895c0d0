/*
 * Scrolls a registered set of transforms up and down when a single finger or the mouse drags over
 * an orthographic view, and keeps them moving after a fast release. Each item's y is stored when
 * it is added, and every move sets the item's y to that stored value minus the shared yOffset,
 * which is clamped between minY and 0. When several ScreenScroller boxes lie under the pointer,
 * only the one with the lowest transform z responds. Start must run before Update, because Update
 * relies on orthoCam and boxColl.
 */
using UnityEngine;

public class ScreenScroller : MonoBehaviour
{
	public float yOffset;
	public float minY;
	public Rect scrollArea = new Rect();
	private Camera orthoCam;
	int lastY;
	int touchStartY;
	float touchStartTime;
	float touchSpeed;
	int scrollDir;
	BoxCollider boxColl;
	System.Collections.Generic.List<Transform> listItems = new System.Collections.Generic.List<Transform>();
	System.Collections.Generic.List<float> listInitPos = new System.Collections.Generic.List<float>();

	// Use this for initialization
	void Awake ()
	{
		boxColl = collider as BoxCollider;
	}
	void Start ()
	{
		orthoCam = Camera.main;
		Camera[] arrCams = FindObjectsOfType(typeof(Camera)) as Camera[];
		foreach (Camera camItem in arrCams) {
			if (camItem.isOrthoGraphic) {
				orthoCam = camItem;
				break;
			}
		}
		if(null == boxColl)
		{
			// Half the visible width in world units, since orthographicSize is half the height.
			// For example, 1280x720 with size 5 gives about 8.89.
			var screenxSize = (Screen.width * orthoCam.orthographicSize) / Screen.height;

			scrollArea = new Rect(-screenxSize, -orthoCam.orthographicSize, screenxSize * 2, orthoCam.orthographicSize * 2);

			boxColl = gameObject.AddComponent<BoxCollider>();
			// The box sits 50 units further along z than this object. The raycast in Update
			// reaches only 100 units past the near clip plane.
			boxColl.center = new Vector3(scrollArea.center.x, scrollArea.center.y, 50+transform.position.z);
			// The near-zero depth makes a flat panel that covers the whole visible area.
			boxColl.size = new Vector3(scrollArea.width, scrollArea.height, 0.00001f);
		}
		else
		{
			boxColl = collider as BoxCollider;
		}
		boxColl.isTrigger = true;
	}
	void OnEnable()
	{
		yOffset = 0;
		// Resetting lastY stops the first drag after re-enabling from jumping by a stale delta.
		lastY = InputController.mouseY;
	}
	/// <summary>
	/// The item's current y becomes its base. If it is added while yOffset is not 0, it jumps by
	/// -yOffset on the next scroll.
	/// </summary>
	public void AddScrollingItem(Transform trItem)
	{
		listItems.Add(trItem);
		listInitPos.Add(trItem.position.y);
	}
	/// <summary>
	/// Shifts only the stored base, so the change lasts through scrolling. The transform moves on
	/// the next scroll step, and nothing happens for an unregistered item.
	/// </summary>
	public void ChangeScrollingItemPosY(Transform trItem, float yChange)
	{
		int index = 0;
		foreach (Transform trItemTmp in listItems) {
			if(trItemTmp == trItem)
			{
				listInitPos[index] = listInitPos[index] + yChange;
				break;
			}
			index++;
		}
	}
	public void ClearItem(Transform trItem)
	{
		// Both lists are index-aligned, so the item and its base are removed together.
		for (int i = 0; i < listItems.Count; i++) {
			if(listItems[i] == trItem)
			{
				listItems.RemoveAt(i);
				listInitPos.RemoveAt(i);
				break;
			}
		}
	}
	void Update ()
	{
		// Two or more touches skip the drag handling, but the momentum below still runs.
		if(Input.touchCount < 2)
		{
			var screenPoint = orthoCam.ScreenToWorldPoint(new Vector3(InputController.mouseX, InputController.mouseY, orthoCam.nearClipPlane));
			RaycastHit[] arrHits = Physics.RaycastAll(screenPoint, orthoCam.transform.forward, 100);
			float distBoxFront = 100;
			BoxCollider nearestBoxColl = null;
			for (int i = 0; i < arrHits.Length; i++) {
				ScreenScroller scrScrollerTmp = arrHits[i].collider.GetComponent<ScreenScroller>();
				if(null != scrScrollerTmp)
				{
					// distBoxFront starts at 100, so scrollers at z 100 or more are never picked.
					if(scrScrollerTmp.transform.position.z < distBoxFront)
					{
						distBoxFront = scrScrollerTmp.transform.position.z;
						nearestBoxColl = arrHits[i].collider as BoxCollider;
					}
				}
			}
			if(nearestBoxColl == boxColl)
			{
				if(InputController.touchPhase == TouchPhase.Moved)
				{
					// Maps pixels to 10 units per full screen height. For example, a 72 px drag on
					// a 720 px screen gives 1.0, and dragging up lowers yOffset, which raises the
					// items.
					float deltaY = (InputController.mouseY - lastY) * 10f / Screen.height;
					yOffset = Mathf.Clamp(yOffset - deltaY, minY, 0);
					for (int i = 0; i < listItems.Count; i++) {
						Transform trItemTmp = listItems[i];
						if(null != trItemTmp)
						{
							Vector3 posTmp = trItemTmp.position;
							posTmp.y = listInitPos[i] - yOffset;
							trItemTmp.position = posTmp;
						}
					}
					int prevScrollDir = scrollDir;
					scrollDir = InputController.mouseY - touchStartY;
					// A product of 0 or less means this is the first move or the direction
					// reversed. Restarting the swipe window here makes the release speed measure
					// only the last stretch in one direction.
					if((scrollDir * prevScrollDir) <= 0)
					{
						touchStartY = InputController.mouseY;
						touchStartTime = Time.time;
					}
				}
				else if(InputController.touchPhase == TouchPhase.Began)
				{
					scrollDir = 0;
					touchStartY = InputController.mouseY;
					touchStartTime = Time.time;
					touchSpeed = 0;
				}
				else if(InputController.touchPhase == TouchPhase.Ended && touchStartTime > 0)
				{
					// Pixels per second since the last direction change.
					float swipeSpeed = (InputController.mouseY - touchStartY)/(Time.time - touchStartTime);
					if(Mathf.Abs(swipeSpeed) > 500)
					{
						// Only the part above 500 px/s counts, scaled by 1/1000 and clamped to ±1.
						// For example, -1100 px/s gives -0.6.
						touchSpeed = Mathf.Clamp((Mathf.Abs(swipeSpeed) - 500) * (swipeSpeed < 0 ? -1 : 1)/1000, -1, 1);
					}
					// Zeroing touchStartTime makes a repeated Ended phase skip the fling.
					touchStartTime = 0;
				}
			}
		}
		lastY = InputController.mouseY;
		if(touchSpeed != 0)
		{
			float touchSpeedPrev = touchSpeed;
			float deltaTimeTmp = Time.deltaTime;
			// Momentum shrinks by the frame time each frame, so a speed of 0.6 fades out in about
			// 0.6 s.
			if(touchSpeed > 0)
			{
				touchSpeed -= deltaTimeTmp;
			}
			else if(touchSpeed < 0)
			{
				touchSpeed += deltaTimeTmp;
			}
			// Momentum stops when a step would not reduce its size, meaning it would overshoot
			// zero, or when the frame time is under 0.0001 s.
			if(deltaTimeTmp >= 0.0001f && Mathf.Abs(touchSpeedPrev) > Mathf.Abs(touchSpeed))
			{
				yOffset = Mathf.Clamp(yOffset - touchSpeed, minY, 0);
				for (int i = 0; i < listItems.Count; i++) {
					Transform trItemTmp = listItems[i];
					if(null != trItemTmp)
					{
						Vector3 posTmp = trItemTmp.position;
						posTmp.y = listInitPos[i] - yOffset;
						trItemTmp.position = posTmp;
					}
				}
			}
			else
			{
				touchSpeed = 0;
			}
		}
	}
}
