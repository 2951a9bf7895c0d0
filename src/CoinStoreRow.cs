/*
 * Displays one store row. It shows the coin amount for prodId, with Bangla digits when needed, and
 * either a localized FREE label or the price for the current mode. Refresh does nothing until a
 * CoinStore instance exists.
 */
using UnityEngine;

public class CoinStoreRow : MonoBehaviour
{
	public tk2dTextMesh textCoin;
	public tk2dTextMesh textPrice;
	public ProductId prodId;

	int coinAmount = 0;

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
		// CoinStore calls Refresh on every row from its own OnEnable after setting instance, so
		// rows still render if their own OnEnable ran first.
		if(null == CoinStore.instance) return;

		string strText = MenuHandler.GetCoinAmount (prodId.ToString (), CoinStore.instance.IsIntlTransaction).ToString ("N0") + string.Empty;
		if (Language.CurrentLanguage () == LanguageCode.BN) 
		{
			strText = BanglaANSI.ASCIItoUnicodeDigits(strText);
		}
		textCoin.text = strText;
		textCoin.Commit ();

		if (prodId == ProductId.CoinFree) 
		{
			GameUtil.Tk2dLocalizedText (textPrice, textPrice.GetComponentInChildren<TextMesh> (), Language.Get ("FREE"), Language.CurrentLanguage ());
		} 
		else 
		{
			textPrice.text = MenuHandler.GetCoinPrice(prodId.ToString(), CoinStore.instance.IsIntlTransaction, false);
			textPrice.Commit();
		}
	}
}
