using System;
using System.IO;
using UnityEngine;
using Xunit;

public class CardTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public CardTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	void startLoaded(string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "cardtests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading && SceneBase.NowScene is Scene_Title && SceneBase.NowScene != null && !StartScene.IsBusy(), 3000));
	}

	// Runs a game coroutine to its end through the frame loop.
	static void run(System.Collections.IEnumerator e)
	{
		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(wrap(e, () => done = true));
		Assert.True(StartScene.RunUntil(() => done, 3000));
	}

	static System.Collections.IEnumerator wrap(System.Collections.IEnumerator e, Action end)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(e);
		end();
	}

	void openCardMenu(Param.Common.eCardMenu menu)
	{
		Singleton<StaticUI>.Instance.transitionCardMenu(menu);
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Card && !StartScene.IsBusy(), 600));
		StartScene.RunIdle();
	}

	// The have-cards list in a row, as its prefab's grid lays it out (placeholders sit at 0,0).
	static void layoutHaveCards()
	{
		Transform grid = StaticUI.Menu_HaveCards.transform.Find("Cards/Grid");
		for (int i = 0; i < grid.childCount; i++) {
			grid.GetChild(i).localPosition = new Vector3(i * 2, 0, 0);
		}
	}

	// A tap, then frames until the game is idle again (as the Player runs a tap line).
	static void tap(string name)
	{
		Commands.Tap(name);
		StartScene.RunIdle();
	}

	// A tap on the have-cards list's card of the user card id.
	static void tapCard(int user_card_id)
	{
		layoutHaveCards();
		CardMenu.CardData card = StaticUI.Menu_CardCtrl.AllCardInsts.Find(c => c.user_card.user_card_id == user_card_id);
		Commands.Tap(card.card_inst.transform.parent.name);
	}

	[Fact]
	public void SaleSellsATappedCardOutsideTheDecks()
	{
		startLoaded("sale");
		run(NetworkUtility.sendDebugAddCard(2));
		Param.User.User user = GP.Instance.PlayerData;
		Param.User.UserCard card = user.user_cards[user.user_cards.Length - 1];
		int gp = user.growth_point;
		openCardMenu(Param.Common.eCardMenu.Sell);

		tapCard(card.user_card_id);
		Console.WriteLine("SALE " + string.Join(",", Singleton<CardManager>.Instance.Menu_CardSale.getSaleCardList() ?? new System.Collections.Generic.List<int>()));
		Commands.Tap("BTN_Sale");
		StartScene.RunIdle();
		Console.WriteLine(Commands.Show());
		Commands.Tap("Button_ok");
		StartScene.RunIdle();
		Console.WriteLine(Commands.Show());
		Assert.Null(GP.Instance.PlayerData.getCard(card.user_card_id));
		Assert.Equal(gp + 150, GP.Instance.PlayerData.growth_point);
	}

	[Fact]
	public void PowerUpRaisesTheTappedCardALevelPerTap()
	{
		startLoaded("powerup");
		openCardMenu(Param.Common.eCardMenu.PowerUp);
		Param.User.UserCard card = GP.Instance.PlayerData.getCard(1);
		int gp = GP.Instance.PlayerData.growth_point;

		tapCard(1);
		tapCard(1);
		Commands.Tap("BTN_OK");
		StartScene.RunIdle();

		// Card 1 (exp column 0): level 3 needs 40 exp, paid in growth points.
		Assert.Equal(gp - 40, GP.Instance.PlayerData.growth_point);
		Assert.Equal(40, GP.Instance.PlayerData.getCard(1).card_exp);
		Assert.Equal(3, GP.Instance.PlayerData.getCard(1).lv);
	}

	[Fact]
	public void CombineRaisesTheBaseLimitLevelBySameCardMaterials()
	{
		startLoaded("combine");
		run(NetworkUtility.sendDebugAddCards(new[] { 1, 1 }));
		Param.User.UserCard[] cards = GP.Instance.PlayerData.user_cards;
		int m1 = cards[cards.Length - 2].user_card_id, m2 = cards[cards.Length - 1].user_card_id;
		int limit = GP.Instance.PlayerData.getCard(1).limit_level;
		openCardMenu(Param.Common.eCardMenu.Combine);

		tapCard(1);
		tapCard(m1);
		tapCard(m2);
		Commands.Tap("BTN_CombineOK");
		StartScene.RunIdle();
		Commands.Tap("Button_ok");
		StartScene.RunIdle();

		Assert.Equal(GP.Instance.getCardDefaultLimitLV(1), limit);
		Assert.Equal(limit + 2 * AppliConstants.COMBINE_UP_LV_SAME, GP.Instance.PlayerData.getCard(1).limit_level);
		Assert.Null(GP.Instance.PlayerData.getCard(m1));
		Assert.Null(GP.Instance.PlayerData.getCard(m2));
		Assert.Equal(CardManager.eState.Combine, (CardManager.eState)Singleton<CardManager>.Instance.NowState);
	}

	[Fact]
	public void InstructionPassesTheTeachersLeaderSkillToTheStudent()
	{
		startLoaded("instruction");
		run(NetworkUtility.sendDebugAddCard(3));
		Param.User.UserCard[] cards = GP.Instance.PlayerData.user_cards;
		int teacher = cards[cards.Length - 1].user_card_id;
		openCardMenu(Param.Common.eCardMenu.Instruction);

		tapCard(teacher);
		tapCard(1);
		Commands.Tap("BTN_Instruction");
		StartScene.RunIdle();
		Commands.Tap("Button_ok");
		// The inheritance is sent, played (teacher to student, then the student's big card) and
		// the menu set up again.
		Assert.True(StartScene.RunUntil(() => Singleton<StaticUI>.Instance.CardBig != null && !StartScene.IsBusy(), 3000));
		Commands.Tap("Button_Close");
		Assert.True(StartScene.RunUntil(() => Singleton<StaticUI>.Instance.CardBig == null && StaticUI.Menu_HaveCards != null && !StartScene.IsBusy(), 3000));

		Param.Card.CardData data;
		GP.Instance.getCardData(3, out data);
		Assert.Null(GP.Instance.PlayerData.getCard(teacher));
		Assert.Equal(data.leader_skill, GP.Instance.PlayerData.getCard(1).getLeaderSkillID());
	}

	static Param.User.UserCard card(int card_id, int exp, int limit_level, int lv)
	{
		Param.User.UserCard c = GP.Instance.createDefaultUserCard(card_id);
		c.card_exp = exp;
		c.limit_level = limit_level;
		c.lv = lv;
		return c;
	}

	// Card 2 is of exp column 1 (level L needs 15 * (L - 1)^2 exp), rarity 5, limit level 55.
	[Fact]
	public void CardLevelFollowsExpUpToItsLimitLevel()
	{
		startLoaded("rules-lv");
		Assert.Equal(60, GP.Instance.calcLvToEXP(3, 1));
		Assert.Equal(55, GP.Instance.getCardDefaultLimitLV(2));
		Assert.Equal(2, GP.Instance.calcCardLV(card(2, 59, 55, 1)));
		Assert.Equal(3, GP.Instance.calcCardLV(card(2, 60, 55, 1)));
		Assert.Equal(40, GP.Instance.calcCardLV(card(2, GP.Instance.calcLvToEXP(50, 1), 40, 1)));
	}

	// The same card gives COMBINE_UP_LV_SAME, a lower rarity UNDER, the same or a higher OVER;
	// selling pays sell_price raised by sell_price_coefficient (0.1) a level.
	[Fact]
	public void CombineUpLevelAndSalePrice()
	{
		startLoaded("rules-price");
		Param.User.UserCard base_card = card(2, 0, 55, 1);
		var materials = new System.Collections.Generic.List<Param.User.UserCard> { card(2, 0, 55, 1), card(1, 0, 35, 1), card(3, 0, 75, 1), card(5, 0, 55, 1) };
		Assert.Equal(AppliConstants.COMBINE_UP_LV_SAME + AppliConstants.COMBINE_UP_LV_UNDER + 2 * AppliConstants.COMBINE_UP_LV_OVER,
			GP.Instance.calcCardCombineUpLV(materials, base_card));

		Assert.Equal(100 + 500, GP.Instance.calcCardSalePrice(new System.Collections.Generic.List<Param.User.UserCard> { card(1, 0, 35, 1), card(3, 0, 75, 11) }));
	}

	// A changed member marks its deck, a favourite alone deck 1; the changed deck goes out in
	// set_deck_data and comes back with its empty slot kept.
	[Fact]
	public void ChangedDecksAreFoundSentAndComeBack()
	{
		startLoaded("deck");
		run(NetworkUtility.sendDebugAddCard(9));
		Param.User.User user = GP.Instance.PlayerData;
		int added = user.user_cards[user.user_cards.Length - 1].user_card_id;
		Param.User.User before = MemoryUtil.DeepCopy<Param.User.User>(user);

		user.getCard(added).is_favorite = 1;
		Assert.Equal(new[] { 1 }, CardMenu.Menu_CardCtrlBase.calcChangeStatusDeckIDs(before, user).ToArray());

		user.getDeck(2).user_deck_card[0].user_card_id = added;
		user.getDeck(2).user_deck_card[4].user_card_id = 0;
		Assert.Equal(new[] { 2 }, CardMenu.Menu_CardCtrlBase.calcChangeStatusDeckIDs(before, user).ToArray());

		run(NetworkUtility.sendSetDeckDatas(new[] { 2 }, user));
		Param.User.UserDeck deck = GP.Instance.PlayerData.getDeck(2);
		Assert.Equal(AppliConstants.DECK_CARD_NUM, deck.user_deck_card.Length);
		Assert.Equal(added, deck.user_deck_card[0].user_card_id);
		Assert.Equal(0, deck.user_deck_card[4].user_card_id);
		Assert.Equal(before.getDeck(1).user_deck_card[0].user_card_id, GP.Instance.PlayerData.getDeck(1).user_deck_card[0].user_card_id);
		Assert.Equal(1, GP.Instance.PlayerData.getCard(added).is_favorite);
	}

	static int[] haveCardIDs()
	{
		return StaticUI.Menu_CardCtrl.AllCardInsts.ConvertAll(c => c.user_card.card_id).ToArray();
	}

	// The starting cards 1..10: rarity 1, 5, 9 of Red (1-3, and 10 of rarity 5), Blue (4-6) and
	// Green (7-9).
	[Fact]
	public void HaveCardsFilterAndSortButtons()
	{
		startLoaded("havecards");
		openCardMenu(Param.Common.eCardMenu.Sell);
		Assert.Equal(new[] { 3, 6, 9, 2, 5, 8, 10, 1, 4, 7 }, haveCardIDs());
		tap("BTN_HaveCardsSort");
		Assert.Equal(new[] { 1, 4, 7, 2, 5, 8, 10, 3, 6, 9 }, haveCardIDs());
		tap("BTN_HaveCardsFilter");
		Assert.Equal(new[] { 1, 2, 10, 3 }, haveCardIDs());
		tap("BTN_HaveCardsFilter");
		Assert.Equal(new[] { 4, 5, 6 }, haveCardIDs());
		tap("BTN_HaveCardsFilter");
		Assert.Equal(new[] { 7, 8, 9 }, haveCardIDs());
	}

	// The card list: one faction bit and one rarity pair at a time, in collection order.
	[Fact]
	public void CardListFilterBitsAndOrder()
	{
		startLoaded("cardlist");
		SceneBase.startNextScene(SceneBase.eScene.CardList, SceneBase.eFadeType.All);
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_CardList && Singleton<CardListManager>.Instance != null && Singleton<CardListManager>.Instance.Menu_Top != null && !StartScene.IsBusy(), 600));
		StartScene.RunIdle();
		CardListManager m = Singleton<CardListManager>.Instance;
		Assert.Equal(10, m.card_list_data_.Count);

		Assert.True(m.getFilter(CardListManager.eFilter.RareN));
		m.setFilter(CardListManager.eFilter.FactBlue);
		Assert.Equal(CardListManager.eFilter.FactBlue, m.getFilterFact());
		m.deleteFilter(CardListManager.eFilter.FactBlue);
		m.deleteFilter(CardListManager.eFilter.FactBlue);
		Assert.False(m.getFilter(CardListManager.eFilter.FactBlue));
		m.deleteFilter(CardListManager.eFilter.RareN);
		m.setFilter(CardListManager.eFilter.RareR);
		Assert.Equal((int)CardListManager.eMatchRare.R, m.getMatchRare());

		Param.Card.CardData c5;
		GP.Instance.getCardData(5, out c5);
		Assert.True(m.getCardMatchFilter(c5, (int)CardListManager.eMatchType.Rare, m.getMatchRare(), m.getFilterRare()));
		Assert.False(m.getCardMatchFilter(c5, (int)CardListManager.eMatchType.Fact, (int)Param.Common.eFaction.Red, CardListManager.eFilter.FactRed));

		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, GP.Instance.getAllCardID(true));
	}

	// A tap on a button of one row of a list (rows share their button names).
	static void tapIn(Transform row, string button)
	{
		GameObject go = row.Find(button).gameObject;
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		StartScene.RunIdle();
	}

	[Fact]
	public void MissionProgressIsTheUserRecordUpToTheGoal()
	{
		startLoaded("mission-item");
		Param.Mission.MissionData mission = new Param.Mission.MissionData();
		mission.mission_type = (int)Param.Common.eMissionType.ReturnCardCount;
		mission.mission_value = 10;
		mission.mission_bonus = new[] { new Param.Mission.MissionBonusData { present_type = 5, present_value = 1 } };
		Param.Mission.UserRecord record = new Param.Mission.UserRecord();
		Menu_MissionListItem item = new Menu_MissionListItem();
		GameObject row = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Prefabs/NGUI/Item/mission_list_item"));

		record.sell_count = 4;
		item.setup(row, mission, new Param.Mission.UserMissionData(), record);
		Assert.Equal(4, item.MissionDrawValues);
		record.sell_count = 15;
		item.setup(row, mission, new Param.Mission.UserMissionData(), record);
		Assert.Equal(10, item.MissionDrawValues);
	}

	// Selling a card achieves the return-a-card mission; its reward taken in the mission scene
	// becomes a present.
	[Fact]
	public void MissionRewardOfAnAchievedMissionIsReceived()
	{
		startLoaded("mission");
		run(NetworkUtility.sendDebugAddCard(1));
		Param.User.UserCard[] cards = GP.Instance.PlayerData.user_cards;
		run(NetworkUtility.sendSellUserCard(new System.Collections.Generic.List<int> { cards[cards.Length - 1].user_card_id }, GP.Instance.PlayerData));
		SceneBase.startNextScene(SceneBase.eScene.Mission, SceneBase.eFadeType.All);
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Mission && !StartScene.IsBusy(), 600));
		StartScene.RunIdle();
		Assert.Equal(1, GP.Instance.getUserRecord().sell_count);
		int achieved = GP.Instance.getMissionAchieveCount();
		Param.Mission.MissionData sell = Array.Find(GP.Instance.getMissionData(), x => x.mission_type == (int)Param.Common.eMissionType.ReturnCardCount);
		Assert.Equal(1, Array.Find(GP.Instance.getUserMissionData(), x => x.mission_id == sell.mission_id).mission_clear_state);

		Transform row = null;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType(typeof(Transform))) {
			UILabel content = t.Find("text/content") != null ? t.Find("text/content").GetComponent<UILabel>() : null;
			if (t.gameObject.activeInHierarchy && content != null && content.text == "Return 1 cards") {
				row = t;
			}
		}
		tapIn(row, "BNT_remuneration");
		tap("BTN_close");

		Assert.Equal(2, Array.Find(GP.Instance.getUserMissionData(), x => x.mission_id == sell.mission_id).mission_clear_state);
		Assert.Equal(achieved - 1, GP.Instance.getMissionAchieveCount());
	}

	[Fact]
	public void ReceivingAllPresentsUpdatesTheUser()
	{
		startLoaded("present");
		run(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.Jewel, 3, 0, 0));
		run(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.Ether, 200, 0, 0));
		Param.User.User user = GP.Instance.PlayerData;
		int jewel = user.jewel, ether = user.growth_point, jewels = 0, ethers = 0;
		foreach (Param.User.UserPresent p in user.user_present) {
			if (p.present_type == (int)Param.Common.ePresentPrizeType.Jewel) jewels += p.present_value;
			if (p.present_type == (int)Param.Common.ePresentPrizeType.Ether) ethers += p.present_value;
		}
		SceneBase.startNextScene(SceneBase.eScene.PresentBox, SceneBase.eFadeType.All);
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_PresentBox && !StartScene.IsBusy(), 600));
		StartScene.RunIdle();

		tap("BTN_receipt");
		tap("Button_ok");
		tap("BTN_close");

		Assert.Empty(GP.Instance.PlayerData.user_present);
		Assert.Equal(jewel + jewels, GP.Instance.PlayerData.jewel);
		Assert.Equal(ether + ethers, GP.Instance.PlayerData.growth_point);
	}

	// Leaving the deck edit sends the decks changed since it opened (the member change itself,
	// a drag onto a slot of the prefab, is made here on the player's data).
	[Fact]
	public void DeckEditSendsTheChangedDeckOnDecide()
	{
		startLoaded("deckedit");
		run(NetworkUtility.sendDebugAddCard(7));
		Param.User.User user = GP.Instance.PlayerData;
		int added = user.user_cards[user.user_cards.Length - 1].user_card_id;
		openCardMenu(Param.Common.eCardMenu.EditDeck);
		Assert.Equal(CardManager.eState.Top, (CardManager.eState)Singleton<CardManager>.Instance.NowState);

		GP.Instance.PlayerData.getDeck(1).user_deck_card[2].user_card_id = added;
		tap("BTN_OK");

		run(NetworkUtility.getUserData());
		Assert.Equal(added, GP.Instance.PlayerData.getDeck(1).user_deck_card[2].user_card_id);
	}
}
