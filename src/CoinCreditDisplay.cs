/*
 * Shows CoinStore.CoinCredit with thousands separators, with digits converted through BanglaANSI
 * when the language is BN. Refresh runs on start, on re-enable, and when CoinStore changes the
 * balance.
 */
using UnityEngine;

public class CoinCreditDisplay : MonoBehaviour {

	public tk2dTextMesh textCoin;

	void Start () 
	{
		Refresh ();
	}

	void OnEnable()
	{
		Refresh ();
	}

	public void Refresh()
	{
		string strCredit = CoinStore.CoinCredit.ToString ("N0") + string.Empty;
		if (Language.CurrentLanguage () == LanguageCode.BN) 
		{
			strCredit = BanglaANSI.ASCIItoUnicodeDigits(strCredit);
		}
		textCoin.text = strCredit;
		textCoin.Commit ();
	}
}
