// Stand-in for 2D Toolkit (tk2d) sprites, text meshes and UI items: plain data; a committed text mesh prints to the console "screen".
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	tk2dSpriteDefinition current = new tk2dSpriteDefinition { name = "" };
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public tk2dSpriteDefinition CurrentSprite { get { return current; } }
	public void SetSprite(string spriteName) { current = new tk2dSpriteDefinition { name = spriteName }; }
	/// <summary>
	/// The box always has the scale's x and y as its size and is centred on the origin, whatever
	/// the sprite, while tk2d measures the bounds from the current sprite's mesh.
	/// </summary>
	public Bounds GetBounds() { return new Bounds(Vector3.zero, new Vector3(scale.x, scale.y, 0)); }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite { }

public class tk2dTextMesh : MonoBehaviour
{
	internal StandIn.ScreenLine line = new StandIn.ScreenLine();
	public Color color { get; set; } = Color.white;
	public Vector3 scale { get; set; } = Vector3.one;
	public int maxChars { get; set; } = 1000;
	public string text { get; set; } = "";
	public string FormatText(string unformattedString) { return unformattedString; }
	public void Commit() { line.Show(gameObject, text); }
}

public class tk2dUIItem : MonoBehaviour
{
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "", SendMessageOnUpMethodName = "", SendMessageOnClickMethodName = "";
}

public class tk2dUIProgressBar : MonoBehaviour
{
	float value;
	public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool IsOn { get; set; }
}

public class tk2dUITextInput : MonoBehaviour
{
	public string Text { get; set; } = "";
	public GameObject sendMessageTarget;
	public string SendMessageOnTextChangeMethodName = "";
}
