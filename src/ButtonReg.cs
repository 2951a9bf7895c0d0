/*
 * Sends a click on this object's tk2dUIItem to Clicked, which passes the assigned region to
 * MenuHandler.RegionSelected.
 */
using UnityEngine;

public class ButtonReg : MonoBehaviour {

	public RegionCode region;

	void Start () 
	{
		GetComponent<tk2dUIItem>().sendMessageTarget = gameObject;
		GetComponent<tk2dUIItem>().SendMessageOnClickMethodName = "Clicked";
	}
	
	void Update () 
	{
	}

	void Clicked() 
	{
		MenuHandler.instance.RegionSelected (region);
	}
}
