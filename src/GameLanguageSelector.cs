/*
 * Lets the player choose English or Bangla and refreshes language-dependent objects to match.
 * Start only moves the selection marker to the current language. Each selection handler clears
 * MenuHandler's pending flag, closes the message box after a delay, switches the language,
 * refreshes and saves through LanguageSwitched(false), then sends an analytics event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameLanguageSelector : MonoBehaviour {
	
	public MessageBox msgBox;
	public tk2dUIToggleButton buttonToggleLanguage;
	public tk2dUIItem buttonBangla;
	public tk2dUIItem buttonEnglish;
	public tk2dSlicedSprite sspriteSelection;
	
	// Use this for initialization
	void Start () {
		// With init true, the refresh and save steps are skipped, so startup only positions the
		// marker.
		LanguageSwitched(true);
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void LanguageSwitched(bool init){
		
		if(!init){
			
			// FindObjectsOfType returns only active loaded objects, so inactive components are not
			// refreshed here.
			LocalTextSetter[] localTextSetterArray = FindObjectsOfType(typeof(LocalTextSetter)) as LocalTextSetter[];
	        if (localTextSetterArray != null) {
	            for (int i = 0; i < localTextSetterArray.Length; i++)
					localTextSetterArray[i].LanguageSwitched();
	        }
			
			CoinCreditDisplay[] coinCreditDisplayArray = FindObjectsOfType(typeof(CoinCreditDisplay)) as  CoinCreditDisplay[];
			if (coinCreditDisplayArray != null) {
	            for (int i = 0; i < coinCreditDisplayArray.Length; i++)
					coinCreditDisplayArray[i].Refresh();
	        }
			
	        PreSpawnPlace[] preSpawnPlaceArray = FindObjectsOfType(typeof(PreSpawnPlace)) as  PreSpawnPlace[];
	        if (preSpawnPlaceArray != null) {
	            for (int i = 0; i < preSpawnPlaceArray.Length; i++)
					preSpawnPlaceArray[i].RefreshUsername();
	        }
			
			LocalizedSprite[] localizedSpriteArray = FindObjectsOfType(typeof(LocalizedSprite)) as  LocalizedSprite[];
	        if (localizedSpriteArray != null) {
	            for (int i = 0; i < localizedSpriteArray.Length; i++)
					localizedSpriteArray[i].SetLocalizedSprite();
	        }

			if(null != buttonToggleLanguage)
				buttonToggleLanguage.IsOn = LanguageCode.EN == Language.CurrentLanguage();
			
			// Stores the language enum's integer value, as a string, under the _Language_ key.
			MatchConfig.PlayerPrefSave("_Language_", ((int)Language.CurrentLanguage()).ToString(), true);
		}

		//show selection switch
		if(Language.CurrentLanguage() == LanguageCode.EN){
			// Slides the marker to 0.47 units below the chosen button over 0.3 seconds; any other
			// language code leaves it in place.
			LeanTween.moveY(sspriteSelection.gameObject, buttonEnglish.transform.position.y - 0.47f, 0.3f);
		}else if(Language.CurrentLanguage() == LanguageCode.BN){
			LeanTween.moveY(sspriteSelection.gameObject, buttonBangla.transform.position.y - 0.47f, 0.3f);
		}
		
	}
	
	IEnumerator HideMessageBox(){
		// The message box closes half a second later, while the language switch below runs at
		// once.
		yield return new WaitForSeconds(0.5f);
		msgBox.Cancelled();
	}
	
	void LangEnglishSelected(){
		MenuHandler.bLanguageSelectPending = false;
		StartCoroutine(HideMessageBox());

		// Switching first means the refreshed components and the saved value read the new
		// language.
		Language.SwitchLanguage(LanguageCode.EN);
		LanguageSwitched(false);
		
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		// The event reports the language read back after the switch, not the requested constant.
		dictionary.Add ("Lang",  Language.CurrentLanguage().ToString());
		Parse.ParseAnalytics.TrackEventAsync("LanguageSelected", dictionary);
	}
	
	void LangBanglaSelected(){
		MenuHandler.bLanguageSelectPending = false;
		StartCoroutine(HideMessageBox());
		
		Language.SwitchLanguage(LanguageCode.BN);
		LanguageSwitched(false);
		
		Dictionary<string, string> dictionary = new Dictionary<string, string> ();
		dictionary.Add ("Lang",  Language.CurrentLanguage().ToString());
		Parse.ParseAnalytics.TrackEventAsync("LanguageSelected", dictionary);
	}
	
}
