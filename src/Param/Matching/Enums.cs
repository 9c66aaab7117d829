namespace Param.Matching {

	/// <summary>
	/// Matching progress (MatchingData.matching_status), in the order a match goes through them;
	/// -1 from the server also reads as Idle.
	/// </summary>
	public enum eMatchingStatus
	{
		Idle = 0,
		Entry,
		SearchEnemy,
		SendUserData,
		WaitUserData,
		EndUserData,
		WaitBattle,
		Battling,
	}

	/// <summary>
	/// Kinds of battle update, also the slots of GP's IsBattleUpdate and BattleUpdateData: slot 0
	/// carries the matching data, slot 1 the opponent's turn.
	/// </summary>
	public enum eBattleUpdateType
	{
		Matching = 0,
		Battling = 1,
	}

	/// <summary>
	/// Deck a battle is fought with, as FriendBattleState_Matching passes it for the deck id: a
	/// friend battle uses the free battle deck.
	/// </summary>
	public enum eType
	{
		Friend_Battle = (int)Param.Common.eDeckType.FreeBattle,
	}
}
