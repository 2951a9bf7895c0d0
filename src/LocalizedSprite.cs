/*
 * At Start, sets the sprite named spriteName + "_" + the current language code.
 */
using UnityEngine;

public class LocalizedSprite : MonoBehaviour
{
	public string spriteName;

	void Start()
	{
		SetLocalizedSprite();
	}

	public void SetLocalizedSprite()
	{
		GetComponent<tk2dBaseSprite>().SetSprite(spriteName + "_" + Language.CurrentLanguage());
	}
}
