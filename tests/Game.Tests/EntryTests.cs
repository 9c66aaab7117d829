using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Title routing, user entry (prologue, name, faction) and the transfer to a new device, played
/// through the start scene and the Player's touches against the server stand-in.
/// </summary>
public class EntryTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public EntryTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// A fresh start scene on the device (a new data folder), run to the title screen.
	void startAtTitle(string device)
	{
		EngineHost.Reset();
		StartScene.Build("127.0.0.1:" + server_.Port, device, Path.Combine(Path.GetTempPath(), "entrytests-" + Guid.NewGuid().ToString("N")));
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Title && !SceneBase.IsTransitScene, 3000));
		Assert.True(StartScene.RunIdle());
	}

	static void run(params string[] commands)
	{
		foreach (string command in commands) {
			Assert.True(Commands.Run(command));
		}
	}

	static bool showing(int msg_id)
	{
		return Commands.Show().Contains(GP.getMsg(msg_id));
	}

	static UserEntryManager entry()
	{
		return Singleton<UserEntryManager>.Instance;
	}

	static UserEntryManager.eState state()
	{
		return (UserEntryManager.eState)entry().NowState;
	}

	// Registers a new player with the name and the faction offered first; returns the faction.
	void register(string device, string name)
	{
		startAtTitle(device);
		run("tap BTN_NormalPlay", "tap skip", "type Input_name " + name, "tap BTN_decide", "tap Button_ok", "tap skip", "tap BTN_FactionOK", "tap Button_ok");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest, 600));
	}

	[Fact]
	public void NewPlayerGoesFromTitleThroughNameAndFactionToQuest()
	{
		startAtTitle("entry-new");
		run("tap BTN_NormalPlay");
		Assert.IsType<Scene_UserEntry>(SceneBase.NowScene);
		Assert.Equal(UserEntryManager.eState.Prologue, state());
		run("tap skip");
		Assert.Equal(UserEntryManager.eState.EntryName, state());

		// An empty name and one with a quote are refused, with their messages, and nothing is sent.
		run("tap BTN_decide");
		Assert.True(showing(3300001));
		run("tap BTN_close", "type Input_name Bad\"Name", "tap BTN_decide");
		Assert.True(showing(3300007));
		run("tap BTN_close");
		Assert.Equal(UserEntryManager.eState.EntryName, state());
		// A word of the bad-word table is masked as it is typed.
		run("type Input_name idiotking");
		Assert.Equal("*****king", entry().Menu_NameSelect.getName());

		run("type Input_name Erin", "tap BTN_decide", "tap Button_ok");
		Assert.Equal(UserEntryManager.eState.Prologue, state());
		Assert.Equal(UserEntryManager.ePrologue.Prologue2, UserEntryManager.Prologue);
		run("tap skip");
		Assert.Equal(UserEntryManager.eState.EntryFaction, state());
		// The faction offered is the one picked at random; the arrow turns to the next one.
		Assert.Equal(entry().SelectFaction, entry().Menu_FactionSelect.Faction);
		Param.Common.eFaction chosen = (Param.Common.eFaction)((int)entry().SelectFaction % 3 + 1);
		run("tap BTN_CursorR");
		Assert.Equal(chosen, entry().SelectFaction);
		run("tap BTN_FactionOK", "tap Button_ok");
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene is Scene_Quest, 600));

		// The server holds the name and faction: a new start on the device gets them, and the
		// title now leads to Quest.
		startAtTitle("entry-new");
		Assert.Equal("Erin", GP.Instance.PlayerData.user_name);
		Assert.Equal((int)chosen, GP.Instance.PlayerData.user_faction);
		run("tap BTN_NormalPlay");
		Assert.IsType<Scene_Quest>(SceneBase.NowScene);
	}

	[Fact]
	public void TransferNeedsTheNameAndItsEightCharacterPassword()
	{
		register("entry-old-device", "Faye");
		int user_id = GP.Instance.PlayerData.user_id;
		string pass = GP.Instance.PlayerData.move_pass;

		startAtTitle("entry-new-device");
		run("tap BTN_NormalPlay", "tap skip", "tap BTN_transfer");
		Assert.Equal(UserEntryManager.eState.Transfer, state());
		// A password that isn't 8 letters or digits is refused before any request.
		run("type name/Input_name Faye", "type password/Input_name abc", "tap BTN_decide");
		Assert.True(showing(207000));
		// A well-formed but wrong one is refused by the server; the screen stays.
		run("tap BTN_close", "type password/Input_name ZZZZ9999", "tap BTN_decide");
		Assert.True(showing(207001));
		run("tap BTN_close");
		Assert.Equal(UserEntryManager.eState.Transfer, state());

		run("type password/Input_name " + pass, "tap BTN_decide");
		Assert.IsType<Scene_Title>(SceneBase.NowScene);
		Assert.Equal(user_id, GP.Instance.PlayerData.user_id);
		Assert.Equal("Faye", GP.Instance.PlayerData.user_name);
	}
}
