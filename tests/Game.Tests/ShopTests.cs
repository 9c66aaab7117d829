using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Summons, crystal shop and jewel purchase, through the game's states and taps.
public class ShopTests : IClassFixture<NetServerFixture>, IDisposable
{
	const string RECEIPT_13 = "{\"productId\":\"jewel13\",\"purchaseToken\":\"test-";

	readonly NetServerFixture server_;

	public ShopTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		NativePlugin.resetReceiptData();
		EngineHost.Reset();
	}

	// A new player on a device of its own, at the title, then in the scene asked for.
	void enter(SceneBase.eScene scene, string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "shoptests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Title && !SceneBase.IsTransitScene, 3000));
		StartScene.RunIdle();
		SceneBase.startNextScene(scene, SceneBase.eFadeType.All);
		StartScene.RunIdle();
	}

	static void tap(string name)
	{
		Commands.Tap(name);
		StartScene.RunIdle();
	}

	static string label(string panel, string name)
	{
		return Libs.getChildComponent<UILabel>(GameObject.Find(panel).transform, name).text;
	}

	static Param.User.User player { get { return GP.Instance.PlayerData; } }

	static int summonsState { get { return Singleton<SummonsManager>.Instance.NowState; } }

	[Fact]
	public void FreeSummonSpendsMPAddsTheCardAndItsSaleIsSent()
	{
		enter(SceneBase.eScene.Summons, "shop-free");
		int mp = player.user_mp;
		int cards = player.user_cards.Length;
		int growth = player.growth_point;

		tap("002_002_GachaListItem_03");
		Assert.Equal((int)SummonsManager.eState.Detail, summonsState);
		tap("Button_1");
		tap("Button_ok");

		Assert.Equal((int)SummonsManager.eState.Product, summonsState);
		Assert.Single(GP.Instance.LastGachaResult);
		Param.Gacha.GachaResult got = GP.Instance.LastGachaResult[0];
		Assert.Equal(mp - 10, player.user_mp);
		Assert.Equal(cards + 1, player.user_cards.Length);
		Assert.Equal(got.card_id, player.getCard(got.user_card_id).card_id);

		// A touch skips the summon effect to the results; the card is sold there and the sale
		// goes out on leaving.
		tap("Panel_skip(Clone)");
		Assert.Equal((int)SummonsManager.eState.Result, summonsState);
		tap("result_000");
		tap("BTN_ResultSell");
		tap("Button_ok");
		tap("BTN_OK");

		Assert.Equal((int)SummonsManager.eState.Top, summonsState);
		Assert.Equal(cards, player.user_cards.Length);
		Assert.Null(player.getCard(got.user_card_id));
		Assert.True(player.growth_point > growth);
	}

	// A free summon short of MP, with an MP bottle (an MP present of 25): the tap still reaches
	// the offer, and the first bottle fills the MP for the summon; used up, the next shortage
	// offers the MP recovery.
	[Fact]
	public void FreeSummonShortOfMPIsPaidWithAnMPBottle()
	{
		enter(SceneBase.eScene.Summons, "shop-bottle");
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugSetMP(2));
		StartScene.RunIdle();
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugAddPresent((int)Param.Common.ePresentPrizeType.MP, 25, 0, 0));
		StartScene.RunIdle();

		tap("002_002_GachaListItem_03");
		tap("Button_1");
		tap("BTN_MP1");
		tap("Button_ok");

		Assert.Equal((int)SummonsManager.eState.Product, summonsState);
		Assert.Equal(2 + 25 - 10, player.user_mp);

		tap("Panel_skip(Clone)");
		tap("BTN_OK");
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugSetMP(2));
		StartScene.RunIdle();
		tap("002_002_GachaListItem_03");
		tap("Button_1");
		Assert.Equal(GP.getMsg(1800022), label("Panel_dialog2_check", "text"));
	}

	[Fact]
	public void BoxSummonTakesTheCardFromTheBoxAndResetRefillsIt()
	{
		enter(SceneBase.eScene.Summons, "shop-box");
		int jewel = player.jewel;
		Param.Gacha.GachaMst box = GP.Instance.LastGachaList.First(g => g.gacha_type == (int)Param.Common.eGachaType.PayBox);
		Assert.All(box.box_gacha_data, c => Assert.Equal(0, c.is_acquisition));

		tap("000_000_GachaListItem_01");
		tap("Button_1");
		tap("Button_ok");

		Assert.Equal((int)SummonsManager.eState.Product, summonsState);
		GP.Instance.getGachaData(box.gacha_id, out box);
		int card_id = GP.Instance.LastGachaResult[0].card_id;
		Assert.Equal(jewel - box.consume, player.jewel);
		Assert.Equal(new[] { card_id }, box.box_gacha_data.Where(c => c.is_acquisition == 1).Select(c => c.card_id));

		// The reset button of the box's card list, on its detail, refills the box (as the server says).
		tap("Panel_skip(Clone)");
		tap("BTN_OK");
		tap("000_000_GachaListItem_01");
		tap("BTN_reset");
		tap("Button_ok");
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendGetGachaList());
		StartScene.RunIdle();

		GP.Instance.getGachaData(box.gacha_id, out box);
		Assert.All(box.box_gacha_data, c => Assert.Equal(0, c.is_acquisition));
	}

	// The box gacha's multi draw takes its bulk number of cards for its bulk price. A second empties
	// the box, whose summon buttons are then off until its reset.
	[Fact]
	public void BoxMultiSummonDrawsItsBulkNumber()
	{
		enter(SceneBase.eScene.Summons, "shop-boxmulti");
		Param.Gacha.GachaMst box = GP.Instance.LastGachaList.First(g => g.gacha_type == (int)Param.Common.eGachaType.PayBox);
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugAddJewel(2 * box.bulk_consume));
		StartScene.RunIdle();
		int jewel = player.jewel;

		tap("000_000_GachaListItem_01");
		tap("Button_10");
		tap("Button_ok");

		Assert.True(box.bulk_num > 1);
		Assert.Equal(box.bulk_num, GP.Instance.LastGachaResult.Length);
		Assert.Equal(jewel - box.bulk_consume, player.jewel);

		Func<string, bool> on = name => GameObject.Find(name).GetComponent<UIButton>().isEnabled;
		tap("Panel_skip(Clone)");
		tap("BTN_OK");
		tap("000_000_GachaListItem_01");
		tap("Button_10");
		tap("Button_ok");
		tap("Panel_skip(Clone)");
		tap("BTN_OK");
		tap("000_000_GachaListItem_01");
		Assert.False(on("Button_1") || on("Button_10"));
		tap("BTN_reset");
		tap("Button_ok");
		Assert.True(on("Button_1") && on("Button_10"));
	}

	// A refusal (too few crystals: spent elsewhere while the detail, its swap on, is open) shows its
	// error row's message and keeps the player in the shop.
	[Fact]
	public void CrystalShopRefusalShowsItsMessageAndStaysInTheShop()
	{
		enter(SceneBase.eScene.Shop, "shop-refused");
		tap("crystal_item_002");
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendDebugAddCrystal(-player.crystal));
		StartScene.RunIdle();
		tap("BTN_DetailSwap");

		Assert.Equal(GP.getMsg(207003), label("Panel_dialog2_nobutton", "text"));
		tap("BTN_close");
		Assert.IsType<Scene_Shop>(SceneBase.NowScene);
	}

	[Fact]
	public void CrystalShopExchangeSpendsCrystalsForTheGoods()
	{
		enter(SceneBase.eScene.Shop, "shop-crystal");
		int crystal = player.crystal;
		int growth = player.growth_point;
		Param.Shop.CrystalShopItem goods = GP.Instance.CrystalShopItem[1];
		Assert.Equal((int)Param.Common.ePresentPrizeType.Ether, goods.present_type);

		tap("crystal_item_001");
		tap("BTN_DetailSwap");

		Assert.Equal(crystal - goods.price, player.crystal);
		Assert.Equal(growth + goods.value, player.growth_point);
		Assert.Equal(GP.getMsg(3201004), label("Panel_dialog2_nobutton", "text"));
	}

	// The store stand-in answers unpaid: the purchase ends cancelled with no jewel added. A
	// purchase a test sets as paid is sent as a receipt and credits the product's jewels.
	[Fact]
	public void JewelPurchaseIsCancelledUnlessPaidAndAPaidOneCreditsItsJewels()
	{
		enter(SceneBase.eScene.Summons, "shop-jewel");
		int jewel = player.jewel;
		tap("BTN_jewel");
		Assert.True(Singleton<StaticUI>.Instance.isOpenJewelShop());

		tap("BTN_Buy_jewel1");
		Assert.Equal(GP.getMsg(3200017), label("Panel_dialog2_nobutton(Clone)", "head"));
		Assert.Equal(jewel, player.jewel);
		Assert.False(Billing.isBilling());
		tap("BTN_JewelDialogClose");

		NativePlugin.TestSetPaid("jewel13", RECEIPT_13 + Guid.NewGuid() + "\"}", "signature");
		tap("BTN_Buy_jewel13");

		Assert.Equal(jewel + 13, player.jewel);
		Assert.Equal(string.Empty, NativePlugin.getReceipt());
		Assert.NotNull(GameObject.Find("Panel_shop_dialog(Clone)"));
	}

	// A paid purchase whose receipt never reached the server is sent again at the title.
	[Fact]
	public void TitleSendsAPendingReceipt()
	{
		enter(SceneBase.eScene.Summons, "shop-pending");
		int jewel = player.jewel;
		NativePlugin.TestSetPaid("jewel13", RECEIPT_13 + Guid.NewGuid() + "\"}", "signature");
		NativePlugin.requestPayment("jewel13");

		SceneBase.startNextScene(SceneBase.eScene.Title, SceneBase.eFadeType.All);
		StartScene.RunIdle();

		Assert.Equal(jewel + 13, player.jewel);
		Assert.Equal(string.Empty, NativePlugin.getReceipt());
	}

	// 717005 drops the receipt at once; 717002-717004 only once the three-day local limit has
	// passed (the first such error starts it); 717001 and 717006 never.
	[Fact]
	public void ReceiptIsDroppedByItsErrorCodeAndTheLocalLimit()
	{
		enter(SceneBase.eScene.Summons, "shop-receipt");
		LocalSaveData save = GP.Instance.localSaveData;
		save.clearLocalReceiptLimit();

		Assert.True(Billing.isDeleteReceiptData("717005"));
		Assert.False(Billing.isDeleteReceiptData("717001"));
		Assert.False(Billing.isDeleteReceiptData("717006"));
		Assert.Equal(-1, save.local_receipt_limit);

		Assert.False(Billing.isDeleteReceiptData("717003"));
		Assert.Equal(int.Parse(DateTime.Today.AddDays(3).ToString("yyyyMMdd")), save.local_receipt_limit);
		Assert.False(Billing.isDeleteReceiptData("717002"));

		save.local_receipt_limit = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
		Assert.True(Billing.isDeleteReceiptData("717004"));
		Assert.Equal(-1, save.local_receipt_limit);
	}
}
