using UnityEngine;
using System.Collections;

/// <summary>
/// Posts a fixed form once at start and only logs the result.
/// </summary>
public class TestCoinStore : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
		WWWForm form = new WWWForm();
		form.AddField("reference", "1"); // for BILL PAY
		
		StartCoroutine(WaitForRequest(form));

		
	}

	IEnumerator WaitForRequest(WWWForm form)
	{
		// The random query value makes each request URL differ.
		var strUrl = "http://payments.example/bkash.php?t=" + Random.Range(1,1000);
		
		var headers = form.headers;
		headers["Content-Type"] = "application/x-www-form-urlencoded"; /// important per a stackoverflow.com/questions/13398388/unity-3d-www-class-with-a-php-script-and-post

		WWW www = new WWW(strUrl, form.data, headers);
		// Polls once per frame until the request ends.
		while (!www.isDone)
			yield return null;
		
		if (www.error == null)
		{
			Debug.Log("=============WWW Ok!: " + www.text);
		} else {
			Debug.Log("=============WWW Error: "+ www.error);
		}
	}
	// Update is called once per frame
	void Update ()
	{
	
	}
}
