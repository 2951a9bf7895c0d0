/*
 * On the first Update only, copies trToFollow's x and y while keeping its own z, then resets the
 * child ArrowPointer; later frames do nothing.
 */
using UnityEngine;

public class PositionFollower : MonoBehaviour
{
	public Transform trToFollow;
	bool positionSet = false;
	//---------------------------------------------
	void Start()
	{
	
	}
	//---------------------------------------------
	void Update()
	{
		if(!positionSet)
		{
			positionSet = true;
			Vector3 newPos = transform.position;
			newPos.x = trToFollow.position.x;
			newPos.y = trToFollow.position.y;
			transform.position = newPos;

			GetComponentInChildren<ArrowPointer>().Reset();
		}
	}
	//---------------------------------------------
}
