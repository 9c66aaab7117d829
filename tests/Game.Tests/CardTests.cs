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

	// A start scene on the device and data folder (a new one when none is given), run to the title.
	string startLoaded(string device, string data = null)
	{
		EngineHost.Reset();
		data = data ?? Path.Combine(Path.GetTempPath(), "cardtests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading && SceneBase.NowScene is Scene_Title && SceneBase.NowScene != null && !StartScene.IsBusy(), 3000));
		return data;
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

	// The Player's command lines, each run to idle (docs/jobs-cards.md's scripts).
	static void play(params string[] lines)
	{
		foreach (string line in lines) {
			Assert.True(Commands.Run(line));
		}
	}

	// A tap, then frames until the game is idle again (as the Player runs a tap line).
	static void tap(string name)
	{
		play("tap " + name);
	}

	// The first visit's one-shot hint (a navigator line) is closed.
	static void closeHint()
	{
		play("tap next_collider", "tap next_collider");
	}

	// A new player entered from the Player's title, its tutorial cleared as the game posts it
	// and the given cards added, then started again onto the quest map (docs/jobs-cards.md).
	void startOnQuestMap(string device, Tutorial.eMainPhase phase, params int[] card_ids)
	{
		string data = startLoaded(device);
		play("tap BTN_NormalPlay", "tap skip", "type Input_name Cardy", "tap BTN_decide", "tap Button_ok", "tap skip", "tap BTN_FactionOK", "tap Button_ok");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest && !StartScene.IsBusy(), 600));
		run(Tutorial.TutorialManager.setTutorialStep(phase));
		if (card_ids.Length > 0) {
			run(NetworkUtility.sendDebugAddCards(card_ids));
		}

		startLoaded(device, data);
		play("tap BTN_NormalPlay");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest && !StartScene.IsBusy(), 600));
		if (phase == Tutorial.eMainPhase.End) {
			tapThrough();
		}
	}

	// What the quest map shows on arrival, tapped while it shows: the information page (once a run), the
	// login bonus and the navigator's lines (the world map's, the raid area's opening, the raid boss's).
	static void tapThrough()
	{
		string shown;
		for (int i = 0; i < 10 && (shown = Array.Find(new[] { "BTN_close", "BTN_LoginBonusClose", "next_collider" }, n => GameObject.Find(n) != null)) != null; i++) {
			tap(shown);
		}
	}

	// A new player at the tutorial phase, its entry and faction posted as the game posts them. QuestManager
	// loads the map bundle once per process into GP; a test before this one in the same process may have
	// done so into a GP since reset (the map holds the phase's navigator line), so it loads it again.
	void startAtTutorialPhase(string device, Tutorial.eMainPhase phase)
	{
		startLoaded(device);
		run(NetworkUtility.sendUserEntry("Cardy", null));
		run(NetworkUtility.sendSetFaction(Param.Common.eFaction.Red, (int)phase));
		typeof(QuestManager).GetField("isLoadingStreamAssests_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	// The user card id of the card added last.
	static int lastCard()
	{
		Param.User.UserCard[] cards = GP.Instance.PlayerData.user_cards;
		return cards[cards.Length - 1].user_card_id;
	}

	// A tap on the have-cards list's card of the user card id: on its grid locator.
	static void tapCard(int user_card_id)
	{
		CardMenu.CardData card = StaticUI.Menu_CardCtrl.AllCardInsts.Find(c => c.user_card.user_card_id == user_card_id);
		tap(card.card_inst.transform.parent.name);
	}

	// The text of the open dialog.
	static string dialogText()
	{
		return Singleton<StaticUI>.Instance.getCommonDialog().transform.Find("text").GetComponent<UILabel>().text;
	}

	// From the quest map's card popup: a rare card outside the decks is tapped, the sale's
	// dialog warns of the rare card, sell_user_card pays its price.
	[Fact]
	public void SaleSellsATappedCardOutsideTheDecks()
	{
		startOnQuestMap("sale", Tutorial.eMainPhase.End, 2);
		int card = lastCard(), gp = GP.Instance.PlayerData.growth_point;
		play("tap BTN_Card", "tap BTN_SellCard");
		closeHint();

		tapCard(card);
		tap("BTN_Sale");
		Assert.Contains(GP.getMsg(1600002), dialogText());
		tap("Button_ok");

		Assert.Null(GP.Instance.PlayerData.getCard(card));
		Assert.Equal(gp + 150, GP.Instance.PlayerData.growth_point);
	}

	[Fact]
	public void PowerUpRaisesTheTappedCardALevelPerTap()
	{
		startOnQuestMap("powerup", Tutorial.eMainPhase.End);
		int gp = GP.Instance.PlayerData.growth_point;
		play("tap BTN_Card", "tap BTN_PowerUp");

		tapCard(1);
		tapCard(1);
		// Card 1 (exp column 0): level 3 needs 40 exp, paid in growth points 20% less on the server's
		// Sunday (the power-up day), as shown and charged; back on the map.
		Assert.Contains("use_point \"32\"", Commands.Show());
		tap("BTN_OK");

		Assert.IsType<Scene_Quest>(SceneBase.NowScene);
		Assert.Equal(gp - 32, GP.Instance.PlayerData.growth_point);
		Assert.Equal(40, GP.Instance.PlayerData.getCard(1).card_exp);
		Assert.Equal(3, GP.Instance.PlayerData.getCard(1).lv);
	}

	// A copy of the base (card 1) and a free card of another kind of the same rarity (card 4).
	[Fact]
	public void CombineRaisesTheBaseLimitLevelByItsMaterials()
	{
		startOnQuestMap("combine", Tutorial.eMainPhase.End, 1, 4);
		int m2 = lastCard(), m1 = m2 - 1;
		int limit = GP.Instance.PlayerData.getCard(1).limit_level;
		int up = AppliConstants.COMBINE_UP_LV_SAME + AppliConstants.COMBINE_UP_LV_OVER;
		play("tap BTN_Card", "tap BTN_Combine");
		closeHint();

		tapCard(1);
		tapCard(m1);
		tapCard(m2);
		Assert.Contains("limit_lv \"" + (limit + up) + "\"", Commands.Show());
		tap("BTN_CombineOK");
		tap("Button_ok");

		Assert.Equal(GP.Instance.getCardDefaultLimitLV(1), limit);
		Assert.Equal(limit + up, GP.Instance.PlayerData.getCard(1).limit_level);
		Assert.Null(GP.Instance.PlayerData.getCard(m1));
		Assert.Null(GP.Instance.PlayerData.getCard(m2));
		Assert.Equal(CardManager.eState.Combine, (CardManager.eState)Singleton<CardManager>.Instance.NowState);
	}

	[Fact]
	public void InstructionPassesTheTeachersLeaderSkillToTheStudent()
	{
		startOnQuestMap("instruction", Tutorial.eMainPhase.End, 3);
		int teacher = lastCard();
		play("tap BTN_Card", "tap BTN_skillinheritance");
		closeHint();

		tapCard(teacher);
		tapCard(1);
		tap("BTN_Instruction");
		// The inheritance is sent and played (teacher to student, then the student's big card).
		tap("Button_ok");
		Assert.NotNull(Singleton<StaticUI>.Instance.CardBig);
		tap("Button_Close");
		Assert.True(StartScene.RunUntil(() => Singleton<StaticUI>.Instance.CardBig == null && StaticUI.Menu_HaveCards != null && !StartScene.IsBusy(), 3000));

		Param.Card.CardData data;
		GP.Instance.getCardData(3, out data);
		Assert.Null(GP.Instance.PlayerData.getCard(teacher));
		Assert.Equal(data.leader_skill, GP.Instance.PlayerData.getCard(1).getLeaderSkillID());
	}

	// A card in the decks is used up by neither combine (user card 1, the leader, as material of
	// a free copy) nor instruction (as the instructer).
	[Fact]
	public void DeckCardsAreNotUsedUp()
	{
		startOnQuestMap("deckcards", Tutorial.eMainPhase.End, 1);
		int copy = lastCard();
		play("tap BTN_Card", "tap BTN_Combine");
		closeHint();
		tapCard(copy);
		tapCard(1);
		int base_id;
		System.Collections.Generic.List<int> materials;
		Singleton<CardManager>.Instance.Menu_CardCombine.getCombineData(out base_id, out materials);
		Assert.Equal(copy, base_id);
		Assert.Empty(materials);

		play("tap BTN_OK");
		tapThrough();
		play("tap BTN_Card", "tap BTN_skillinheritance");
		closeHint();
		tapCard(1);
		Param.User.UserCard instructer, student;
		Singleton<CardManager>.Instance.Menu_CardInstruction.getNowSelectCards(out instructer, out student);
		Assert.Null(instructer);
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
		startOnQuestMap("havecards", Tutorial.eMainPhase.End);
		play("tap BTN_Card", "tap BTN_SellCard");
		closeHint();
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

	// The card list from the user popup: one faction bit and one rarity pair at a time, in
	// collection order; a free copy of card 4 is pocketed from its detail and summoned again.
	[Fact]
	public void CardListFiltersPocketsAndReSummons()
	{
		startOnQuestMap("cardlist", Tutorial.eMainPhase.End, 4);
		int gp = GP.Instance.PlayerData.growth_point;
		play("tap BTN_User", "tap BTN_cardlist");
		closeHint();
		CardListManager m = Singleton<CardListManager>.Instance;
		Assert.Equal(10, m.card_list_data_.Count);
		Assert.True(m.getFilter(CardListManager.eFilter.RareN));
		Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 }, GP.Instance.getAllCardID(true));

		// The list opens on the player's faction; Blue, card 4's, is ticked unless it is that.
		if (GP.Instance.PlayerData.user_faction != (int)Param.Common.eFaction.Blue) {
			tap("BTN_factblue");
		}
		Assert.Equal(CardListManager.eFilter.FactBlue, m.getFilterFact());
		play("tap 0000_user_cardlist_item/card1", "tap BTN_pocket", "tap Button_ok", "tap BTN_close");
		Assert.Single(Array.FindAll(GP.Instance.PlayerData.user_cards, c => c.card_id == 4));
		Assert.NotNull(m.getCardPocketData(4));

		play("tap 0000_user_cardlist_item/card1", "tap BTN_pocket", "tap Button_ok", "tap BTN_close");
		Assert.Equal(2, Array.FindAll(GP.Instance.PlayerData.user_cards, c => c.card_id == 4).Length);
		Assert.Equal(gp - GP.Instance.calcCardReSummonPrice(new System.Collections.Generic.List<Param.User.UserCard> { GP.Instance.createDefaultUserCard(4) }), GP.Instance.PlayerData.growth_point);

		tap("BTN_rare3");
		Assert.False(m.getFilter(CardListManager.eFilter.RareN));
		Assert.Equal((int)CardListManager.eMatchRare.R, m.getMatchRare());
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

	// From the user popup: the cleared tutorial's mission is achieved; its reward is taken. A card
	// sold first achieves "Return 1 cards" too, which the list sorts before missions 2-4: after the
	// claim each state still stands with its mission.
	[Fact]
	public void MissionRewardOfAnAchievedMissionIsReceived()
	{
		startOnQuestMap("mission", Tutorial.eMainPhase.End, 2);
		run(NetworkUtility.sendSellUserCard(new System.Collections.Generic.List<int> { lastCard() }, GP.Instance.PlayerData));
		play("tap BTN_User", "tap BTN_mission");
		closeHint();
		int achieved = GP.Instance.getMissionAchieveCount();
		Param.Mission.MissionData tutorial = Array.Find(GP.Instance.getMissionData(), x => x.mission_type == (int)Param.Common.eMissionType.TutorialEnd);
		Assert.Equal(1, Array.Find(GP.Instance.getUserMissionData(), x => x.mission_id == tutorial.mission_id).mission_clear_state);

		Transform row = Array.Find(GameObject.Find("missionselect").GetComponentsInChildren<Transform>(), t => t.name.EndsWith("_mission_list_item") && t.Find("text/content").GetComponent<UILabel>().text == "Finish the tutorial");
		play("tap " + row.name + "/BNT_remuneration", "tap BTN_close");

		Assert.Equal(2, Array.Find(GP.Instance.getUserMissionData(), x => x.mission_id == tutorial.mission_id).mission_clear_state);
		Assert.Equal(achieved - 1, GP.Instance.getMissionAchieveCount());
		Assert.Equal(Array.ConvertAll(GP.Instance.getMissionData(), x => x.mission_id), Array.ConvertAll(GP.Instance.getUserMissionData(), x => x.mission_id));
	}

	// From the top frame's present button: one present, then all.
	[Fact]
	public void ReceivingAllPresentsUpdatesTheUser()
	{
		startOnQuestMap("present", Tutorial.eMainPhase.End);
		run(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.Jewel, 3, 0, 0));
		run(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.Ether, 200, 0, 0));
		Param.User.User user = GP.Instance.PlayerData;
		int jewel = user.jewel, ether = user.growth_point, jewels = 0, ethers = 0, count = user.user_present.Length;
		foreach (Param.User.UserPresent p in user.user_present) {
			if (p.present_type == (int)Param.Common.ePresentPrizeType.Jewel) jewels += p.present_value;
			if (p.present_type == (int)Param.Common.ePresentPrizeType.Ether) ethers += p.present_value;
		}
		play("tap BTN_present");

		string first = GameObject.Find("presentselect").transform.GetChild(0).name;
		play("tap " + first + "/BNT_remuneration", "tap Button_ok", "tap BTN_close");
		Assert.Equal(count - 1, GP.Instance.PlayerData.user_present.Length);
		play("tap BTN_receipt", "tap Button_ok", "tap BTN_close");

		Assert.Empty(GP.Instance.PlayerData.user_present);
		Assert.Equal(jewel + jewels, GP.Instance.PlayerData.jewel);
		Assert.Equal(ether + ethers, GP.Instance.PlayerData.growth_point);
	}

	// The main menu marks today's effect of the server's day table at the rate the table holds, a percent.
	[Fact]
	public void MainMenuShowsTodaysDayEffectAtItsRate()
	{
		startOnQuestMap("dayeffect", Tutorial.eMainPhase.End);

		Param.Day.DayEffect[] today = GP.Instance.DayData.get_day_effect;
		Assert.NotEmpty(today);
		Assert.Contains(" " + today[0].rate + "%\"", Commands.Show());
	}

	// An MP present received while MP is full stays in the box, as its message says.
	[Fact]
	public void MPPresentStaysInTheBoxWhileMPIsFull()
	{
		startOnQuestMap("present-mp", Tutorial.eMainPhase.End);
		run(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.MP, 25, 0, 0));
		Param.User.User user = GP.Instance.PlayerData;
		Assert.Equal(user.max_mp, user.user_mp);
		int count = user.user_present.Length;
		play("tap BTN_present");

		// The box may hold other gifts (their order varies): the MP present's row.
		Transform list = GameObject.Find("presentselect").transform, mp = null;
		for (int i = 0; i < list.childCount && mp == null; i++) {
			mp = list.GetChild(i).Find("text/name").GetComponent<UILabel>().text == "MP" ? list.GetChild(i) : null;
		}
		play("tap " + mp.name + "/BNT_remuneration", "tap Button_ok");
		Assert.Contains(GP.getMsg(2405010), Commands.Show());
		Assert.Equal(count, GP.Instance.PlayerData.user_present.Length);
	}

	// The deck edit from the card popup: a member taken out (Back waits for the empty slot) and a
	// new card put in its slot on the member change, the deck copied to the Coliseum deck, the
	// free card made leader; Decide on the leader change sends the changed decks.
	[Fact]
	public void DeckEditSendsTheChangedDeckOnDecide()
	{
		startOnQuestMap("deckedit", Tutorial.eMainPhase.End, 7);
		int added = lastCard();
		play("tap BTN_Card", "tap BTN_EditDeck");
		Assert.Equal(CardManager.eState.Top, (CardManager.eState)Singleton<CardManager>.Instance.NowState);

		play("tap BTN_memberchange");
		int cost = GP.Instance.getSumDeckCost(GP.Instance.PlayerData, 1);
		tapCard(3);
		tap("BTN_MemberBack");
		Assert.NotNull(Singleton<StaticUI>.Instance.CardMemberChange);
		tapCard(added);
		Assert.Equal(cost - 5 + 2, GP.Instance.getSumDeckCost(GP.Instance.PlayerData, 1));
		play("tap BTN_MemberBack", "tap BTN_copy", "tap BTN_Copy_Coliseum", "tap BTN_leaderchange");
		closeHint();
		tapCard(3);
		play("tap BTN_OK");

		Assert.IsType<Scene_Quest>(SceneBase.NowScene);
		run(NetworkUtility.getUserData());
		Assert.Equal(added, GP.Instance.PlayerData.getDeck(1).user_deck_card[1].user_card_id);
		Assert.Equal(3, GP.Instance.PlayerData.getDeck(1).user_deck_leader_card_id);
		Assert.Equal(added, GP.Instance.PlayerData.getDeck((int)Param.Common.eDeckType.Coliseum).user_deck_card[1].user_card_id);
	}

	// Tutorial phase 3: the power-up's Decide, locked by the phase, comes back on with a card picked
	// and sends the power-up with the next step (Phase4).
	[Fact]
	public void TutorialPowerUpDecideSendsTheNextStep()
	{
		startAtTutorialPhase("tutorial3", Tutorial.eMainPhase.Phase3);
		play("tap BTN_NormalPlay", "wait 200");
		tapThrough();
		play("tap BTN_Card", "tap BTN_PowerUp", "wait 200");
		tapThrough();
		tapCard(1);
		play("tap BTN_OK");

		Assert.Equal(Tutorial.eMainPhase.Phase4, Tutorial.TutorialManager.getNowMainPhase());
		Assert.Equal(2, GP.Instance.PlayerData.getCard(1).lv);
	}

	// Tutorial phase 6 (entry and faction posted as the game posts them): the member change's Decide,
	// turned back on by the changed member, sends the deck with the next step (Phase7).
	[Fact]
	public void TutorialDeckEditDecideSendsTheNextStep()
	{
		startAtTutorialPhase("tutorial6", Tutorial.eMainPhase.Phase6);
		// The card added stands for Phase5's summoned one.
		run(NetworkUtility.sendDebugAddCards(new[] { 7 }));
		play("tap BTN_NormalPlay", "wait 200", "tap next_collider", "tap next_collider", "tap BTN_Card", "tap BTN_EditDeck", "tap next_collider", "tap next_collider", "tap BTN_memberchange", "tap next_collider", "tap next_collider");
		int added = lastCard();
		tapCard(3);
		tapCard(added);
		play("tap BTN_OK");

		Assert.IsType<Scene_Quest>(SceneBase.NowScene);
		Assert.Equal(Tutorial.eMainPhase.Phase7, Tutorial.TutorialManager.getNowMainPhase());
		Assert.Equal(added, GP.Instance.PlayerData.getDeck(1).user_deck_card[1].user_card_id);
	}
}
