/*
 * Makes a popup modal and stacks it in front of the scene. On enable it switches off the enabled
 * colliders of every tk2dUIItem outside the popup, except those in listItemCanBeClicked. It also
 * takes the next depth from the shared MessageBox.listPopupZs and centres itself on the
 * orthographic camera. On disable it turns those colliders back on and frees its depth.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopupMenu : MonoBehaviour
{
	public List<Collider> listItemCanBeClicked;

	List<BoxCollider> listButtons = new List<BoxCollider>();
	void Start()
	{

	}
	//---------------------------------------------
	void Update()
	{

	}
	//---------------------------------------------
	void OnEnable()
	{
		tk2dUIItem[] obs = FindObjectsOfType(typeof(tk2dUIItem)) as tk2dUIItem[];
		Transform thisTransform = transform;
		listButtons.Clear();

		foreach(tk2dUIItem ob in obs)
		{
			Transform t = ob.transform;
			if(!t.IsChildOf(thisTransform))
			{
				BoxCollider boxCollider = ob.GetComponent<BoxCollider>();
				// Only colliders this popup switched off are recorded, so OnDisable re-enables
				// nothing that was already off.
				if(! listItemCanBeClicked.Contains(boxCollider) && boxCollider.enabled)
				{
					listButtons.Add(boxCollider);
					boxCollider.enabled = false;
				}
			}
		}
		
		// The first popup sits at z = -5 and each stacked popup one lower, giving -5, -6, -7.
		int newZ = (MessageBox.listPopupZs.Count == 0 ? -5 : MessageBox.listPopupZs[MessageBox.listPopupZs.Count -1]-1);
		MessageBox.listPopupZs.Add(newZ);
		
		Vector3 pos = transform.position;
		pos.z = newZ;
		transform.position = pos;
		
		if(GameController.soundEnabled && null != audio && audio.enabled)
		{
			audio.Play();
		}

		Camera mainCam = Camera.main;
		// The first orthographic camera found is preferred, with Camera.main as the fallback.
		Camera[] cams = FindObjectsOfType(typeof(Camera)) as Camera[];
		foreach(Camera cam in cams)
		{
			if(cam.isOrthoGraphic)
			{
				mainCam = cam;
				break;
			}
		}
		
		Vector3 camPos = mainCam.transform.position;
		camPos.z = thisTransform.position.z;
		
		thisTransform.position = camPos;
		thisTransform.eulerAngles = mainCam.transform.eulerAngles;

	}
	//---------------------------------------------
	void OnDisable()
	{
		foreach(BoxCollider col in listButtons)
		{
			if(null != col)
			{
				col.enabled = true;
			}
		}

		listButtons.Clear();
		Vector3 pos = transform.position;
		// The depth is found again from the current z, then put back to -5.
		MessageBox.listPopupZs.Remove((int)pos.z);
		pos.z = -5f;
		transform.position = pos;
		
	}
	//---------------------------------------------
	IEnumerator DisableAfterSec(float sec)
	{
		yield return new WaitForSeconds(sec);
		gameObject.SetActive(false);
	}
	//---------------------------------------------
	public void Disable(float sec)
	{
		StartCoroutine(DisableAfterSec(sec));
	}
	//---------------------------------------------
}
