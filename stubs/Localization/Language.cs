// Stand-in for the Unity "Localization" asset package (Language, LanguageCode): tables are TextAssets "Languages/<code>", one KEY=value a line, "\n" = newline.
using System.Collections.Generic;
using UnityEngine;

public enum LanguageCode { EN, BN }

public static class Language
{
	static LanguageCode current = LanguageCode.EN;
	static Dictionary<string, string> table;

	public static LanguageCode CurrentLanguage() { return current; }

	public static void SwitchLanguage(LanguageCode code)
	{
		current = code;
		table = null;
	}

	public static string Get(string key)
	{
		if (table == null) {
			table = new Dictionary<string, string>();
			TextAsset asset = Resources.Load("Languages/" + current) as TextAsset;
			if (asset != null) {
				foreach (string line in asset.text.Split('\n')) {
					int eq = line.IndexOf('=');
					if (eq > 0) table[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).TrimEnd('\r').Replace("\\n", "\n");
				}
			}
		}
		string value;
		return table.TryGetValue(key, out value) ? value : key;
	}
}
