/*
 * Fades in every sprite and sliced sprite under this object on start over fadeDuration seconds,
 * setting their alpha each frame. The coroutine ButtonClicked waits three seconds and then fades
 * them out. Sprites are collected once in Awake, so children added later don't fade.
 */
using UnityEngine;
using System.Collections;

public class FadingPanel : MonoBehaviour
{
	private tk2dSprite[] allSprites;
	private tk2dSlicedSprite[] allSlicedSprites;
	private float fadeVal = 0;
	private int fadeDirection = 0;	//1: fadeIn	-1: fadeOut

	public float fadeDuration = 1.0f;
	
	void Awake()
	{
		allSprites = GetComponentsInChildren<tk2dSprite>();
		allSlicedSprites = GetComponentsInChildren<tk2dSlicedSprite>();
	}

	// Use this for initialization
	void Start () 
	{
		fadeVal = 0;
		UpdateFadeValue ();

		FadeIn ();
	}

	void FadeIn()
	{
		fadeDirection = 1;
	}

	void FadeOut()
	{
		fadeDirection = -1;
	}

	System.Collections.IEnumerator ButtonClicked()
	{
		yield return new WaitForSeconds (3);

		FadeOut ();
	}
	
	void UpdateFadeValue()
	{
		foreach(tk2dSprite s in allSprites)
		{
			Color col = s.color;
			col.a = fadeVal;
			s.color = col;
		}

		foreach(tk2dSlicedSprite s in allSlicedSprites)
		{
			Color col = s.color;
			col.a = fadeVal;
			s.color = col;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if (fadeDirection == 1 && fadeVal < 1.0f) 
		{
			// With fadeDuration 1 at 60 frames per second, alpha rises about 0.017 per frame and
			// reaches 1 after about a second; any overshoot is handled by the last branch.
			fadeVal += Time.deltaTime / fadeDuration;
			UpdateFadeValue();
		}
		else if (fadeDirection == -1 && fadeVal > 0) 
		{
			fadeVal -= Time.deltaTime / fadeDuration;
			UpdateFadeValue();
		}
		else if(fadeDirection != 0)
		{
			fadeVal = Mathf.Clamp(fadeVal, 0f, 1f);
			fadeDirection = 0;
			UpdateFadeValue();
		}
	}
}
