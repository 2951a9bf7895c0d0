/// <summary>
/// Enums for game flow, match result, photo corners, emoticons and message-box events; eEmoId.Count
/// is the number of emoticons.
/// </summary>
public enum GameState
{
	LoadAssets,
	Menu,
	SwitchToGame,
	InGame
}

public enum eGameResult
{
	NotFinished = 0,
	Completed,
	Abandoned
}

public enum ePhotoPos
{
	BottomLeft,
	TopLeft,
	TopRight,
	BottomRight
}

public enum eEmoId
{
	Smile,
	Laugh,
	Wink,
	Cool,
	Angry,
	Sad,
	Cry,
	Love,
	Count
}

public enum MessageBoxEvent
{
	None,
	Success,
	Failed,
	GameOver
}
