using System;
using System.Reflection;
using System.Threading.Tasks;
using Parse;

// The user's profile: one Parse "GamerInfo" row whose columns are named as UserProfileFields (and as these fields).
public class UserProfile
{
	public string FbID = string.Empty;
	public int Coins;
	public int Won;
	public int Lost;
	public int TotalPlayed;
	public int TotalPoints;
	public int RatedStar;
	public int TotalMoves;
	public int TotalSpawns;
	public int TotalPieceHome;
	public int TotalSafePlaces;
	public int TotalPieceCuts;
	public int TotalDiceRolls;
	public int TotalOnes;
	public int TotalSixes;
	public string MobNum = string.Empty;

	ParseObject row;

	public bool DataLoaded()
	{
		return null != row;
	}

	// Stored counts are added to those counted before the load. No row: a new user with the starting coins.
	public void Load(ParseObject parseRow, string fbId, int startCoins)
	{
		if (null == parseRow) {
			parseRow = new ParseObject("GamerInfo");
			FbID = fbId;
			Coins = startCoins;
		} else {
			foreach (string name in Enum.GetNames(typeof(UserProfileFields))) {
				FieldInfo field = GetType().GetField(name);
				if (field.FieldType == typeof(int)) {
					field.SetValue(this, (int)field.GetValue(this) + parseRow.Get<int>(name));
				} else {
					field.SetValue(this, parseRow.Get<string>(name));
				}
			}
		}
		row = parseRow;
	}

	public Task Save()
	{
		foreach (string name in Enum.GetNames(typeof(UserProfileFields))) {
			row[name] = GetType().GetField(name).GetValue(this);
		}
		return row.SaveAsync();
	}
}
