/*
 * Records a star rating. It tints the first `stars` sprites yellow, stores the count in the
 * profile and marks user data NotUpdated. After one second it hides itself and messages the next
 * target.
 */
using UnityEngine;
using System.Collections;

public class GamerFeedback : MonoBehaviour
{
	public GameObject doneNextTarget;
	public string doneNextMethodName;
	public tk2dSprite[] listStars;

	public void StarClicked(int stars)
	{
		for (int i = 0; i < listStars.Length; i++) {
			listStars[i].color = i < stars ? Color.yellow : Color.gray;
		}
		MenuHandler.myProfile.RatedStar = stars;
		MenuHandler.DataStatus = UserDataUpdateStatus.NotUpdated;
		StartCoroutine(Done());
	}

	IEnumerator Done()
	{
		yield return new WaitForSeconds(1.0f);
		gameObject.SetActive(false);
		doneNextTarget.SendMessage(doneNextMethodName);
	}
}
