/*
 * Holds one colour's starting area: its pieces, the seated player's Facebook name and photo, and
 * an emote icon. CreatePieces must run first, giving each piece its index, name and colour.
 * UpdateFbData reloads the name and picture only when the seated player changes; the bot gets a
 * localized name instead. BotPieceToMove scores each piece for a roll and returns the index of the
 * best one.
 */
using UnityEngine;
using System.Collections.Generic;

public class PreSpawnPlace : MonoBehaviour
{
	public ePieceColor pColor = ePieceColor.White;
	public List<Piece> listPieces = new List<Piece>();
	[HideInInspector] public ePhotoPos photoPos;
	public EmoIcon emo;
	public tk2dTextMesh textName;
	public tk2dSprite spritePhoto;
	[HideInInspector] public Texture texUser;
	[HideInInspector] public string fbUserName;
	public static Texture texMyPic;
	string fbId;
	tk2dSprite photo;

	public void CreatePieces(ePieceColor color)
	{
		pColor = color;
		emo.name = "EmoIcon-" + color;
		for (int i = 0; i < listPieces.Count; i++) {
			// index is the piece's position in listPieces, which BotPieceToMove returns.
			listPieces[i].index = i;
			listPieces[i].name = "Piece-" + color + "-" + i;
			listPieces[i].SetColor(color, this);
		}
	}

	public void EnableTouch()
	{
		foreach (Piece pc in listPieces) {
			pc.touchCollider.enabled = true;
		}
	}

	public void DisableTouch()
	{
		foreach (Piece pc in listPieces) {
			pc.touchCollider.enabled = false;
		}
	}

	public void Activate()
	{
		foreach (Piece pc in listPieces) {
			pc.gameObject.SetActive(true);
		}
	}

	public void Deactivate()
	{
		foreach (Piece pc in listPieces) {
			pc.gameObject.SetActive(false);
		}
	}

	public void UpdateFbData(string assigned)
	{
		// The Facebook id is the part of an "as" entry before '-'. The same id again changes
		// nothing, so repeated calls for one player make no requests.
		string id = assigned.Split('-')[0];
		if (id.Equals(fbId)) {
			return;
		}
		fbId = id;
		// The bot gets no Facebook lookups, and its name comes from the language table.
		if (id.Equals(GameController.strBotFbID)) {
			RefreshUsername();
			SideNotif.instance.SetData(fbUserName, null, true);
			return;
		}
		// an answer for a player who no longer holds this place is dropped
		FB.API(Util.GetPictureURL(id, 128, 128), Facebook.HttpMethod.GET, r => { if (id.Equals(fbId)) PictureCallback(r); });
		FB.API("/v2.0/" + id + "?fields=first_name", Facebook.HttpMethod.GET, r => { if (id.Equals(fbId)) NameCallback(r); });
	}

	void NameCallback(FBResult result)
	{
		if (null != result.Error) {
			return;
		}
		fbUserName = Util.DeserializeJSONProfile(result.Text)["first_name"];
		RefreshUsername();
		// The local user's own name is not sent to SideNotif.
		if (!fbId.Equals(FB.UserId)) {
			SideNotif.instance.SetData(fbUserName, texUser, false);
		}
	}

	void PictureCallback(FBResult result)
	{
		if (null != result.Error) {
			return;
		}
		texUser = result.Texture;
		if (fbId.Equals(FB.UserId)) {
			texMyPic = texUser;
		}
		// The previous photo object is destroyed before a new one is built from the texture, sized
		// to spritePhoto's bounds.
		if (null != photo) {
			Destroy(photo.gameObject);
		}
		Vector3 size = spritePhoto.GetBounds().size;
		photo = GameUtil.UserImageUpdated(texUser, spritePhoto.gameObject, new Vector2(size.x, size.y));
	}

	public void ChangeEmo(string spriteName)
	{
		emo.SetEmo(spriteName);
	}

	public void RefreshUsername()
	{
		bool isBot = GameController.strBotFbID.Equals(fbId);
		if (isBot) {
			fbUserName = Language.Get("BOT_NAME");
		}
		// Human names are shown with the English setting and the bot's with the current language.
		// Nothing is shown until a name exists.
		if (null != fbUserName) {
			GameUtil.Tk2dLocalizedText(textName, textName.GetComponentInChildren<TextMesh>(), fbUserName, isBot ? Language.CurrentLanguage() : LanguageCode.EN);
		}
	}

	public void ShowEmoSetter()
	{
		if (pColor == GameController.instance.myPieceColor) {
			GameController.PullFromTop(GameController.instance.emoSetter.gameObject, 0);
		}
	}

	public int BotPieceToMove(int dice)
	{
		int best = -1;
		for (int i = 0; i < listPieces.Count; i++) {
			Piece pc = listPieces[i];
			PiecePlace dest = pc.GetNextPlace(null, (byte)dice);
			// A spawned piece with no destination is skipped, even when HasValidMove accepts it.
			if (!pc.HasValidMove(dice) || (pc.IsSpawned() && null == dest)) {
				continue;
			}
			if (!pc.IsSpawned()) {
				// Bringing out an unspawned piece scores a flat 40.
				pc.botPriority = 40;
			}
			else {
				// Starts at 1 plus movedPlace/10. It gains 100 plus the enemy's value for a catch
				// on an unsafe square, 80 for reaching home, 50 for leaving an unsafe square with
				// an enemy within 6 behind, and 30 for landing safe. It loses 20 for landing
				// within 6 ahead of an enemy. For example, movedPlace 25, chased and landing safe:
				// 1+2+50+30=83.
				pc.botPriority = 1 + pc.movedPlace / 10;
				if (!dest.isSafe && pc.MayCatchEnemy(pc.GetNextPlace(null, (byte)(dice - 1)), 1)) {
					pc.botPriority += 100 + dest.MaxValueOfEnemy(pColor);
				}
				if (dest.isHome) {
					pc.botPriority += 80;
				}
				if (!pc.IsAtSafePlace() && pc.HasCloseEnemyBehind(null, 6)) {
					pc.botPriority += 50;
				}
				if (dest.isSafe) {
					pc.botPriority += 30;
				}
				else if (pc.HasCloseEnemyBehind(dest, 6)) {
					pc.botPriority -= 20;
				}
			}
			// A tie keeps the earlier piece, and -1 means no piece can move.
			if (-1 == best || pc.botPriority > listPieces[best].botPriority) {
				best = i;
			}
		}
		return -1 == best ? -1 : listPieces[best].index;
	}
}
