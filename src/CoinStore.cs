/*
 * Runs the coin store window and keeps the static coin balance. CoinCredit loads once from the
 * profile once its data is loaded and no change is pending; each set tracks the change in
 * coinUpdatePending, refreshes every CoinCreditDisplay and marks the profile data not updated. In
 * international mode only the free row shows; otherwise all rows show, along with the taka balance
 * from BkashConnector. Buying asks for confirmation, PackBuyPressed pays through BKashPay outside
 * international mode, and Update starts one background sync.
 */
using UnityEngine;

public class CoinStore : MonoBehaviour {

	MessageBox msgPrompt = null;

	static int coinCredit = 0;
	static bool coinCreditLoaded = false;
	/// <summary>
	/// Net change since load: setting 100 to 150 adds 50, and while it is non-zero the getter will
	/// not overwrite coinCredit with the profile value.
	/// </summary>
	public static int coinUpdatePending = 0;

	/// <summary>
	/// These arrays are indexed by (int)eProdToBuy in PackBuyPressed, so their order must follow
	/// ProductId; entries 0 and 1 hold empty or zero placeholders.
	/// </summary>
	public static string[] coinPackNames = new string[] {string.Empty, "Free", "Small Coin Pack", "Medium Coin Pack", "Large Coin Pack"};
	public static string[] coinPackPricesINT = new string[] {string.Empty, string.Empty, "0.99", "2.99", "9.99"};
	public static int[] coinPackAmountINT = new int[] {0, 0, 500, 2000, 25000};
	public static int[] coinPackPricesBDT = new int[] {0, 0, 5, 14, 49};
	public static int[] coinPackAmountBDT = new int[] {0, 0, 500, 2000, 25000};

	string strProductId = string.Empty;

	bool isDestroying = false;

	Transform thisTransform;

	bool isInternational = true;

	static bool bkashSynced = false;
	static bool bkashSyncRunning = false;

	public static ProductId eProdToBuy = ProductId.None;

	public bool IsIntlTransaction
	{
		get
		{
			return isInternational;
		}
		set
		{
			isInternational = value;
			// Re-running OnEnable makes the balance line and the visible rows follow the new mode
			// at once.
			OnEnable();
		}
	}

	public static int CoinCredit
	{
		get
		{
			if(!coinCreditLoaded && MenuHandler.myProfile.DataLoaded() && coinUpdatePending == 0)
			{
				coinCreditLoaded = true;
				coinCredit = MenuHandler.myProfile.Coins;
			}

			return coinCredit;
		}
		set
		{
			int oldCredit = coinCredit;
			coinCredit = value;

			CoinCreditDisplay[] allCCD = FindObjectsOfType(typeof(CoinCreditDisplay)) as CoinCreditDisplay[];
			foreach(CoinCreditDisplay coinCredDis in allCCD)
			{
				coinCredDis.Refresh();
			}

			coinUpdatePending += coinCredit - oldCredit;

			if(MenuHandler.myProfile.DataLoaded())
			{
				MenuHandler.DataStatus = UserDataUpdateStatus.NotUpdated;
			}
		}
	}

	public static void LoadProfileCoins()
	{
		// Adds instead of assigning, so coins changed before the profile loaded stay on top of the
		// profile value.
		coinCredit += MenuHandler.myProfile.Coins;

		CoinCreditDisplay[] allCCD = FindObjectsOfType(typeof(CoinCreditDisplay)) as CoinCreditDisplay[];
		foreach(CoinCreditDisplay coinCredDis in allCCD)
		{
			coinCredDis.Refresh();
		}
	}

	public GameObject goTakaBalance;

	void OnEnable()
	{
		// Set here as well as in Awake, so the static field points at the store enabled most
		// recently.
		instance = this;

		goTakaBalance.SetActive (!isInternational);
		UpdateTkText ();
				
		CoinStoreRow[] rows = gameObject.GetComponentsInChildren<CoinStoreRow> (true);
		foreach (CoinStoreRow row in rows) 
		{
			row.Refresh();

			// GetComponentsInChildren is asked to include inactive rows, so hidden rows are
			// refreshed as well before their visibility is set.
			row.gameObject.SetActive(row.prodId == ProductId.CoinFree || !isInternational);
		}
	}

	public static CoinStore instance;
	
	void Awake()
	{
		instance = this;
		
		thisTransform = transform;
	}

	public static bool BKashSynced
	{
		get
		{
			return bkashSynced;
		}
		set
		{
			bkashSynced = value;

			if(bkashSynced)
			{
				// The running flag is cleared only when the sync succeeds; setting false leaves it
				// set, which stops Update from starting another sync.
				bkashSyncRunning = false;
				UpdateTkText();
			}
		}
	}

	public static void UpdateTkText()
	{
		if (null != instance) 
		{
			tk2dTextMesh txtBalance = instance.goTakaBalance.GetComponentInChildren<tk2dTextMesh>();
			if(null != txtBalance)
			{
				if(Language.CurrentLanguage() == LanguageCode.BN)
				{
					txtBalance.text = BanglaANSI.ASCIItoUnicodeDigits(BkashConnector.GetUnspentAmount().ToString("n0")) + " টাকা";
				}
				else
				{
					txtBalance.text = BkashConnector.GetUnspentAmount().ToString ("n0") + " Tk";
				}
				
				txtBalance.Commit();
			}
		}
	}

	void Start () 
	{
	}

	void Update () 
	{
		// bkashSyncRunning stops Update from starting a second coroutine while one is still
		// running.
		if(!bkashSynced && !bkashSyncRunning && FB.IsLoggedIn && !string.IsNullOrEmpty(MenuHandler.strUserMobNum))
		{
			bkashSyncRunning = true;
			
			MenuHandler.instance.StartCoroutine(MenuHandler.instance.StartBKashToDbSync());
		}

		if(isDestroying && !LeanTween.isTweening(this.gameObject))
		{
			// Closing happens in two stages: Close moves the window up 2 units, then after that
			// tween it slides below the screen if it is still above y = 0, and after that tween it
			// is destroyed.
			if(thisTransform.position.y > 0)
			{
				LeanTween.moveY(this.gameObject, -Camera.main.orthographicSize * 3.0f / 2, 0.2f);
			}
			else
			{
				Destroy(this.gameObject);
			}
		}
	}

	void Close()
	{
		// Disabling the colliders stops any button from firing during the closing animation.
		BoxCollider[] arrBoxColliders = gameObject.GetComponentsInChildren<BoxCollider>();
		if(arrBoxColliders != null)
		{
			foreach(BoxCollider b in arrBoxColliders)
			{
				b.enabled = false;
			}
		}

		isDestroying = true;
		LeanTween.moveY(this.gameObject, thisTransform.position.y + 2.0f, 0.2f);
	}

	void BuyPack(ProductId eProductId)
	{
		if(null != msgPrompt) Destroy(msgPrompt.gameObject);

		string strText = MenuHandler.GetCoinAmount(eProductId.ToString(), true).ToString ("N0") + string.Empty;
		if (Language.CurrentLanguage () == LanguageCode.BN) 
		{
			strText = BanglaANSI.ASCIItoUnicodeDigits(strText);
		}
		strText = strText + " " + Language.Get("COIN");
        string strMessage = string.Format(Language.Get("BUY_CONFIRM_MSG"), strText, MenuHandler.GetCoinPrice(eProductId.ToString(), isInternational, true));

		// Kept static so PackBuyPressed, which the message box calls back by name, knows which
		// pack was chosen.
		eProdToBuy = eProductId;
		msgPrompt = MessageBox.ShowMessageBox(MessageBoxEvent.None,
		                                      Language.Get("COIN_STORE_TITLE"), 
		                                      strMessage, 
		                                      Language.Get("YES_BUTTON"), 
		                                      gameObject, "PackBuyPressed", string.Empty, null);
	}

	void PackBuyPressed()
	{
		if(null != msgPrompt) msgPrompt.Cancelled();
		if (isInternational) 
		{
		} 
		else 
		{
			// MsgInstruction receives the coin count while BKashPay receives the taka price; for
			// example, the entry priced 5 carries 500 coins.
			MsgInstruction.amountToPay = coinPackAmountBDT [(int)eProdToBuy];
			BkashConnector.BKashPay (coinPackPricesBDT [(int)eProdToBuy], false);
		}
	}

	void BuyPackFree()
	{
		MenuHandler.instance.AskFriends();
	}

	void BuyPack1()
	{
		BuyPack (ProductId.CoinPack1);
	}

	void BuyPack2()
	{
		BuyPack (ProductId.CoinPack2);
	}

	void BuyPack3()
	{
		BuyPack (ProductId.CoinPack3);
	}
}
