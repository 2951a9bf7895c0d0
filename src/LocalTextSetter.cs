/*
 * Shows localized text on its object's tk2d text mesh. Reset stores a Language key and optional
 * format arguments; LanguageSwitched looks them up and redraws.
 */
using UnityEngine;

public class LocalTextSetter : MonoBehaviour
{
	string key;
	string[] parameters;

	public void Reset(string key, string[] parameters)
	{
		this.key = key;
		this.parameters = parameters;
		LanguageSwitched();
	}

	public void LanguageSwitched()
	{
		// Before any Reset there is no key, so nothing is drawn.
		if (null == key) return;
		string text = Language.Get(key);
		if (null != parameters) text = string.Format(text, parameters);
		ShowLocalizedText(GetComponent<tk2dTextMesh>(), text);
	}

	public static void ShowLocalizedText(tk2dTextMesh textMesh, string text)
	{
		LanguageCode lang = Language.CurrentLanguage();
		// For Bangla the text first passes through BanglaANSI.ASCIItoUnicodeDigits.
		if (lang == LanguageCode.BN) text = BanglaANSI.ASCIItoUnicodeDigits(text);
		GameUtil.Tk2dLocalizedText(textMesh, textMesh.GetComponentInChildren<TextMesh>(), text, lang);
	}
}
