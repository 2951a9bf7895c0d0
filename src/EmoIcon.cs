/*
 * Holds an emoticon sprite and records the eEmoId whose name matches that sprite; a click asks the
 * spawner, if one is set, to open the emoticon setter.
 */
using UnityEngine;

public class EmoIcon : MonoBehaviour {

	public tk2dSlicedSprite spriteEmo;

	[HideInInspector]
	public PreSpawnPlace spawner;
	[HideInInspector]
	public eEmoId emoId = eEmoId.Smile;

	void Start () 
	{
		SetEmo (eEmoId.Smile.ToString ());
	}

	public void SetEmo(string spriteName)
	{
		spriteEmo.SetSprite (spriteName);

		// Linear search over the eEmoId names; a name that matches none still changes the sprite
		// but keeps the previous emoId.
		for(int i = 0; i < (int)eEmoId.Count; ++i)
		{
			if(spriteName.Equals(((eEmoId)i).ToString()))
			{
				emoId = (eEmoId)i;
				break;
			}
		}
	}

	public void EmoClicked()
	{
		if (null != spawner) 
		{
			spawner.ShowEmoSetter();
		}
	}
	
	void Update () 
	{
	}
}
