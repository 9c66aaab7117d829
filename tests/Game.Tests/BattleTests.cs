using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BattleTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public BattleTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		EngineHost.Reset();
	}

	// The start scene on a device of its own, run until Loading has loaded the master tables and
	// game_start has given the player's data.
	void startLoaded(string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "battletests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading, 3000));
		((Main)UnityEngine.Object.FindObjectOfType(typeof(Main))).enabled = false; // TEMP noise
	}

	[Fact]
	public void WatchingAIBattleRunsToItsEnd()
	{
		startLoaded("battle-ai");
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		BattleManager.BattleSetupParam.loadQuestData(1001, 1);
		BattleManager.BattleSetupParam.mode = BattleManager.eMode.Watching_AI;
		BattleManager.BattleSetupParam.seed = 1234;
		BattleManager.BattleSetupParam.user_deck_type = 1;
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Battle, SceneBase.eFadeType.All));
		int last = -1;
		StartScene.RunUntil(() => {
			BattleManager m = Singleton<BattleManager>.Instance;
			if (m != null && m.Player != null && m.Player.NPC == null) { Param.Quest.QuestNPC npc; GP.Instance.getQuestNPC(1002, out npc); m.Player.NPC = npc; }
			if (m != null && m.NowState != last) { last = m.NowState; Console.WriteLine("STATE " + (BattleManager.eState)last + " frame"); }
			return m != null && m.getGameEndCode() != BattleManager.eEndCode.Idle;
		}, 20000);
		Assert.NotEqual(BattleManager.eEndCode.Idle, Singleton<BattleManager>.Instance.getGameEndCode());
	}
}
