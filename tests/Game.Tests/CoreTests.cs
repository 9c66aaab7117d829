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
	public void JsonDicReadsTheDownloadListShape()
	{
		string json = "{\"data_version\":12,\"download_list\":{\"num_results\":2,\"entry\":["
			+ "{\"filename\":\"msg.txt\",\"size\":40,\"hash\":\"abc\",\"key1\":\"k\",\"update_time\":\"2014-01-02 03:04:05\"}]},"
			+ "\"pack_list\":{\"num_results\":0,\"entry\":[]}}";

		JsonDic recv = new JsonDic(json);
		JsonDic files = recv.getJsonDic("download_list");
		JsonList entries = files.getJsonList("entry");

		Assert.Equal(12, recv.getInt("data_version"));
		Assert.Equal(2, files.getInt("num_results"));
		Assert.Equal("msg.txt", entries.getJsonDic(0).getString("filename", true));
		Assert.Equal(40, entries.getJsonDic(0).getInt("size"));
		Assert.Equal(-1, entries.getJsonDic(0).getInt("ckf_size"));
		Assert.Null(entries.getJsonDic(1));
		Assert.Null(recv.getJsonDic("user_save_data"));
	}

	[Fact]
	public void SingletonInstanceGoesNullWhenItsObjectIsDestroyed()
	{
		EngineHost.Reset();
		Assert.Null(Singleton<CoroutinePlayer>.Instance);

		GameObject go = new GameObject("CoroutinePlayer");
		CoroutinePlayer player = go.AddComponent<CoroutinePlayer>();
		Assert.Same(player, Singleton<CoroutinePlayer>.Instance);

		Object.Destroy(go);
		EngineHost.Frame();
		Assert.Null(Singleton<CoroutinePlayer>.Instance);
	}

	[Fact]
	public void InputEnableCountsEachTurningOff()
	{
		Input.resetEnable();
		Input.enable = false;
		Input.enable = false;
		Input.enable = true;
		Assert.False(Input.enable);
		Assert.Equal(1, Input.enableCount);

		int count = Input.forceEnable();
		Assert.True(Input.enable);
		Input.revertForceEnable(count);
		Assert.False(Input.enable);

		Input.enable = true;
		Input.enable = true;
		Assert.True(Input.enable);
		Assert.Equal(0, Input.enableCount);
	}
}
