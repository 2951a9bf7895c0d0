/*
 * Slides a chat panel between its start position and an open position near the right screen edge,
 * toggled by ButtonClicked. It also appends submitted input lines to a text display. The start
 * position is captured on the first Update rather than in Start, and the panel is closed in that
 * same frame.
 */
using UnityEngine;

public class ChatBox : MonoBehaviour {

	public tk2dTextMesh textData;
	public tk2dUITextInput textInput;
	public tk2dSlicedSprite spriteButtonChatOpen;
	public tk2dSlicedSprite spriteButtonChatClose;
	
	public Transform trPanel;

	bool isOpened = false;
	float orthoSizeX;
	bool initPosSet = false;
	Vector3 initPos;

	string txtChat = string.Empty;

	void Awake()
	{
		// Half-width of the camera view in world units; the open position lies 4.5 units left of
		// the right edge.
		orthoSizeX = (float) Screen.width * Camera.main.orthographicSize / (float) Screen.height;
	}

	// Use this for initialization
	void Start () 
	{
	}

	// Update is called once per frame
	void Update () 
	{
		if (!initPosSet) 
		{
			initPosSet = true;
			initPos = transform.position;
			isOpened = true;	// so that it assumes to be closed when toggled
			ButtonClicked();
		}
	}

	void ButtonClicked() 
	{
		if (isOpened) 
		{
			LeanTween.moveX(this.gameObject, initPos.x, 0.25f);
			trPanel.gameObject.SetActive(false);

			spriteButtonChatOpen.gameObject.SetActive(true);
			spriteButtonChatClose.gameObject.SetActive(false);
		}
		else 
		{
			LeanTween.moveX(this.gameObject, orthoSizeX - 4.5f, 0.1f);
			trPanel.gameObject.SetActive(true);

			spriteButtonChatOpen.gameObject.SetActive(false);
			spriteButtonChatClose.gameObject.SetActive(true);
		}
		
		isOpened = !isOpened;
	}
	
	void TextEntered() 
	{
		// Input is committed only once it ends in a newline, and that newline stays in txtChat to
		// separate one message from the next.
		if (textInput.Text.Length > 0 && textInput.Text [textInput.Text.Length - 1] == '\n') 
		{
			txtChat += textInput.Text;
			textData.text = textData.FormatText (txtChat);
			textInput.Text = string.Empty;
		}
	}
}
