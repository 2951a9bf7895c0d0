/*
 * Registers, by name, functions that build each prefab from Builder parts and wire the component
 * fields; Resources.Load looks them up by that name.
 */
using UnityEngine;
using System.Collections.Generic;

// The prefabs that Unity keeps in .prefab files (not written here), built in code with blank placeholder art.
public static class Prefabs
{
	public static void Register()
	{
		Resources.RegisterPrefab("PlaceRow", () => Builder.Add<PlaceRow>("PlaceRow", null, 0, 0).gameObject);
		Resources.RegisterPrefab("PiecePlace", BuildPiecePlace);
		Resources.RegisterPrefab("PreSpawnPlace", BuildPreSpawnPlace);
		Resources.RegisterPrefab("HomeEffect", () => Builder.Sprite("HomeEffect", null, "home_effect", 0, 0).gameObject);
		Resources.RegisterPrefab("MessageBox", () => Builder.Box("MessageBox", "", "").gameObject);
		Resources.RegisterPrefab("FbLoginButton", () => Builder.Button("ButtonFbLogin", null, null, null, "Sign in with Facebook", 0, 0).gameObject);
	}

	static GameObject BuildPiecePlace()
	{
		PiecePlace place = Builder.Add<PiecePlace>("PiecePlace", null, 0, 0);
		place.spriteMain = Builder.Sprite("Main", place.transform, "place", 0, 0);
		place.gameObject.AddComponent<AudioSource>();
		return place.gameObject;
	}

	static GameObject BuildPreSpawnPlace()
	{
		PreSpawnPlace spawner = Builder.Add<PreSpawnPlace>("PreSpawnPlace", null, 0, 0);
		Transform tr = spawner.transform;
		Builder.Sprite("Yard", tr, "yard", 0, 0);
		// Four pieces in a 2×2 yard grid: i 0 → (-0.9, 0.9), 1 → (0.9, 0.9), 2 → (-0.9, -0.9), 3 →
		// (0.9, -0.9).
		for (int i = 0; i < 4; i++) {
			tk2dUIItem item = Builder.Button("Piece", tr, null, null, null, i % 2 == 0 ? -0.9f : 0.9f, i < 2 ? 0.9f : -0.9f);
			// Each piece button messages its own object, which carries the Piece added below, with
			// TouchDown and TouchUp.
			item.sendMessageTarget = item.gameObject;
			item.SendMessageOnDownMethodName = "TouchDown";
			item.SendMessageOnUpMethodName = "TouchUp";
			Piece piece = item.gameObject.AddComponent<Piece>();
			item.gameObject.AddComponent<AudioSource>();
			piece.touchCollider = item.GetComponent<BoxCollider>();
			// The shadow sits 0.05 right of and 0.05 below the piece sprite.
			piece.spriteShadow = Builder.Sprite("Shadow", item.transform, "shadow", 0.05f, -0.05f);
			piece.spriteMain = Builder.Sprite("Main", item.transform, "blue", 0, 0);
			piece.goSpinner = Builder.Go("Spinner", item.transform, 0, 0);
			Builder.Sprite("Spin1", piece.goSpinner.transform, "spinner", 0, 0);
			Builder.Sprite("Spin2", piece.goSpinner.transform, "spinner", 0, 0);
			piece.objHomeEffect = Resources.Load("HomeEffect");
			spawner.listPieces.Add(piece);
		}
		spawner.spritePhoto = Builder.Sprite("Photo", tr, "photo", 0, 0);
		spawner.textName = Builder.Text("Name", tr, "", 0, 1.6f);
		// The emoticon button sends EmoClicked to its own object, which carries the EmoIcon linked
		// back to this spawner.
		tk2dUIItem emoItem = Builder.Button("EmoIcon", tr, null, "EmoClicked", null, 0, -1.6f);
		emoItem.sendMessageTarget = emoItem.gameObject;
		spawner.emo = emoItem.gameObject.AddComponent<EmoIcon>();
		spawner.emo.spawner = spawner;
		spawner.emo.spriteEmo = Builder.Sliced("Emo", emoItem.transform, "Smile", 0, 0);
		return spawner.gameObject;
	}
}
