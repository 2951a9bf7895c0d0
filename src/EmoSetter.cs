/*
 * Emoticon picker dialog. Each enable parks the highlight at y = 10 and clears the selection.
 * EmoSelected tweens the highlight onto the chosen icon and stores its sprite name. EmoSelDone
 * tells GameController only when something was chosen, and both buttons then close the MessageBox.
 */
using UnityEngine;

public class EmoSetter : MonoBehaviour {

	public Transform trHighlight;

    [HideInInspector]
    public string strEmoSpriteSelected;

    MessageBox msgThis;

	void Awake()
	{
	}

	void Start () 
    {
        msgThis = GetComponent<MessageBox>();
        msgThis.bDisableDuringDestroy = true;
	}

    void OnEnable()
    {
        Vector3 v3Temp = trHighlight.position;
        v3Temp.y = 10;
        trHighlight.position = v3Temp;
        strEmoSpriteSelected = string.Empty;
    }
	
	void Update () 
    {
	}

    public void EmoSelected(EmoSetIcon icon)
    {
		LeanTween.move(trHighlight.gameObject, icon.transform.position, 0.2f);
        // The name comes from the first sliced sprite under the icon and is left in this public
        // field, where it stays after EmoUpdated is called.
        strEmoSpriteSelected = icon.GetComponentInChildren<tk2dSlicedSprite>().CurrentSprite.name;
    }

	void EmoSelDone()
	{
		if(strEmoSpriteSelected.Length > 0)
		{
			GameController.instance.EmoUpdated();
		}

		msgThis.Cancelled();
	}

	void EmoSelCancelled()
	{
		msgThis.Cancelled();
	}
}
