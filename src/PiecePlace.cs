/*
 * One board square. It keeps the pieces standing on it, its links to following squares, and its
 * safe, lane and home flags. AddToPlace handles arrivals, including sending other-colour pieces
 * back, and RearrangePieces spreads several pieces across the square. LeavePlace removes a piece
 * and spreads the rest again. PlaceRow creates the squares and links them through AddNextPlace.
 */
using UnityEngine;
using System.Collections.Generic;

public class PiecePlace : MonoBehaviour
{
	public ePieceColor pColor = ePieceColor.White;
	public tk2dSprite spriteMain;
	public bool isSafe;

	/// <summary>
	/// Holds more than one entry where the track forks into a colour's home lane.
	/// </summary>
	[HideInInspector] public List<PiecePlace> nextPlace = new List<PiecePlace>();
	List<Piece> listPieces = new List<Piece>();

	/// <summary>
	/// Shared unit used for square spacing in PlaceRow and for sizing pieces and squares.
	/// </summary>
	public static float PiecePlaceSize = 0.6f;
	[HideInInspector] public bool isTowardsHome = false;
	[HideInInspector] public PiecePlace prevPlace;

	public bool isFacingHorizontal;
	public bool isHome;

	/// <summary>
	/// Counts every square's Awake across all instances and is never reset here, so names run
	/// "Place 1", "Place 2" and so on. The n0 format uses the current culture's group separators.
	/// </summary>
	public static int placeIndex;
	public AudioClip acOnePieceHome;
	public AudioClip acPieceDead;
	//---------------------------------------------
	void Awake()
	{
		placeIndex ++;
		this.name = "Place " + placeIndex.ToString("n0");
	}
	//---------------------------------------------
	// Use this for initialization
	void Start () 
	{
		SetColor(pColor);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	//---------------------------------------------
	public void AddNextPlace(PiecePlace next)
	{
		nextPlace.Add(next);
		next.prevPlace = this;
	}
	//---------------------------------------------
	public void SetColor(ePieceColor color)
	{
		pColor = color;

		switch(color)
		{
		case ePieceColor.Blue:
			spriteMain.color = Color.blue;
			break;
			
		case ePieceColor.Green:
			spriteMain.color = Color.green;
			break;
			
		case ePieceColor.Red:
			spriteMain.color = Color.red;
			break;
			
		case ePieceColor.Yellow:
			spriteMain.color = Color.yellow;
			break;
		}
		// Scales the square sprite to 0.95 × PiecePlaceSize, leaving a small gap between
		// neighbours.
		Vector3 spriteSize = this.spriteMain.GetBounds().size;
		Vector3 desScale = new Vector3(
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.x/spriteSize.x *0.95f,
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.y/spriteSize.y *0.95f,
			1f
			);
		
		this.spriteMain.scale = desScale;

	}
	//---------------------------------------------
	public void LeavePlace(Piece pc)
	{
		listPieces.Remove(pc);
		// Spreads out whichever pieces remain on the square.
		if(listPieces.Count > 0)
		{
			RearrangePieces();
		}
	}
	//---------------------------------------------
	public bool HasEnemyPieces(ePieceColor clrMine)
	{
		for(int i=0;i<listPieces.Count; i++)
		{
			if(null != listPieces[i] && listPieces[i].pColor != clrMine)
			{
				return true;
			}
		}

		return false;
	}
	//---------------------------------------------
	public int MaxValueOfEnemy(ePieceColor clrMine)
	{
		int maxPlace = 0;
		for(int i=0;i<listPieces.Count; i++)
		{
			if(null != listPieces[i] && listPieces[i].pColor != clrMine && maxPlace < listPieces[i].movedPlace)
			{
				maxPlace = listPieces[i].movedPlace;
			}
		}
		
		return maxPlace;
	}
	//---------------------------------------------
	void RearrangePieces()
	{
		if(listPieces.Count == 1)
		{
			Vector3 newPos = listPieces[0].transform.position;
			if(isFacingHorizontal)
			{
				newPos.y = transform.position.y;
			}
			else
			{
				newPos.x = transform.position.x;
			}

			listPieces[0].transform.position = listPieces[0].posZadjust(newPos);
			return;
		}

		float divSize = PiecePlaceSize * 0.85f;
		float firstX = -listPieces.Count/2f - 0.5f;

		for(int i=0;i<listPieces.Count; i++)
		{
			Vector3 newPos = listPieces[i].transform.position;

			if(isFacingHorizontal)
			{
				newPos.y = transform.position.y + (firstX + (i+1)) * divSize /listPieces.Count;
			}
			else
			{
				newPos.x = transform.position.x + (firstX + (i+1)) * divSize /listPieces.Count;
			}
			listPieces[i].transform.position = listPieces[i].posZadjust(newPos);
		}
	}
	//---------------------------------------------
	public void AddToPlace(Piece pc, bool justArrived)
	{
		if(listPieces.Contains(pc))
		{
			return;
		}

		if(isHome)
		{
			pc.isAtHome = true;
			if(GameController.soundEnabled && justArrived)
			{
				audio.PlayOneShot(acOnePieceHome);
			}

			if(null != GameController.instance && GameController.instance.GameClientInstance != null && GameController.instance.GameClientInstance.IsMyTurn)
			{
				MenuHandler.myProfile.TotalPieceHome ++;
			}
		}

		if(isSafe && null != GameController.instance && GameController.instance.GameClientInstance != null && GameController.instance.GameClientInstance.IsMyTurn)
		{
			MenuHandler.myProfile.TotalSafePlaces ++;
		}

		if(listPieces.Count >0 && justArrived)
		{
			// Compares only the first occupant's colour with the newcomer's.
			if(!isSafe && listPieces[0].pColor != pc.pColor)
			{
				listPieces.Add(pc);
				bool deadSoundPlayed = false;
				// Walks backwards so RemoveAt does not shift entries not yet visited. Every piece
				// whose colour is not turnColor is removed and Reset.
				for(int i=listPieces.Count-1; i>= 0; i--)
				{
					Piece aPiece = listPieces[i];
					if(aPiece.pColor != GameController.instance.turnColor)
					{
						listPieces.RemoveAt(i);
						deadSoundPlayed = true;
						aPiece.Reset(true);
					}
				}
				
				RearrangePieces();

				if(deadSoundPlayed && GameController.soundEnabled)
				{
					audio.PlayOneShot(acPieceDead);
				}

				if(deadSoundPlayed && null != GameController.instance && GameController.instance.GameClientInstance != null && GameController.instance.GameClientInstance.IsMyTurn)
				{
					MenuHandler.myProfile.TotalPieceCuts ++;
				}

				RearrangePieces();
				return ;
			}
			else
			{
				listPieces.Add(pc);
				RearrangePieces();
			}
		}
		else
		{
			listPieces.Add(pc);
			if(! justArrived)
			{
				if(1< listPieces.Count)
				{
					RearrangePieces();
				}
			}
		}
	}
}
