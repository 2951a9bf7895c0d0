// Stand-in for the bKash billing endpoint at payments.example (outside server, not rebuilt): answers the payments recorded for the POSTed "reference"; none unless a test adds one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class BKashServer
{
	static readonly List<Dictionary<string, string>> payments = new List<Dictionary<string, string>>();

	public static void Register()
	{
		WWW.RegisterHost("payments.example", Answer);
	}

	static string Answer(string url, string body)
	{
		string reference = WWWForm.Field(body, "reference");
		return Facebook.MiniJSON.Json.Serialize(payments.Where(p => p["reference"] == reference).ToList());
	}

	// Test hook: records a payment of amount Taka sent with this reference (the payer's mobile number).
	public static void AddPayment(string reference, int amount)
	{
		payments.Add(new Dictionary<string, string> {
			{ "trxId", (4000000000L + payments.Count + 1).ToString("X") },
			{ "amount", amount.ToString(CultureInfo.InvariantCulture) },
			{ "counter", (payments.Count + 1).ToString(CultureInfo.InvariantCulture) },
			{ "currency", "BDT" },
			{ "trxTimestamp", DateTime.Now.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture) },
			{ "receiver", "01700000000" },
			{ "reference", reference },
			{ "sender", reference },
			{ "service", "Payment" },
			{ "trxStatus", "0000" }
		});
	}
}
