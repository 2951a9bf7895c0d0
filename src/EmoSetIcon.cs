/*
 * Routes a click on this icon's tk2dUIItem to GameController.instance.emoSetter.EmoSelected,
 * passing the icon itself.
 */
using UnityEngine;

public class EmoSetIcon : MonoBehaviour {
	
	void Start () 
	{
		tk2dUIItem uiItem = GetComponent<tk2dUIItem>();
		uiItem.sendMessageTarget = gameObject;
		uiItem.SendMessageOnClickMethodName = "EmoClicked";
	}

	void EmoClicked()
	{
		GameController.instance.emoSetter.EmoSelected(this);
	}
	
	void Update () 
	{
	}
}
