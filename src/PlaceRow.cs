/*
 * Builds one straight row of board squares from the "PiecePlace" resource and links them into the
 * track. The row type decides the square count, which squares are safe, coloured or home, and the
 * direction of the links.
 */
using UnityEngine;
using System.Collections.Generic;

public enum eRowType
{
	Starting = 0,
	TowardsHome,
	Normal
}
//---------------------------------------------
public class PlaceRow : MonoBehaviour
{
	public eRowType rType;
	public bool isHorizontal;
	Transform thisTransform;
	public PiecePlace placeStarting;

	public bool isPositiveDirection = true;
	public ePieceColor startingColor = ePieceColor.Red;
	public ePieceColor towardsHomeColor = ePieceColor.Red;

	[HideInInspector] public List<PiecePlace> listPlaces = new List<PiecePlace>();
	//---------------------------------------------
	void Start()
	{
		thisTransform = transform;
	}
	//---------------------------------------------
	public void SetData(eRowType rowType, bool horizontal, bool positiveDir, ePieceColor startColor, ePieceColor homeColor)
	{
		Object objPiecePlace = Resources.Load("PiecePlace");

		thisTransform = transform;

		rType = rowType;
		isHorizontal = horizontal;
		isPositiveDirection = positiveDir;
		startingColor = startColor;
		towardsHomeColor = homeColor;

		// Home lanes have 7 squares; other rows have 6.
		int numBlocks = 6;
		if(rType == eRowType.TowardsHome)
		{
			numBlocks = 7;
		}

		for(int i=0; i<numBlocks;i++)
		{
			// Squares are spaced one PiecePlaceSize apart, along y or along x when horizontal, and
			// negated for negative direction. For example, i = 3 at size 0.6 gives 1.8.
			Vector3 pos = new Vector3(0,i * PiecePlace.PiecePlaceSize * (isPositiveDirection ? 1 : -1),-0.1f);

			if(isHorizontal)
			{
				pos = new Vector3(i * PiecePlace.PiecePlaceSize * (isPositiveDirection ? 1 : -1), 0f, -0.1f);
			}


			GameObject go  = Instantiate(objPiecePlace, 
			                             thisTransform.position + pos, 
			                             Quaternion.identity) as GameObject;

			PiecePlace place = go.GetComponent<PiecePlace>();
			place.isFacingHorizontal = isHorizontal;
			if(rType == eRowType.Starting)
			{
				// In a starting row only the second square (i = 1) becomes the coloured, safe
				// starting square.
				if( i ==1)
				{
					place.isSafe = true;
					place.SetColor(startingColor);
					placeStarting = place;
				}
			}
			else
			if(rType == eRowType.TowardsHome)
			{
				// In a home lane every square after the first is safe, coloured and marked as
				// lane. The last square (i = 6) is home, and the first stays a neutral track
				// square.
				if(i != 0)
				{
					place.isSafe = true;
					place.isTowardsHome = true;
					place.SetColor(towardsHomeColor);
				}

				if(numBlocks -1 == i)
				{
					place.isHome = true;
				}

			}

			listPlaces.Add(place);
			go.transform.parent = thisTransform;
		}

		// Normal rows link from the last square to the first, for example 5→4→…→0. The other row
		// types link from the first square to the last.
		if(rType == eRowType.Normal)
		{
			for(int i=(listPlaces.Count-1); i>0;i--)
			{
				listPlaces[i].AddNextPlace(listPlaces[i-1]);
			}
		}
		else
		{
			for(int i=(listPlaces.Count-1); i>0;i--)
			{
				listPlaces[i-1].AddNextPlace(listPlaces[i]);
			}
		}

	}
	//---------------------------------------------
	public PiecePlace GetLastPlace()
	{
		return listPlaces[listPlaces.Count-1];
	}
	//---------------------------------------------
	public PiecePlace GetFirstPlace()
	{
		return listPlaces[0];
	}
	//---------------------------------------------
	void Update ()
	{
	
	}
	//---------------------------------------------
}
