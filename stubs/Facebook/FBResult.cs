// Stand-in for the Facebook Unity SDK's FBResult (answer of a Facebook call): Text, Error, Texture.
using UnityEngine;

public class FBResult
{
	public FBResult(string text, string error = null)
	{
		Text = text;
		Error = error;
	}

	public string Text { get; private set; }
	public string Error { get; private set; }
	public Texture Texture { get; set; }
}
