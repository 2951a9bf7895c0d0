/*
 * Keeps each colour's latest score in an array indexed by the colour's enum value and shows it in
 * that colour's text mesh; Awake publishes the static instance.
 */
using UnityEngine;

public class InGameLeaderboard : MonoBehaviour
{
	public static InGameLeaderboard instance;
	public tk2dTextMesh[] textScores;
	int[] scores = new int[4];

	void Awake()
	{
		instance = this;
	}

	public void UpdateScore(ePieceColor pColor, int score)
	{
		scores[(int)pColor] = score;
		LocalTextSetter.ShowLocalizedText(textScores[(int)pColor], score.ToString());
	}

	public int GetScore(ePieceColor pColor)
	{
		return scores[(int)pColor];
	}
}
