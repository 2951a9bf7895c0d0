/*
 * Slides a two-panel notification in from the screen sides to show a user name and photo. After
 * two seconds it slides the panels out vertically with a sound, then parks them off screen again.
 * SetData returns false and does nothing while a notification is still running, and Reset clears
 * that flag once the exit finishes. The static instance points at the most recently awakened
 * component. Enabling it refreshes every LocalizedSprite child.
 */
using UnityEngine;
using System.Collections;

public class SideNotif : MonoBehaviour
{
	public Transform trLeftSlide, trRightSlide;
	public tk2dTextMesh textName;
	public tk2dSprite spritePhoto;
	public tk2dSprite lastMsgPhoto;
	float orthoSizeX;
	public static SideNotif instance = null;
	bool animating = false;
	public bool IsAnimating {
		get {return animating;}
	}

	// Use this for initialization
	void Awake ()
	{
		instance = this;
		Reset();
		this.enabled = false;
	}

	void Start () {
	
	}
	void OnEnable () 
	{
		LocalizedSprite[] allChildren = this.gameObject.GetComponentsInChildren(typeof(LocalizedSprite)) as LocalizedSprite[];
		if(allChildren != null)
		{
			for (int i = 0; i < allChildren.Length; i++) {
				allChildren[i].SetLocalizedSprite();
			}
		}
	}
	void Reset()
	{
		trLeftSlide.gameObject.SetActive(false);
		trRightSlide.gameObject.SetActive(false);
		audio.enabled = false;
		// Half the screen width in world units. Each panel is parked 1.5 of these off its side at
		// y 0.
		orthoSizeX = (Screen.width * Camera.main.orthographicSize)/Screen.height;
		Vector3 posTmp = trLeftSlide.position;
		posTmp.x = - orthoSizeX * 1.5f;
		posTmp.y = 0;
		trLeftSlide.position = posTmp;
		posTmp = trRightSlide.position;
		posTmp.x = orthoSizeX * 1.5f;
		posTmp.y = 0;
		trRightSlide.position = posTmp;
		animating = false;
	}
	void Update () {
	
	}
	public bool SetData(string userName, Texture texUser, bool isBot)
	{
		if(animating) return false;
		
		Reset();
		trLeftSlide.gameObject.SetActive(true);
		trRightSlide.gameObject.SetActive(true);
		animating = true;
		// Bot names are rendered with the BN language code and all other names with EN.
		if(isBot)
		{
			if(Language.CurrentLanguage() == LanguageCode.BN)
			{
			}
			
			GameUtil.Tk2dLocalizedText(textName, textName.GetComponentInChildren<TextMesh>(), userName, LanguageCode.BN);
		}
		else
		{
			
			GameUtil.Tk2dLocalizedText(textName, textName.GetComponentInChildren<TextMesh>(), userName, LanguageCode.EN);
		}
		
		UpdatePhoto(texUser);
		
		// Both panels tween to x ±0.85 over 0.2 s.
		LeanTween.moveX(trLeftSlide.gameObject, -.85f, 0.20f);
		LeanTween.moveX(trRightSlide.gameObject, .85f, 0.20f);

		if(GameController.soundEnabled)
		{
			audio.enabled = true;
			audio.Play();
		}
		// DisableMe waits 2 s and moves the panels 2.5 orthographic sizes up and down, past the
		// visible half-height. It calls Reset 1 s later, which re-allows SetData.
		StartCoroutine(DisableMe());
		
		return true;
	}
	IEnumerator DisableMe()
	{
		yield return new WaitForSeconds(2);
		LeanTween.moveY(trLeftSlide.gameObject, Camera.main.orthographicSize * 2.5f, 0.20f);
		LeanTween.moveY(trRightSlide.gameObject, -Camera.main.orthographicSize * 2.5f, 0.20f);
		if(GameController.soundEnabled)
		{
			trRightSlide.audio.enabled = true;
			trRightSlide.audio.Play();
		}
		yield return new WaitForSeconds(1);
		Reset();
	}
	private void UpdatePhoto(Texture rTexture)
	{
		// The previous photo object is destroyed first, so a null texture leaves no photo showing.
		if(null != lastMsgPhoto)
		{
			Destroy(lastMsgPhoto.gameObject);
		}
		if (rTexture == null)
			return;

		// The new photo is sized to the placeholder sprite's bounds.
		Vector3 sz = spritePhoto.GetBounds().size;
		lastMsgPhoto = GameUtil.UserImageUpdated(rTexture, spritePhoto.gameObject, new Vector2(sz.x, sz.y));
	}
}
