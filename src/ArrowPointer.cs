/*
 * Makes an arrow bob. Reset cancels its tweens, restores the local position saved in Awake, then
 * tweens world Y up and back.
 */
using UnityEngine;

public class ArrowPointer : MonoBehaviour
{
	public float bounce = 0.3f;
	Vector3 startPos;

	void Awake()
	{
		startPos = transform.localPosition;
	}

	public void Reset()
	{
		LeanTween.cancel(gameObject);
		transform.localPosition = startPos;
		LeanTween.moveY(gameObject, transform.position.y + bounce, 0.5f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong().setRepeat(0);
	}
}
