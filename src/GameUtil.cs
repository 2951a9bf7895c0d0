/*
 * Shows localized text on tk2d text meshes, and adds a scaled user-image sprite just in front of
 * an existing object.
 */
using UnityEngine;

public static class GameUtil
{
	public static void Tk2dLocalizedText(tk2dTextMesh textMesh, TextMesh banglaTextMesh, string text, LanguageCode language)
	{
		// Bangla is drawn only when both the requested and the current language are BN. The tk2d
		// mesh is then blanked, and the BanglaANSI-converted text goes into a child TextMesh, made
		// here if absent.
		bool bangla = language == LanguageCode.BN && Language.CurrentLanguage() == LanguageCode.BN;
		if (bangla && null == banglaTextMesh) {
			banglaTextMesh = new GameObject(textMesh.name + "Bangla").AddComponent<TextMesh>();
			banglaTextMesh.transform.parent = textMesh.transform;
			banglaTextMesh.transform.localPosition = Vector3.zero;
		}
		if (null != banglaTextMesh) banglaTextMesh.text = bangla ? BanglaANSI.UnicodeToANSI(text, false) : string.Empty;
		textMesh.text = bangla ? string.Empty : text;
		textMesh.Commit();
	}

	public static tk2dSprite UserImageUpdated(Texture texture, GameObject goSprite, Vector2 size)
	{
		GameObject go = new GameObject("UserImage");
		go.transform.parent = goSprite.transform;
		go.transform.localPosition = new Vector3(0, 0, -0.01f);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.scale = new Vector3(size.x, size.y, 1);
		return sprite;
	}
}
