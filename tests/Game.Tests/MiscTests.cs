using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Invite and item codes (ExCodeManager against the server stand-in), the profile comment's
/// bad-word filter and the sound volumes kept in the local save, played from the start scene.
/// </summary>
public class MiscTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public MiscTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// A start scene on the device and data folder, run to the title.
	void startAtTitle(string device, string data)
	{
		EngineHost.Reset();
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Title && !SceneBase.IsTransitScene, 3000));
		Assert.True(StartScene.RunIdle());
	}

	// A new player on the device, its tutorial cleared as the game posts it and started again onto the
	// Quest scene, whose menus are then on.
	string register(string device, string name)
	{
		string data = Path.Combine(Path.GetTempPath(), "misctests-" + Guid.NewGuid().ToString("N"));
		startAtTitle(device, data);
		run("tap BTN_NormalPlay", "tap skip", "type Input_name " + name, "tap BTN_decide", "tap Button_ok", "tap skip", "tap BTN_FactionOK", "tap Button_ok");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest, 600));
		Assert.True(StartScene.RunIdle());
		send(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.End));
		startAtTitle(device, data);
		run("tap BTN_NormalPlay");
		// What the map shows on arrival, tapped while it shows: the information page (once a run), the login
		// bonus and the navigator's lines (the world map's, the raid area's opening, the raid boss's).
		string shown;
		for (int i = 0; i < 10 && (shown = Array.Find(new[] { "BTN_close", "BTN_LoginBonusClose", "next_collider" }, n => GameObject.Find(n) != null)) != null; i++) {
			run("tap " + shown);
		}
		return data;
	}

	static void run(params string[] commands)
	{
		foreach (string command in commands) {
			Assert.True(Commands.Run(command));
		}
	}

	// Runs the routine until it ends.
	static void send(IEnumerator routine)
	{
		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(wrap(routine, () => done = true));
		Assert.True(StartScene.RunUntil(() => done, 600));
	}

	static IEnumerator wrap(IEnumerator routine, Action done)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(routine);
		done();
	}

	// A new player's own invite code, from the ExCode scene (which it stays on).
	string myCode(string device, string name)
	{
		register(device, name);
		run("tap BTN_User", "tap BTN_invite");
		Assert.IsType<Scene_ExCode>(SceneBase.NowScene);
		send(Singleton<ExCodeManager>.Instance.sendInvitedInfo());
		return Singleton<ExCodeManager>.Instance.InvitedInfo.friend_code;
	}

	static int invite(string code)
	{
		ExCodeManager mng = Singleton<ExCodeManager>.Instance;
		send(mng.sendInvite(code));
		return mng.InviteResult.api_result;
	}

	static int itemCode(string code, int id)
	{
		ExCodeManager mng = Singleton<ExCodeManager>.Instance;
		send(mng.sendItemInput(code, id));
		return mng.ItemInputResult.result.api_result;
	}

	[Fact]
	public void AnotherPlayersInviteCodeIsTakenOnce()
	{
		string friend = myCode("misc-invite-friend", "Bea");
		string own = myCode("misc-invite-me", "Ann");

		Assert.NotEqual(0, invite("zzzzzzzz"));
		Assert.NotEqual(0, invite(own));
		Assert.Equal(0, invite(friend));
		Assert.NotEqual(0, invite(friend));
	}

	[Fact]
	public void ItemCodeGivesItsItemsOnce()
	{
		register("misc-item", "Cai");
		run("tap BTN_User", "tap BTN_invite");
		ExCodeManager mng = Singleton<ExCodeManager>.Instance;
		send(mng.sendItemCodeList());
		Param.ExCode.ItemCode campaign = mng.ItemData.items_codes[0];
		Assert.Equal(1, mng.ItemData.getRestInputNum(campaign.item_code_id));

		Assert.NotEqual(0, itemCode("WRONGCODE0000001", campaign.item_code_id));
		Assert.Equal(0, itemCode("TESTCODE00000001", campaign.item_code_id));
		Assert.Equal(campaign.item_list.Length, mng.ItemInputResult.item_list.Length);
		Assert.NotEqual(0, itemCode("TESTCODE00000001", campaign.item_code_id));
		send(mng.sendItemCodeList());
		Assert.Equal(0, mng.ItemData.getRestInputNum(campaign.item_code_id));
	}

	[Fact]
	public void FreeCommentIsMaskedBeforeItIsSent()
	{
		register("misc-comment", "Dov");
		run("tap BTN_User", "tap BTN_userinfo", "tap BNT_message", "type keyboard Hello idiot friends");
		Assert.Equal("Hello ***** friends", Singleton<UserInfoManager>.Instance.Menu_Top.getMessageLabel().text);
		run("tap BTN_Cancel");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest, 600));

		run("tap BTN_User", "tap BTN_userinfo");
		Assert.Equal("Hello ***** friends", Singleton<UserInfoManager>.Instance.UserInfos[0].user_comment);
	}

	[Fact]
	public void LobiChatClosesSoItOpensAgain()
	{
		register("misc-lobi", "Fay");
		run("tap BTN_Lobi");
		Assert.False(Main.IsOpenLobi);
	}

	[Fact]
	public void HelpTopicShowsItsSecondPage()
	{
		register("misc-help", "Gus");
		run("tap BTN_Other", "tap BTN_help", "tap 0000_ScrollList.ItemPrefab.0", "tap 0001_help_List_Item_s");
		string page2 = GP.getMsg(GP.Instance.getHelpDatas()[0].array_s_msg[1]);
		Assert.Equal(page2, GameObject.Find("Panel_help_topic/window/message/drug/locator/Label").GetComponent<UILabel>().text);
	}

	[Fact]
	public void VolumesAreKeptInTheLocalSave()
	{
		string data = register("misc-option", "Eda");
		run("tap BTN_Other", "tap BTN_option", "type 01_BGM/Slider 0.25", "type 02_SE/Slider 0.5");
		Assert.Equal(0.25f, GP.Instance.localSaveData.bgm_volume);

		startAtTitle("misc-option", data);
		Assert.Equal(0.25f, GP.Instance.localSaveData.bgm_volume);
		Assert.Equal(0.5f, GP.Instance.localSaveData.se_volume);
	}
}
