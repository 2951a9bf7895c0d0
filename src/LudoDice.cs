/*
 * Animates a single die for a board game and reports the rolled number to GameController. A local
 * tap or a server message picks the number first and sets the roll counters. Update then chains
 * short random rotation tweens and a final tween to that number's face, and reports the number
 * once they finish. Update only advances the roll while isOnRoll and canRoll are both set and the
 * previous tween has finished. FinishRoll can cut the animation short, and between rolls a
 * countdown turns the idle AutoRotateObject spin back on while ShowPrompt bobs a tap hint.
 */
using System.Collections.Generic;
using UnityEngine;

public class LudoDice : MonoBehaviour {
	public Transform trDice;
	[HideInInspector] public bool isOnRoll = false;
	[HideInInspector] public bool canRoll = false;
	public AudioClip acDiceShake;
	public AudioClip acDiceRoll;
	/// <summary>
	/// One rotation per face, indexed by the rolled number minus one: entry 0 shows a 1 and entry 5
	/// shows a 6.
	/// </summary>
	public List<Vector3> diceRotation;

	private int numberToRoll;
	/// <summary>
	/// Tweens still to play. Starting at 3, Update plays two random tumbles, then the final face
	/// tween, and on reaching 0 reports the number.
	/// </summary>
	private int rollRemaining;

	public GameObject goPromptDiceTap;
	private bool initialized = false;
	private Vector3 promptInitPos;
	
	/// <summary>
	/// Seconds left before the idle spin resumes. It is set to 3 after an animated finish and to 0
	/// when a roll is cancelled or finished early.
	/// </summary>
	private float autoRotateInterval = 0f;

	private void Awake() {
		goPromptDiceTap.SetActive(false);
	}

	/// <summary>
	/// Caches the prompt's starting position once, so ShowPrompt always bobs from the same base.
	/// Update and ShowPrompt both call it because either may run first.
	/// </summary>
	private void Init() {
		if (!initialized) {
			initialized = true;
			promptInitPos = goPromptDiceTap.transform.position;
		}
	}

	// Update is called once per frame
	void Update () {
		if (!initialized) {
			Init ();
		}

		if (canRoll && isOnRoll) {
			// Each step starts only after the previous tween ends, so every step plays in full.
			if (!LeanTween.isTweening (trDice.gameObject)) {
				if (rollRemaining == 1) {
					LeanTween.rotate (trDice.gameObject, diceRotation [(numberToRoll - 1)], 0.1f);
					rollRemaining--;
				} else {
					if (rollRemaining > 0) {
						// Integer Random.Range excludes the upper bound, so this draw and each
						// axis value are 1 or 2. When the axis draw is 1 the target is zero
						// rotation; otherwise each axis gets 90 or 180 degrees.
						int randomInitAxis = Random.Range (1, 3);
						LeanTween.rotate (trDice.gameObject, new Vector3 (Random.Range (1, 3) * 90 * (randomInitAxis == 1 ? 0 : 1), Random.Range (1, 3) * 90 * (randomInitAxis == 1 ? 0 : 1), Random.Range (1, 3) * 90 * (randomInitAxis == 1 ? 0 : 1)), 0.2f);
						rollRemaining--;
					} else {
						isOnRoll = false;
						GameController.instance.DiceRolled (numberToRoll);
						autoRotateInterval = 3f;
						if (GameController.soundEnabled) {
							audio.Stop ();
							audio.clip = acDiceRoll;
							audio.loop = false;
							audio.Play ();
						}
					}
				}
			}
		}
		// The idle countdown only runs between rolls while rolling is allowed.
		if (!isOnRoll && canRoll) {
			autoRotateInterval -= Time.deltaTime;
			if (autoRotateInterval <= 0f) {
				trDice.GetComponent<AutoRotateObject> ().enabled = true;
			}
		}
	}

	/// <summary>
	/// Starts a roll from a tap only when no roll is running, rolling is allowed, the controller
	/// permits an action and it is this player's turn. The number is fixed up front and only
	/// revealed by the animation.
	/// </summary>
	private void DiceClicked () {
		GameController.instance.ShowDebugText ("DiceClicked: " + isOnRoll + ", " + canRoll + ", My Turn: " + GameController.instance.GameClientInstance.IsMyTurn);
		if (!isOnRoll && canRoll) {
			if (GameController.instance.CanTakeAction ()) {
				if (GameController.instance.GameClientInstance.IsMyTurn) {
					numberToRoll = GameController.instance.GetDiceNumToRoll (GameController.instance.myDiceRolls);

					trDice.GetComponent<AutoRotateObject> ().enabled = false;
					LeanTween.rotate (trDice.gameObject, new Vector3 (Random.Range (1, 3) * 90, Random.Range (1, 3) * 90, Random.Range (1, 3) * 90), 0.2f);
					if (GameController.soundEnabled) {
						audio.Stop ();
						audio.clip = acDiceShake;
						audio.loop = true;
						audio.Play ();
					}

					// Three steps: two random tumbles, then the final face, as traced in Update.
					rollRemaining = 3;
					isOnRoll = true;

					LeanTween.cancel (goPromptDiceTap);
					goPromptDiceTap.SetActive (false);

					if (GameController.instance.GameClientInstance.IsMyTurn) {
						GameController.instance.ShowMessage ("TAP_PIECE_MSG");
					}
					GameController.instance.ttimer.SetUserActive ();
					// For profile
					if (null != GameController.instance && null != GameController.instance.GameClientInstance && GameController.instance.GameClientInstance.IsMyTurn) {
						// Profile stats count every local roll, plus ones and sixes separately.
						MenuHandler.myProfile.TotalDiceRolls++;
						if (numberToRoll == 1) {
							MenuHandler.myProfile.TotalOnes++;
						} else if (numberToRoll == 6) {
							MenuHandler.myProfile.TotalSixes++;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Stops a roll without reporting a number. With the interval at 0, Update turns the idle spin
	/// back on next frame if canRoll is still true.
	/// </summary>
	public void CancelDiceRoll() {
		if (!canRoll) {
			return;
		}

		if (!GameController.instance.GameClientInstance.IsMyTurn) {
			return;
		}
		LeanTween.cancel (goPromptDiceTap);
		goPromptDiceTap.SetActive (false);
		isOnRoll = false;
		autoRotateInterval = 0f;
		audio.Stop ();
	}

	/// <summary>
	/// Applies a number decided elsewhere. With showRoll it starts the same three-step animation as
	/// a tap and forces canRoll on so Update drives it. Without showRoll it tweens straight to the
	/// face and reports the number at once.
	/// </summary>
	public void ServerDiceClicked (int rolledNumber, bool showRoll) {
		numberToRoll = rolledNumber;

		trDice.GetComponent<AutoRotateObject> ().enabled = false;
		if (showRoll) {
			LeanTween.rotate (trDice.gameObject, new Vector3 (Random.Range (1, 3) * 90, Random.Range (1, 3) * 90, Random.Range (1, 3) * 90), 0.2f);
			rollRemaining = 3;

			if (GameController.soundEnabled) {
				audio.Stop ();
				audio.clip = acDiceShake;
				audio.loop = true;
				audio.Play ();
			}
			isOnRoll = true;
			canRoll = true;
		} else {
			LeanTween.rotate (trDice.gameObject, diceRotation [(numberToRoll - 1)], 0.1f);
			isOnRoll = false;
			audio.loop = false;
			GameController.instance.DiceRolled (numberToRoll);
			autoRotateInterval = 3f;
		}

		LeanTween.cancel (goPromptDiceTap);
		goPromptDiceTap.SetActive (false);
	}

	/// <summary>
	/// Ends a running roll at once: the tween is cancelled, the final face is set directly and the
	/// number is reported. The isOnRoll guard keeps a roll from being reported twice.
	/// </summary>
	public void FinishRoll() {
		if (!isOnRoll) {
			return;
		}
		GameController.instance.ShowDebugText ("FinishRoll");
		isOnRoll = false;
		// A number above the list's count skips the snap and leaves the die where it is.
		if (numberToRoll <= diceRotation.Count) {
			LeanTween.cancel (trDice.gameObject);
			trDice.gameObject.transform.eulerAngles = diceRotation [(numberToRoll - 1)];
		}

		if (GameController.soundEnabled) {
			audio.Stop ();
			audio.clip = acDiceRoll;
			audio.loop = false;
			audio.Play ();
		}
		GameController.instance.DiceRolled (numberToRoll);
		autoRotateInterval = 0f;					// Start showing automatically the idle rotation
		LeanTween.cancel (goPromptDiceTap);
		goPromptDiceTap.SetActive (false);
	}

	public void ShowPrompt() {
		if (!initialized) {
			Init ();
		}
		goPromptDiceTap.SetActive (true);
		LeanTween.cancel (goPromptDiceTap);
		// Resetting the height before starting a new tween keeps repeated calls from drifting
		// upward.
		goPromptDiceTap.transform.position = new Vector3 (goPromptDiceTap.transform.position.x, promptInitPos.y, promptInitPos.z);
		LeanTween.moveY (goPromptDiceTap, promptInitPos.y + 0.5f, 0.5f).setEase(LeanTweenType.easeOutQuad).setLoopPingPong ().setRepeat (0);

		if (GameController.instance.GameClientInstance.IsMyTurn) {
			GameController.instance.ShowMessage ("TAP_DICE_MSG");
		}
	}
}
