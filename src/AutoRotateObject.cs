/*
 * Spins its object each frame by speed, in degrees per second.
 */
using UnityEngine;

public class AutoRotateObject : MonoBehaviour
{
	public Vector3 speed = new Vector3(0, 90, 45);

	void Update()
	{
		transform.Rotate(speed * Time.deltaTime);
	}
}
