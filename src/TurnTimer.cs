/*
 * Counts down a turn in wall-clock Unix seconds and shows it as "00 : SS" text, a progress bar and
 * a flipping hourglass. Once the limit passes, it calls GameController.instance.TimerUp a single
 * time. ShowTimer restarts the count and slides the timer to its first y, and Stop slides it above
 * the view.
 */
using UnityEngine;

public class TurnTimer : MonoBehaviour
{
	public tk2dTextMesh textTime;
	public tk2dUIProgressBar progressTimeLeft;
	public Transform trHourGlass;
	private int lastSecondUpdated = 0;
	private int secToShow = 0;
	int secStarted;
	bool started = false, timeUp = false, userActive = false;
	float initY = 0f;
	public AudioClip acBeep;
	// Use this for initialization
	void Awake()
	{
		Init();
	}
	void Init()
	{
		// A y of 0 is treated as unset, so an object that starts at y 0 captures its position on a
		// later call.
		if (initY == 0)
		{
			initY = this.transform.position.y;
		}
	}
	void Start()
	{
	}
	public void ShowTimer(int sec, bool needAttention)
	{
		Init();
		secStarted = this.GetSec();
		// Setting this one second back forces the first Update to redraw.
		lastSecondUpdated = secStarted - 1;
		secToShow = sec;
		textTime.text = secToShow.ToString();
		textTime.Commit();
		progressTimeLeft.Value = 1f;
		started = true;
		timeUp = false;
		userActive = !needAttention;
		gameObject.SetActive(true);
		LeanTween.moveY(this.gameObject, initY, 0.3f);
	}
	public void Stop()
	{
		started = false;
		audio.Stop();
		Init();
		LeanTween.moveY(this.gameObject, Camera.main.orthographicSize + 1.5f, 0.3f);
	}

	public bool IsUp()
	{
		return (timeUp);
	}
	public void SetUserActive()
	{
		if (!started)
			return;
		userActive = true;
	}
	int GetSec()
	{
		return (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1)).TotalSeconds;
	}
	// Update is called once per frame
	void Update()
	{
		if (!started)
			return;

		int currTimer = GetSec();
		int passedSeconds = currTimer - secStarted;
		// Time is up only once passed seconds exceed the limit. With 30 s, "00" shows for a full
		// second and TimerUp fires at 31.
		if (passedSeconds > secToShow)
		{
			started = false;
			timeUp = true;
			GameController.instance.TimerUp();
		}
		else if (currTimer != lastSecondUpdated)
		{
			lastSecondUpdated = currTimer;
			// Pads the remaining seconds to two digits. Values above 99 show all their digits.
			string strTimer = "00 : " + (secToShow - passedSeconds).ToString("00");
			if (Language.CurrentLanguage() == LanguageCode.BN)
			{
				strTimer = BanglaANSI.ASCIItoUnicodeDigits(strTimer);
			}
			textTime.text = strTimer;
			textTime.Commit();
			progressTimeLeft.Value = 1f - passedSeconds * 1f / secToShow;
			LeanTween.cancel(trHourGlass.gameObject);
			// The hourglass flips between 0 and 180 degrees each second.
			LeanTween.rotateZ(trHourGlass.gameObject, trHourGlass.eulerAngles.z < 180 ? 180 : 0, 0.3f);
			// The beep plays only until SetUserActive runs, or never when needAttention was false.
			if (GameController.soundEnabled && !userActive)
			{
				audio.PlayOneShot(acBeep);
			}
		}
		else
		{
			// Between ticks the bar drains smoothly, with the frame time capped at 1 s.
			progressTimeLeft.Value -= Mathf.Clamp(Time.deltaTime, 0, 1) / secToShow;
		}
	}
}
