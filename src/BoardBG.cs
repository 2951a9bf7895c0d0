/*
 * Scales the board sprite at start so its width and height come to 15.58 PiecePlace sizes. It then
 * moves the board to x = 0 when the scaled half-width lies left of the right panel's start. That
 * start x is adapted from a 1024×768 layout to the current screen's aspect ratio.
 */
using UnityEngine;

public class BoardBG : MonoBehaviour {

	public tk2dSprite spriteMain;
	public Transform emoAlign;

	void Start () 
	{
		float fOrthoSizeX = (float)Screen.width * Camera.main.orthographicSize / (float)Screen.height;
		if (WindowSizeHandler.GetInstance().IsMobileScreen())
		{
		}
			
		Vector3 v3SpriteSize = spriteMain.GetBounds().size;
		Vector3 v3Scale = new Vector3(15.58f * PiecePlace.PiecePlaceSize * spriteMain.scale.x / v3SpriteSize.x, 
		                              15.58f * PiecePlace.PiecePlaceSize * spriteMain.scale.y / v3SpriteSize.y, 1);
		spriteMain.scale = v3Scale;
		
		Vector3 v3RightPanelPosition = GameController.instance.trRightPanelStart.position;
		// Gap between the panel start and the right edge of a 4:3 view; it is reapplied to the
		// real right edge so the panel keeps the same distance from it.
		float fDifferenceRatio = 1024f * Camera.main.orthographicSize / 768f - v3RightPanelPosition.x;
		v3RightPanelPosition.x = ((float)Screen.width * Camera.main.orthographicSize / (float)Screen.height) - fDifferenceRatio;

		v3SpriteSize = spriteMain.GetBounds().size;

		float boardRight = v3SpriteSize.x * spriteMain.scale.x / 2;
		if (boardRight < v3RightPanelPosition.x) 
		{
			Vector3 v3BoardPosition = transform.position;
			v3BoardPosition.x = 0;
			transform.position = v3BoardPosition;
		}

		emoAlign.gameObject.SetActive (true);
	}
	
	void Update () 
	{
	}
}
