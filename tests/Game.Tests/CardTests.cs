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
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading && SceneBase.NowScene is Scene_Title && !StartScene.IsBusy(), 3000));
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

	[Theory]
	[InlineData(SceneBase.eScene.CardList)]
	[InlineData(SceneBase.eScene.Mission)]
	[InlineData(SceneBase.eScene.PresentBox)]
	public void Explore3(SceneBase.eScene scene)
	{
		startLoaded("explore3" + scene);
		run(NetworkUtility.sendDebugAddPresent(5, 3, 0, 0));
		SceneBase.startNextScene(scene, SceneBase.eFadeType.All);
		StartScene.RunUntil(() => SceneBase.NowScene != null && SceneBase.NowScene.GetType().Name == "Scene_" + scene && !StartScene.IsBusy(), 600);
		StartScene.RunIdle();
		Console.WriteLine("SCENE " + scene + Commands.Show());
	}
}
