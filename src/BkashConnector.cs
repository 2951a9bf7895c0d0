/*
 * Syncs a user's payment transactions into a cached list of rows with balance left, and spends
 * from that list. SyncBKashToDB starts a coroutine on MenuHandler.instance that first checks
 * whether a GamerInfo row with a different FbID already holds the same mobile number. If one does,
 * the duplicate message is shown. Otherwise the coroutine loads the user's BKashTxHistory rows,
 * retrying until a query succeeds, and then saves each incoming JSON transaction whose id isn't
 * already stored. Both paths end by sending BKashToDbSyncDone, and GetUnspentAmount and BKashPay
 * read the cache built by the last sync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System;
using Parse;

public class BkashConnector : MonoBehaviour 
{
	/// <summary>
	/// Shared cache of transactions whose amountLeft is above zero. Each sync clears it and refills
	/// it, and GetUnspentAmount and BKashPay read it, so both reflect only the latest sync.
	/// </summary>
	private static List<BKashTransaction> listUnspentTransactions = new List<BKashTransaction>();

	public static void SyncBKashToDB(List<System.Object> jsonString)
	{
		// Needs MenuHandler.instance to exist, because this static method has no MonoBehaviour of
		// its own to run the coroutine on.
		MenuHandler.instance.StartCoroutine (IESyncBKashToDB (jsonString));
	}

	public static IEnumerator IESyncBKashToDB(List<System.Object> jsonListTransactions)
	{
		// Holds every stored row, spent or not, for the duplicate-id check below, while
		// listUnspentTransactions gets only rows with balance left.
		List<BKashTransaction> userSavedTransactions = new List<BKashTransaction> ();
		// These flags are set inside ContinueWith callbacks and polled each frame with yield
		// return null, which turns each async Parse task into a coroutine wait.
		bool opCompleted = false;
		bool opSuccessful = false;

		listUnspentTransactions.Clear ();

		// Stays false if the number is empty, if the query is cancelled or faulted, or if every
		// matching row's FbID equals FB.UserId; in each of those cases the sync goes ahead.
		bool mobNumAlreadyInUse = false;
		if (!string.IsNullOrEmpty (MenuHandler.strUserMobNum)) 
		{
			ParseQuery<ParseObject> query = ParseObject.GetQuery("GamerInfo").WhereEqualTo("MobNum", MenuHandler.strUserMobNum);
			query.FindAsync().ContinueWith(t => {
				if (!t.IsCanceled)
				{
					if (!t.IsFaulted) 
					{
						IEnumerable<ParseObject> enumList = t.Result;
						foreach (ParseObject item in enumList)
						{
							string strFbID = item.Get<string>(UserProfileFields.FbID.ToString());
							if(!strFbID.Equals(FB.UserId))
							{
								Debug.Log(strFbID + " is using this number already: " + MenuHandler.strUserMobNum);
								mobNumAlreadyInUse = true;
								break;
							}
						}
					}
				}
				opCompleted = true;
			});

			while(!opCompleted) yield return null;
		}

		if (!mobNumAlreadyInUse) 
		{
			opCompleted = false;
			ParseQuery<ParseObject> query = ParseObject.GetQuery ("BKashTxHistory").WhereEqualTo ("UserId", FB.UserId);
			// Repeats the query until a result arrives that is neither cancelled nor faulted,
			// waiting 0.3 s after each failure, so the coroutine stays here for as long as the
			// query keeps failing.
			while(!opSuccessful)
			{
				opCompleted = false;
				query.FindAsync ().ContinueWith (t => {
					if (!t.IsCanceled) {
						if (!t.IsFaulted) 
						{
							IEnumerable<ParseObject> enumList = t.Result;
							foreach (ParseObject item in enumList) {
								BKashTransaction transaction = new BKashTransaction ();
								transaction.amount = item.Get<int> ("Amount");
								transaction.amountLeft = item.Get<int> ("AmountLeft");
								transaction.counter = item.Get<int> ("Counter");
								transaction.currency = item.Get<string> ("Currency");
								transaction.datetime = item.Get<DateTime> ("DateTime");
								transaction.receiver = item.Get<string> ("Receiver");
								transaction.reference = item.Get<string> ("Reference");
								transaction.sender = item.Get<string> ("Sender");
								transaction.service = item.Get<string> ("Service");
								transaction.trx_id = item.Get<string> ("TransactionId");
								transaction.parseRow = item;

								userSavedTransactions.Add(transaction);

								// Only rows with balance left enter the spend cache; a row with
								// Amount 50 and AmountLeft 0 is kept for the duplicate check but
								// adds nothing to the balance.
								if(transaction.amountLeft > 0) listUnspentTransactions.Add(transaction);
							}
							opSuccessful = true;
						}
					}
					opCompleted = true;
				});
				
				while(!opCompleted) yield return null;

				if(!opSuccessful) yield return new WaitForSeconds(0.3f);
			}

			if (null != jsonListTransactions) 
			{
				for (int i = 0; i < jsonListTransactions.Count; ++i) {
					// Entries that aren't string-keyed dictionaries are skipped. Each field below
					// is read with its quote characters stripped, and the dictionary indexer
					// throws if a key is absent.
					Dictionary<string, System.Object> dictTransaction = jsonListTransactions [i] as Dictionary<string, System.Object>;
					if (null == dictTransaction)
						continue;

					BKashTransaction transaction = new BKashTransaction ();
					string amountString = dictTransaction["amount"].ToString().Replace("\"", string.Empty);
					// The amount is parsed with invariant formatting, so "\"50\"" becomes "50" and
					// then 50; the counter on the next line is parsed with the current culture
					// instead.
					transaction.amount = int.Parse(amountString, NumberFormatInfo.InvariantInfo); 
					string counterString = dictTransaction["counter"].ToString().Replace("\"", string.Empty);
					transaction.counter = int.Parse(counterString); 
					transaction.currency = dictTransaction["currency"].ToString().Replace("\"", string.Empty);
					string datetime = dictTransaction["trxTimestamp"].ToString().Replace("\"", string.Empty);
					// If neither timestamp format matches, datetime is left at DateTime.MinValue.
					DateTimeConversion(datetime, ref transaction);
					transaction.receiver = dictTransaction["receiver"].ToString().Replace("\"", string.Empty);
					transaction.reference = dictTransaction["reference"].ToString().Replace("\"", string.Empty);
					transaction.sender = dictTransaction["sender"].ToString().Replace("\"", string.Empty);
					transaction.service = dictTransaction["service"].ToString().Replace("\"", string.Empty);
					transaction.trx_status = dictTransaction["trxStatus"].ToString().Replace("\"", string.Empty);
					transaction.trx_id = dictTransaction["trxId"].ToString().Replace("\"", string.Empty);

					opCompleted = false;
					opSuccessful = false;

					bool trxAlreadyAdded = false;
					// Compares trx_id only against rows loaded from storage, so an id that is
					// already stored for this user is not saved again.
					for(int t = 0; t < userSavedTransactions.Count; ++t)
					{
						if(userSavedTransactions[t].trx_id.Equals(transaction.trx_id))
						{
							trxAlreadyAdded = true;
							break;
						}
					}
					
					if(!trxAlreadyAdded)
					{
						opCompleted = false;
						// A new row starts fully unspent, with AmountLeft equal to Amount.
						ParseObject bKashBalance = new ParseObject("BKashTxHistory");
						bKashBalance["UserId"] = FB.UserId;
						bKashBalance["TransactionId"] = transaction.trx_id;
						bKashBalance["AmountLeft"] = transaction.amount;
						bKashBalance["Amount"] = transaction.amount;
						bKashBalance["Counter"] = transaction.counter;
						bKashBalance["Currency"] = transaction.currency;
						bKashBalance["DateTime"] = transaction.datetime;
						bKashBalance["Receiver"] = transaction.receiver;
						bKashBalance["Reference"] = transaction.reference;
						bKashBalance["Sender"] = transaction.sender;
						bKashBalance["Service"] = transaction.service;
						transaction.amountLeft = transaction.amount;
						transaction.parseRow = bKashBalance;
						bKashBalance.SaveAsync().ContinueWith(c => {
							if (!c.IsCanceled)
							{
								if(!c.IsFaulted)
								{
									// The row joins the cache only after its save succeeds, so a
									// failed save keeps it out of the balance until a later sync
									// stores it.
									listUnspentTransactions.Add(transaction);
								}
							}
							opCompleted = true;
						});

						while(!opCompleted) yield return null;
					}
				}
			}
		}
		else if(null != MenuHandler.instance)
		{
			// Shown instead of syncing when the number belongs to another FbID; the done message
			// below is still sent.
			MenuHandler.instance.ShowDupMobNumMsg();
		}

		if (null != MenuHandler.instance) 
		{
			// SendMessage invokes a method named BKashToDbSyncDone on MenuHandler's GameObject,
			// whichever path ran above.
			MenuHandler.instance.SendMessage ("BKashToDbSyncDone");
		}
	}

	/// <summary>
	/// Sums amountLeft over the cache; rows with 30 and 20 left give 50, and the result is 0 before
	/// the first sync.
	/// </summary>
	public static int GetUnspentAmount()
	{
		int unspentAmount = 0;
		foreach(BKashTransaction transaction in listUnspentTransactions)
		{
			unspentAmount += transaction.amountLeft;
		}

		return unspentAmount;
	}

	/// <summary>
	/// Tries the format with milliseconds first and then the one without; on a double failure
	/// TryParseExact leaves MinValue in the field.
	/// </summary>
	static void DateTimeConversion(string datetime, ref BKashTransaction transaction)
	{
		string dateStringFormat = "yyyy-MM-ddTHH:mm:ss.fffzzz";
		if (!DateTime.TryParseExact(datetime, dateStringFormat,
		                            CultureInfo.InvariantCulture,
		                            DateTimeStyles.AssumeLocal,
		                            out transaction.datetime) ) 
		{
			dateStringFormat = "yyyy-MM-ddTHH:mm:sszzz";
			DateTime.TryParseExact(datetime, dateStringFormat,
			                       CultureInfo.InvariantCulture,
			                       DateTimeStyles.AssumeLocal,
			                       out transaction.datetime);
		}
	}

	/// <summary>
	/// Fills the caller's list with this user's rows whose AmountLeft is above zero. The list is
	/// filled inside the task callback, after this method has returned, and trx_id is not set on
	/// these transactions.
	/// </summary>
	public void GetUnspentTransactions(string userID, List<BKashTransaction> listTransactions)
	{
		ParseQuery<ParseObject> query = ParseObject.GetQuery ("BKashTxHistory").WhereEqualTo ("UserId", userID).WhereGreaterThan("AmountLeft", 0);
		query.FindAsync ().ContinueWith (t => {
			IEnumerable<ParseObject> enumList = t.Result;
			foreach(ParseObject item in enumList)
			{
				BKashTransaction transaction = new BKashTransaction();
				transaction.amount = item.Get<int>("Amount");
				transaction.amountLeft = item.Get<int>("AmountLeft");
				transaction.counter = item.Get<int>("Counter");
				transaction.currency = item.Get<string>("Currency");
				transaction.datetime = item.Get<DateTime>("DateTime");
				transaction.receiver = item.Get<string>("Receiver");
				transaction.reference = item.Get<string>("Reference");
				transaction.sender = item.Get<string>("Sender");
				transaction.service = item.Get<string>("Service");
				transaction.parseRow = item;

				listTransactions.Add(transaction);
			}
		});
	}

	public static void BKashPay(int amountToPay, bool proceedIfHaveMoney)
	{
		MenuHandler.instance.StartCoroutine(IEBKashPay(amountToPay, listUnspentTransactions, proceedIfHaveMoney));
	}

	/// <summary>
	/// Pays only when the cached balance covers the whole amount; otherwise it reports the
	/// shortfall, so paying 14 with 10 left calls BKashTxFailed(4, ...).
	/// </summary>
	static IEnumerator IEBKashPay(int amountToPay, List<BKashTransaction> listTransactions, bool proceedIfHaveMoney)
	{
		int amountLeft = 0;
		foreach(BKashTransaction transaction in listTransactions)
		{
			amountLeft += transaction.amountLeft;
		}

		if (amountToPay <= amountLeft) 
		{
			if(null != MenuHandler.instance) MenuHandler.instance.ShowWaitForBKash();
			// Drains rows in list order. Paying 14 from rows with 10 and 20 left takes 10 and then
			// 4, leaving 0 and 16, and each row is saved before the next is touched.
			foreach(BKashTransaction transaction in listTransactions)
			{
				if(amountToPay <= 0) break;

				int canSubstract = Mathf.Min(amountToPay, transaction.amountLeft);
				amountToPay -= canSubstract;
				transaction.amountLeft -= canSubstract;
				transaction.parseRow["AmountLeft"] = transaction.amountLeft;
				bool opCompleted = false;
				// The coroutine waits for the save to finish whatever its outcome, and the
				// in-memory amountLeft has already been reduced by then.
				transaction.parseRow.SaveAsync().ContinueWith(t => {
					opCompleted = true;
				});
				
				while(!opCompleted) yield return null;
			}

			if(null != MenuHandler.instance) MenuHandler.instance.HideWaitForBKash();
			MenuHandler.instance.BKashTxCompleted();
		} 
		else 
		{
			int needAmount = amountToPay - amountLeft;
			MenuHandler.instance.BKashTxFailed(needAmount, proceedIfHaveMoney);
		}
	}
}

/// <summary>
/// One payment transaction. amountLeft is the part of amount not yet spent, and parseRow is the
/// stored BKashTxHistory row that BKashPay writes the new AmountLeft to.
/// </summary>
public class BKashTransaction
{
	public string trx_id;
	public int amountLeft;
	public int amount;
	public int counter;
	public string currency;
	public DateTime datetime;
	public string receiver;
	public string reference;
	public string sender;
	public string service;
	public string trx_status;
	public eTrxCheckStatus checkStatus;
	public ParseObject parseRow;
}
