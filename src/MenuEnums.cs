// Profile columns in Parse "GamerInfo": each name is also a UserProfile field.
public enum UserProfileFields {
	FbID,
	Coins,
	Won,
	Lost,
	TotalPlayed,
	TotalPoints,
	RatedStar,
	TotalMoves,
	TotalSpawns,
	TotalPieceHome,
	TotalSafePlaces,
	TotalPieceCuts,
	TotalDiceRolls,
	TotalOnes,
	TotalSixes,
	MobNum,
}

public enum UserDataUpdateStatus {
	NotUpdated,
	Updating,
	Updated,
}

public enum FbScorePostStatus {
	PostDone,
	Posting,
}

public enum eTrxCheckStatus {
	NotChecked,
	Checking,
	Checked,
}

// Indices into CoinStore's pack arrays.
public enum ProductId {
	None,
	CoinFree,
	CoinPack1,
	CoinPack2,
	CoinPack3,
}
