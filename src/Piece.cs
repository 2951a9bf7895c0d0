/*
 * A board piece that walks a linked graph of PiecePlace squares, one square per hop. SetColor
 * picks the sprite and size off the board. Spawn puts the piece on its colour's starting square.
 * CalculateMove builds the queue of squares for a roll, and a tap (TouchUp) either spawns the
 * piece or calls Move to start the walk. Update then tweens through that queue and, at the end,
 * joins the last square and notifies GameController. movedPlace stores progress as a step count,
 * with 255 meaning off the board, and LoadServerPosition rebuilds placement from that count.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Colours count up from 0, so Total is 5. SetColor and GetColor handle only the four named player
/// colours; White is the neutral colour PiecePlace starts with.
/// </summary>
public enum ePieceColor
{
	Blue =0,
	Red,
	Green,
	Yellow,
	White,
	Total
}

public class Piece : MonoBehaviour
{
	[HideInInspector] public ePieceColor pColor;
	public tk2dSprite spriteMain;
	public tk2dSprite spriteShadow;

	/// <summary>
	/// Squares still to visit, filled by CalculateMove and taken from the front by Update.
	/// </summary>
	List<PiecePlace> listPlaceToGo = new List<PiecePlace>();

	 bool isSpawned =false;
	[HideInInspector] public bool isAtHome = false;
	PiecePlace currentPlace =null;

	/// <summary>
	/// Set by Move and cleared by Update once the queue is empty and the arrival steps have run.
	/// </summary>
	bool movePending = false;
	/// <summary>
	/// Position captured in SetColor; Reset returns the piece here and posZadjust uses its z as the
	/// base depth.
	/// </summary>
	Vector3 initPos;
	PreSpawnPlace spawner;
	/// <summary>
	/// Ratio of shadow scale to main sprite scale, captured in Awake before any rescale so the
	/// shadow keeps its proportion after every resize.
	/// </summary>
	Vector3 shadowScale;

	/// <summary>
	/// Steps from the starting square, where 255 means not on the board. Spawn sets 0 and Move adds
	/// the dice value, so a spawn followed by rolls of 4 and 3 gives 7.
	/// </summary>
	public byte movedPlace = 255;
	[HideInInspector] public int index;
	public BoxCollider touchCollider;

	public GameObject goSpinner;
	public AudioClip acSpawn;
	public Object objHomeEffect;

	[HideInInspector] public int botPriority;
	//---------------------------------------------
	// Use this for initialization
	void Awake () 
	{
		// Must run before SetColor below, because SetColor changes spriteMain.scale. For example,
		// a shadow scale of 1.2 over a main scale of 1.0 stores 1.2.
		shadowScale = new Vector3(
			spriteShadow.scale.x/spriteMain.scale.x,
			spriteShadow.scale.y/spriteMain.scale.y,
			1f
			);

		// Applies the inspector colour; spawner is still its default null here.
		SetColor(pColor,spawner);

	}
	
	void Start () 
	{
	
	}

	void Update()
	{
		// Each hop waits for the previous tween to end, so the piece steps square by square at
		// 0.05 s per square.
		if(movePending && ! LeanTween.isTweening(gameObject))
		{
			if(listPlaceToGo.Count >0 )
			{
				Vector3 desPos = posZadjust(listPlaceToGo[0].transform.position);
				LeanTween.move(gameObject, desPos, 0.05f);
				// currentPlace follows the square just targeted, so it is the final square once
				// the queue empties.
				currentPlace = listPlaceToGo[0];
				listPlaceToGo.RemoveAt(0);
			}
			else
			{
				movePending = false;
				if(null != currentPlace)
				{
					// justArrived is true, so AddToPlace runs its capture, home sound and
					// statistics logic for this landing.
					currentPlace.AddToPlace(this, true);
				}

				if(GameController.instance.GameClientInstance.IsMyTurn && isAtHome)
				{
					GameObject go = Instantiate(objHomeEffect, new Vector3(transform.position.x, transform.position.y, -0.2f), Quaternion.identity) as GameObject;
					Destroy(go, 1f);
				}

				// The move is reported finished before the result check runs.
				GameController.instance.PieceMoveFinished(this);

				GameController.instance.CheckResult();


			}
		}

	}
	//---------------------------------------------
	public void SetColor(ePieceColor color, PreSpawnPlace parentSpawner)
	{
		pColor = color;
		spawner = parentSpawner;

		// White and Total keep whatever sprite is already set.
		switch(color)
		{
		case ePieceColor.Blue:
			spriteMain.SetSprite("blue");
			break;

		case ePieceColor.Green:
			spriteMain.SetSprite("green");
			break;

		case ePieceColor.Red:
			spriteMain.SetSprite("red");
			break;

		case ePieceColor.Yellow:
			spriteMain.SetSprite("yellow");
			break;
		}

		// Rescales so the sprite bounds span PiecePlaceSize × 0.95 × 1.62 world units (about 0.923
		// at size 0.6). With scale 1 and bounds 0.5 wide, the new x scale is 0.6 × 1 / 0.5 × 1.539
		// ≈ 1.85.
		Vector3 spriteSize = this.spriteMain.GetBounds().size;
		Vector3 desScale = new Vector3(
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.x/spriteSize.x *0.95f * 1.62f,
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.y/spriteSize.y *0.95f * 1.62f,
			1f
			);

		this.spriteMain.scale = desScale;

		this.spriteShadow.scale = new Vector3(
			shadowScale.x *spriteMain.scale.x,
			shadowScale.y *spriteMain.scale.y,
			1f
			);

		// Wherever the piece stands when coloured becomes its off-board resting spot.
		initPos = transform.position;

		// The spinner is switched on briefly because GetComponentsInChildren without
		// includeInactive skips inactive objects; without this the tint would not reach its
		// sprites.
		goSpinner.SetActive(true);
		tk2dSprite[] sprts = goSpinner.GetComponentsInChildren<tk2dSprite>();

		Color col = GetColor(pColor);
		if(sprts != null)
		{
			foreach(tk2dSprite sprt in sprts)
			{
				sprt.color = col;
			}
		}

		goSpinner.SetActive(false);

	}
	//---------------------------------------------
	public static Color GetColor(ePieceColor pColor)
	{
		Color colour  = Color.black;

		switch(pColor)
		{
		case ePieceColor.Blue:
			colour = new Color(0.35f, 0.65f, 1f);
			break;

		case ePieceColor.Red:
			colour = new Color(1f, 0.35f, 0.35f);
			break;

		case ePieceColor.Green:
			colour = new Color(0.35f, 0.89f, 0.35f);
			break;

		case ePieceColor.Yellow:
			colour = new Color(1f, 1f, 0.4f);
			break;
		}

		return colour;
	}
	//---------------------------------------------
	public Vector3 posZadjust(Vector3 newPos)
	{
		newPos.z = initPos.z + newPos.y/1000f;
		return newPos;
	}
	//---------------------------------------------
	public void Reset(bool animate)
	{
		Vector3 spriteSize = this.spriteMain.GetBounds().size;
		Vector3 desScale = new Vector3(
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.x/spriteSize.x*0.95f*1.62f,
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.y/spriteSize.y*0.95f*1.62f,
			1f
			);

		this.spriteMain.scale = desScale;
		this.spriteShadow.scale = new Vector3(
			shadowScale.x *spriteMain.scale.x,
			shadowScale.y *spriteMain.scale.y,
			1f
			);

		if(null != currentPlace)
		{
			currentPlace.LeavePlace(this);
		}
		isSpawned = false;
		isAtHome = false;
		currentPlace = null;

		movePending = false;
		listPlaceToGo.Clear();
		movedPlace = 255;

		Vector3 newPos = posZadjust(initPos);
		if(animate)
		{
			LeanTween.move(gameObject, newPos, 0.3f);
		}
		else
		{
			transform.position = newPos;
		}

	}
	//---------------------------------------------
	public void Spawn(bool animate)
	{
		Vector3 spriteSize = spriteMain.GetBounds().size;
		Vector3 desScale = new Vector3(
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.x/spriteSize.x ,
			PiecePlace.PiecePlaceSize*this.spriteMain.scale.y/spriteSize.y ,
			1f
			);

		this.spriteMain.scale = desScale;
		this.spriteShadow.scale = new Vector3(
			shadowScale.x *spriteMain.scale.x,
			shadowScale.y *spriteMain.scale.y,
			1f
			);

		PiecePlace firstPlace = GameController.instance.GetStartingPlace(pColor);
		Vector3 desPos = posZadjust(firstPlace.transform.position);

		if(animate)
		{
			LeanTween.move(gameObject, desPos, 0.2f);
		}
		else
		{
			transform.position = desPos;
		}

		isSpawned = true;

		currentPlace = firstPlace;
		movedPlace = 0;
		firstPlace.AddToPlace(this, animate);

	}
	//---------------------------------------------
	public bool CalculateMove(int numToMove)
	{
		// Moves are refused unless GameController reports a move available or it is a bot's turn.
		if(!GameController.instance.moveAvailable && ! GameController.instance.GameClientInstance.IsBotsTurn)
		{
			return false;
		}

		if(!isSpawned)
		{
			return false;
		}

		if(isAtHome)
		{
			return false;
		}

		listPlaceToGo.Clear();
		int moveIndex = numToMove;

		if(null == currentPlace)
		{
			currentPlace = GameController.instance.GetStartingPlace(pColor);
		}
		PiecePlace thisPlace = currentPlace;

		for(;moveIndex>0; moveIndex--)
		{
			if(thisPlace.nextPlace.Count == 0)
			{
				break;
			}
			
			if(thisPlace.nextPlace.Count >0)
			{
				bool added = false;
				for(int i=0;i<thisPlace.nextPlace.Count; i++)
				{
					// At a fork, the branch into this colour's own home lane is taken first.
					if(thisPlace.nextPlace[i].isTowardsHome && thisPlace.nextPlace[i].pColor == pColor)
					{
						listPlaceToGo.Add(thisPlace.nextPlace[i]);
						added = true;
						break;
					}
				}

				if(!added)
				{
					// Otherwise the first branch that stays on the main track is taken, so other
					// colours' lanes are never entered.
					for(int i=0;i<thisPlace.nextPlace.Count; i++)
					{
						if(!thisPlace.nextPlace[i].isTowardsHome)
						{
							listPlaceToGo.Add(thisPlace.nextPlace[i]);
							break;
						}
					}
				}
			}
			else
			{
				listPlaceToGo.Add(thisPlace.nextPlace[0]);
			}
			// The next step starts from the square just queued.
			thisPlace = listPlaceToGo[listPlaceToGo.Count -1];

		} // for(;moveIndex>0; moveIndex--)

		// A leftover count means the walk ran out of squares. The "no move" message is shown only
		// to the local player.
		if(moveIndex > 0)
		{
			GameController.instance.ShowDebugText("No valid move possible");

			if(GameController.instance.GameClientInstance.IsMyTurn) GameController.instance.ShowMessage("NO_MOVE_MSG");
			listPlaceToGo.Clear();

			return false;
		}
		
		return true;

	}
	//---------------------------------------------
	bool Move()
	{
		if(isAtHome)
		{
			return false;
		}

		if(listPlaceToGo.Count > 0)
		{
			GameController.instance.StopTimer();


			if(null != GameController.instance && GameController.instance.GameClientInstance != null && GameController.instance.GameClientInstance.IsMyTurn)
			{
				MenuHandler.myProfile.TotalMoves ++;
			}

			movePending = true;
			// The 255 marker is cleared first, because adding to it would wrap the byte, for
			// example 255 + 3 giving 2.
			if(movedPlace == 255)
			{
				movedPlace = 0;
			}

			movedPlace += (byte)GameController.instance.diceNumToMove;

			if(null != currentPlace)
			{
				currentPlace.LeavePlace(this);
			}

			return true;
		}
		
		return false;
	}
	//---------------------------------------------
	public bool HasValidMove(int diceNumToMove)
	{
		return (isSpawned && listPlaceToGo.Count > 0) || (!isSpawned && diceNumToMove == 6);
	}
	//---------------------------------------------
	void TouchDown()
	{

	}
	//---------------------------------------------
	void TouchUp()
	{
		if(!GameController.instance.CanTakeAction())
		{
			return;
		}

		if(!GameController.instance.bServerSyncPending)
		{
			if(!GameController.instance.GameClientInstance.IsMyTurn)
			{
				GameController.instance.ShowDebugText( pColor.ToString()+"-"+index+" : Not my turn");
				return;
			}

			if(LeanTween.isTweening(gameObject))
			{
				GameController.instance.ShowDebugText( pColor.ToString()+"-"+index+" : Still tweening");
				return;
			}
		}

		if(isAtHome)
		{
			GameController.instance.ShowDebugText( pColor.ToString()+"-"+index+" : at home");
			return;
		}

		if(GameController.instance.turnColor == pColor)
		{
			if(!isSpawned)
			{
				if(GameController.instance.diceNumToMove == 6)
				{
					GameController.instance.StopTimer();

					Spawn(true);
					if(GameController.soundEnabled && GameController.instance.GameClientInstance.IsMyTurn)
					{
						audio.PlayOneShot(acSpawn);
					}

					if(GameController.instance.GameClientInstance.IsMyTurn)
					{
						PiecePlace startPlace = GameController.instance.GetStartingPlace(pColor);
						GameObject go = Instantiate(objHomeEffect, new Vector3(startPlace.transform.position.x, startPlace.transform.position.y, -0.2f), Quaternion.identity) as GameObject;
						Destroy(go, 1f);
					}

					if(null != GameController.instance && GameController.instance.GameClientInstance != null && GameController.instance.GameClientInstance.IsMyTurn)
					{
						MenuHandler.myProfile.TotalSpawns ++;
					}

					// A spawn has no Update walk, so the move is reported finished here.
					GameController.instance.PieceMoveFinished(this);

				}
			}
			else
			{
				Move();
			}
		}
	}
	//---------------------------------------------
	public bool IsSpawned()
	{
		return isSpawned;
	}
	//---------------------------------------------
	public PiecePlace GetPlaceByPosition(byte position)
	{
		int moveIndex = position;
		 
		PiecePlace toBeMoved =null;

		PiecePlace thisPlace = GameController.instance.GetStartingPlace(pColor);
		
		for(;moveIndex>0; moveIndex--)
		{
			if(thisPlace.nextPlace.Count == 0)
			{
				break;
			}
			
			if(thisPlace.nextPlace.Count >0)
			{
				bool added = false;
				for(int i=0;i<thisPlace.nextPlace.Count; i++)
				{
					if(thisPlace.nextPlace[i].isTowardsHome && thisPlace.nextPlace[i].pColor == pColor)
					{
						toBeMoved = thisPlace.nextPlace[i];
						added = true;
						break;
					}
				}
				
				if(!added)
				{
					for(int i=0;i<thisPlace.nextPlace.Count; i++)
					{
						if(!thisPlace.nextPlace[i].isTowardsHome)
						{
							toBeMoved = thisPlace.nextPlace[i];
							break;
						}
					}
				}
			}
			else
			{
				toBeMoved = thisPlace.nextPlace[0];
			}

			thisPlace = toBeMoved;
		}
		return toBeMoved;

	}
	//---------------------------------------------
	public void LoadServerPosition(byte position)
	{
		Reset(false);

		if(position != 255)
		{
			if(!isSpawned)
			{
				if(GameController.instance.diceNumToMove == 6)
				{
					Spawn(false);
					GameController.instance.PieceMoveFinished(this);
				}
				else
				{
					Spawn(false);
				}
			}

			movedPlace = position;

			// Leaves the starting square that Spawn joined, before joining the square that was
			// walked to.
			if(null != currentPlace)
			{
				currentPlace.LeavePlace(this);
			}

			int moveIndex = position;
			PiecePlace thisPlace = GameController.instance.GetStartingPlace(pColor);
			
			for(;moveIndex>0; moveIndex--)
			{
				if(thisPlace.nextPlace.Count == 0)
				{
					break;
				}
				
				if(thisPlace.nextPlace.Count >0)
				{
					bool added = false;
					for(int i=0;i<thisPlace.nextPlace.Count; i++)
					{
						if(thisPlace.nextPlace[i].isTowardsHome && thisPlace.nextPlace[i].pColor == pColor)
						{
							currentPlace = thisPlace.nextPlace[i];
							added = true;
							break;
						}
					}
					
					if(!added)
					{
						for(int i=0;i<thisPlace.nextPlace.Count; i++)
						{
							if(!thisPlace.nextPlace[i].isTowardsHome)
							{
								currentPlace = thisPlace.nextPlace[i];
								break;
							}
						}
					}
				}
				else
				{
					currentPlace = thisPlace.nextPlace[0];
				}

				thisPlace = currentPlace;
			}

			if(null != currentPlace)
			{
				// Stops any running tween so it cannot drag the piece away from the snapped
				// position.
				LeanTween.cancel(gameObject);
				currentPlace.AddToPlace(this, false);

				if(null != currentPlace)
				{
					// Reads the home flag straight from the square, which also covers a position
					// that ends on the home square.
					isAtHome = currentPlace.isHome;

					Vector3 desPos = posZadjust(currentPlace.transform.position);
					transform.position = desPos;
				}
			}
		}


	}
	//---------------------------------------------
	public bool IsTowardsHome()
	{
		if(null == currentPlace)
		{
			return false;
		}

		return currentPlace.isTowardsHome;
	}
	//---------------------------------------------
	public bool IsAtPlace(PiecePlace place)
	{
		return currentPlace == place;
	}
	//---------------------------------------------
	public PiecePlace GetNextPlace(PiecePlace placeFrom, byte withinBlocks)
	{
		int moveIndex = withinBlocks;
		
		PiecePlace toBeMoved =null;
		
		PiecePlace thisPlace = (null == placeFrom) ? currentPlace : placeFrom;
		if(null == thisPlace) 
		{
			return null;
		}

		for(;moveIndex>0; moveIndex--)
		{
			if(thisPlace.nextPlace.Count == 0)
			{
				break;
			}
			
			if(thisPlace.nextPlace.Count >0)
			{
				bool added = false;
				for(int i=0;i<thisPlace.nextPlace.Count; i++)
				{
					if(thisPlace.nextPlace[i].isTowardsHome && thisPlace.nextPlace[i].pColor == pColor)
					{
						toBeMoved = thisPlace.nextPlace[i];
						added = true;
						break;
					}
				}
				
				if(!added)
				{
					for(int i=0;i<thisPlace.nextPlace.Count; i++)
					{
						if(!thisPlace.nextPlace[i].isTowardsHome)
						{
							toBeMoved = thisPlace.nextPlace[i];
							break;
						}
					}
				}
			}
			else
			{
				toBeMoved = thisPlace.nextPlace[0];
			}
			
			thisPlace = toBeMoved;
		}

		if(moveIndex > 0)
		{
			return null;
		}

		return thisPlace;
	}
	//---------------------------------------------
	public bool MayCatchEnemy(PiecePlace placeFrom, byte withinBlocks)
	{
		int moveIndex = withinBlocks;
		
		PiecePlace toBeMoved =null;
		
		PiecePlace thisPlace = (null == placeFrom) ? currentPlace : placeFrom;
		if(null == thisPlace) 
		{
			return false;
		}

		for(;moveIndex>0; moveIndex--)
		{
			if(thisPlace.nextPlace.Count == 0)
			{
				break;
			}
			
			if(thisPlace.nextPlace.Count >0)
			{
				bool added = false;
				for(int i=0;i<thisPlace.nextPlace.Count; i++)
				{
					if(thisPlace.nextPlace[i].isTowardsHome && thisPlace.nextPlace[i].pColor == pColor)
					{
						toBeMoved = thisPlace.nextPlace[i];
						added = true;
						break;
					}
				}
				
				if(!added)
				{
					for(int i=0;i<thisPlace.nextPlace.Count; i++)
					{
						if(!thisPlace.nextPlace[i].isTowardsHome)
						{
							toBeMoved = thisPlace.nextPlace[i];
							break;
						}
					}
				}
			}
			else
			{
				toBeMoved = thisPlace.nextPlace[0];
			}
			
			thisPlace = toBeMoved;

			if(thisPlace.HasEnemyPieces(pColor))
			{
				return true;
			}
		} // for(;moveIndex>0; moveIndex--)

		if(moveIndex > 0)
		{
			return false;
		}
		
		return false;
	}
	//---------------------------------------------
	public bool HasCloseEnemyBehind(PiecePlace placeFrom, byte withinBlocks)
	{
		int moveIndex = withinBlocks;

		PiecePlace thisPlace = (null == placeFrom) ? currentPlace : placeFrom;
		if(null == thisPlace) 
		{
			return false;
		}
		
		for(;moveIndex>0; moveIndex--)
		{
			thisPlace = thisPlace.prevPlace;
			if(null == thisPlace)
			{
				break;
			}

			
			if(thisPlace.HasEnemyPieces(pColor))
			{
				return true;
			}
		} // for(;moveIndex>0; moveIndex--)

		
		return false;
	}
	//---------------------------------------------
	public bool IsAtSafePlace()
	{
		if(null == currentPlace)
		{
			return false;
		}
		
		return currentPlace.isSafe;
	}

}
