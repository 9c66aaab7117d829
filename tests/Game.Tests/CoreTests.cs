using System.Reflection;
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void ParceBasicFillsNestedArraysAndFailsOnAMissingBlock()
	{
		string json = "{\"gacha_list\":{\"num_results\":2,\"entry\":["
			+ "{\"gacha_id\":3,\"start_time\":\"2014-01-01 00:00:00\",\"gacha_type\":\"2\",\"box_gacha_data\":[{\"card_id\":10,\"is_acquisition\":1},{\"card_id\":11,\"is_acquisition\":0}]},"
			+ "{\"gacha_id\":4}]}}";
		Param.Gacha.GachaMst[] list;

		Assert.True(JsonParamBase.parce_basic(out list, json, "gacha_list", false));
		Assert.Equal(2, list.Length);
		Assert.Equal("2014-01-01 00:00:00", list[0].start_time);
		Assert.Equal(2, list[0].gacha_type);
		Assert.Equal(11, list[0].box_gacha_data[1].card_id);
		Assert.Equal(1, list[0].box_gacha_data[0].is_acquisition);
		Assert.Equal(4, list[1].gacha_id);
		Assert.Null(list[1].box_gacha_data);

		Assert.False(JsonParamBase.parce_basic(out list, json, "gacha_data", false));
		Assert.Null(list);
	}

	[Fact]
	public void LoginBonusParceJoinsItsBlocks()
	{
		string json = "{\"check_login_bonus\":{\"num_results\":1,\"entry\":[{\"api_result\":1,\"days\":5}]},"
			+ "\"login_bonus_gift\":{\"num_results\":2,\"entry\":[{\"present_type\":1,\"value\":100},{\"present_type\":3,\"value\":2}]}}";

		Param.Login.BonusMst bonus = Param.Login.BonusMst.parce(json);

		Assert.Equal(5, bonus.days);
		Assert.Equal(2, bonus.items.Length);
		Assert.Equal(100, bonus.items[0].value);
		Assert.Null(bonus.web_data);
		Assert.Null(Param.Login.BonusMst.parce("{\"login_bonus_gift\":{\"num_results\":0,\"entry\":[]}}"));
	}

	[Fact]
	public void DownloadListAndSaveDataAreReadThroughJsonDic()
	{
		string json = "{\"data_version\":12,\"download_list\":{\"num_results\":1,\"entry\":["
			+ "{\"filename\":\"msg.txt\",\"size\":40,\"hash\":\"abc\",\"key1\":\"k\",\"update_time\":\"2014-01-02 03:04:05\"}]},"
			+ "\"pack_list\":{\"num_results\":0,\"entry\":[]}}";
		JsonDic recv = new JsonDic(json);

		ResourceManager.DownloadFile file = new ResourceManager.DownloadFile(recv.getJsonDic("download_list").getJsonList("entry").getJsonDic(0));

		Assert.Equal(12, recv.getInt("data_version"));
		Assert.Equal("msg.txt", file.filename);
		Assert.Equal(40, file.size);
		Assert.Equal("k", file.aes_key);
		Assert.Equal(-1, file.ckf_size);
		Assert.Equal("20140102030405", file.update_time);

		// num_results beyond the entries: the missing ones read as null and are skipped.
		ACSaveData data = null;
		Assert.True(ACSaveDataUtil.parce(ref data, "{\"user_save_data\":{\"num_results\":2,\"entry\":[{\"save_index\":1}]}}"));
		Assert.False(ACSaveDataUtil.parce(ref data, json));
	}

	[Fact]
	public void InvokeSimpleMethodReachesTheQuestEventCheck()
	{
		System.Type invoker = typeof(QuestEventSystem).GetNestedType("Invoker", BindingFlags.NonPublic);
		object[] args = { new int[] { 9001 } };

		ACSaveDataUtil.setAreaState(9001, ACSaveData.Area.eAreaState.UNLOCK_HIDDEN);
		Assert.True((bool)Libs.invokeSimpleMethod(invoker, "check_", 1, args, 4));

		ACSaveDataUtil.clearArea(9001);
		Assert.False((bool)Libs.invokeSimpleMethod(invoker, "check_", 1, args, 4));
	}

	[Fact]
	public void SingletonInstanceGoesNullWhenItsObjectIsDestroyed()
	{
		EngineHost.Reset();
		Assert.Null(Singleton<MatchingSystem>.Instance);

		Singleton<MatchingSystem>.createInstance();
		Assert.NotNull(MatchingSystem.Instance);

		Singleton<MatchingSystem>.destroyInstance();
		EngineHost.Frame();
		Assert.Null(Singleton<MatchingSystem>.Instance);

		// A component that doesn't derive from Singleton is found too.
		CoroutinePlayer player = new GameObject("CoroutinePlayer").AddComponent<CoroutinePlayer>();
		Assert.Same(player, Singleton<CoroutinePlayer>.Instance);
	}

	[Fact]
	public void InputStaysOffWhileAnotherCallerHoldsIt()
	{
		EngineHost.Reset();
		new GameObject("CoroutinePlayer").AddComponent<CoroutinePlayer>();
		GameObject panel = (GameObject)Object.Instantiate(Resources.Load("Prefabs/NGUI/Panel/CardList/Panel_CardList_Detail", typeof(GameObject)));
		Menu_CardListDetail menu = panel.AddComponent<Menu_CardListDetail>();
		Input.resetEnable();
		Input.enable = false;

		menu.StartCoroutine(menu.detailPlayTween(CardListManager.eTweenAnim.Open));
		Assert.Equal(2, Input.enableCount);
		for (int i = 0; i < 5; i++)
		{
			EngineHost.Frame();
		}

		// The tween's own turning off is undone, the other caller's is not.
		Assert.Equal(1, Input.enableCount);
		Assert.False(Input.enable);
		Input.enable = true;
		Assert.True(Input.enable);
	}
}
