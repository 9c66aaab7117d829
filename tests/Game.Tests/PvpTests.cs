using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PvpTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public PvpTests(NetServerFixture server)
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
		string data = Path.Combine(Path.GetTempPath(), "pvptests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading && SceneBase.NowScene is Scene_Title && !SceneBase.IsTransitScene, 3000));
	}

	static bool run(Func<bool> until, int frames = 3000)
	{
		return StartScene.RunUntil(until, frames);
	}

	static void frames(int n)
	{
		for (int i = 0; i < n; i++) {
			EngineHost.Frame();
		}
	}

	// The battle debug menu's Win: the enemy emptied and the battle flagged to end won.
	static void winBattle()
	{
		Assert.True(run(() => Singleton<BattleManager>.Instance != null && Singleton<BattleManager>.Instance.Enemy != null && Singleton<BattleManager>.Instance.Player != null));
		BattleManager m = Singleton<BattleManager>.Instance;
		m.Enemy.addHP(-999999);
		m.DebugEndCode = BattleManager.eEndCode.Win;
		m.IsYoerDebugEnd = true;
	}

	static void go(SceneBase.eScene scene)
	{
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(scene, SceneBase.eFadeType.All));
	}

	[Fact]
	public void ExploreFree()
	{
		startLoaded("pvp-explore");
		go(SceneBase.eScene.BattleSelect);
		Assert.True(run(() => Singleton<BattleSelectManager>.Instance != null && Singleton<BattleSelectManager>.Instance.Menu_Top != null && Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB != null && !SceneBase.IsTransitScene));
		frames(5);
		GP.Instance.BattleCommon.matching_timeout_count = 1;
		Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB((int)Menu_BattleSelectTop.eBtn.FreeBattle);
		int n = 0;
		bool ok = run(() => {
			if (++n % 300 == 0) Console.WriteLine("F" + n + " scene=" + SceneBase.NowScene + " ms=" + (Singleton<MatchingSystem>.Instance != null ? Singleton<MatchingSystem>.Instance.NowMatchingState + " now=" + Singleton<MatchingSystem>.Instance.IsNowMathing + " cnt=" + Singleton<MatchingSystem>.Instance.NowUpdateCount : "-") + " fbm=" + (Singleton<FreeBattleManager>.Instance != null ? "" + Singleton<FreeBattleManager>.Instance.NowState : "-"));
			return SceneBase.NowScene is Scene_Battle; }, 20000);
		Assert.True(ok);
		Console.WriteLine("MODE " + BattleManager.BattleSetupParam.mode);
		winBattle();
		n = 0;
		ok = run(() => {
			if (++n % 300 == 0) Console.WriteLine("F" + n + " scene=" + SceneBase.NowScene + " bm=" + (Singleton<BattleManager>.Instance != null ? "" + (BattleManager.eState)Singleton<BattleManager>.Instance.NowState : "-") + " fbm=" + (Singleton<FreeBattleManager>.Instance != null ? "" + Singleton<FreeBattleManager>.Instance.NowState : "-"));
			return SceneBase.NowScene is Scene_FreeBattle && !SceneBase.IsTransitScene; }, 20000);
		Assert.True(ok);
		frames(300);
		Console.WriteLine("RESULT win=" + FreeBattleManager.NowResultParam.is_win + " exp=" + FreeBattleManager.NowResultParam.get_exp + " pt=" + FreeBattleManager.NowResultParam.get_upgrade_pt);
	}
}
