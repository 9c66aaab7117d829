using System;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The guided first play (main phases kept on the server as tutorial_step, sub steps) and the
/// one-shot hints, through TutorialManager and the scenes that read it, against the server stand-in.
/// </summary>
public class TutorialTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public TutorialTests(NetServerFixture server)
	{
		server_ = server;
	}

	public void Dispose()
	{
		// Engine state is reset so nothing from one test carries into the next.
		EngineHost.Reset();
	}

	// A new device signed in: the player's data (tutorial phase None) and the local save loaded.
	void signIn(string device)
	{
		EngineHost.Reset();
		// A new temp folder for each run, so the local save starts empty.
		StartScene.Build("127.0.0.1:" + server_.Port, device, Path.Combine(Path.GetTempPath(), "tutorialtests-" + Guid.NewGuid().ToString("N")));
		Main.startConnectCB();
		// Waits for the title scene with player data loaded and nothing busy, up to 3000.
		Assert.True(StartScene.RunUntil(() => GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading && SceneBase.NowScene is Scene_Title && !StartScene.IsBusy(), 3000));
	}

	static void setPhase(Tutorial.eMainPhase phase)
	{
		CoroutinePlayer.Instance.StartCoroutine(Tutorial.TutorialManager.setTutorialStep(phase));
		// The phase is asserted only once it reads back and no request is still busy.
		Assert.True(StartScene.RunUntil(() => Tutorial.TutorialManager.getNowMainPhase() == phase && !StartScene.IsBusy(), 1000));
	}

	[Fact]
	public void PhasesGoInOrderOnTheServerAndEndIsTheClear()
	{
		signIn("tut-phase");
		Assert.Equal(Tutorial.eMainPhase.None, Tutorial.TutorialManager.getNowMainPhase());
		Assert.Equal(Tutorial.eMainPhase.PHASE_ENTRY, Tutorial.TutorialManager.getNextMainPhase());

		int last_sub_step = 0;
		// Every phase from Phase0 up to the one before End is set in turn, and each names the next
		// as phase + 1.
		for (Tutorial.eMainPhase phase = Tutorial.eMainPhase.Phase0; phase < Tutorial.eMainPhase.End; phase++)
		{
			setPhase(phase);
			Assert.False(Tutorial.TutorialManager.isEnd());
			Assert.Equal(phase + 1, Tutorial.TutorialManager.getNextMainPhase());
			Tutorial.TutorialManager.startMainPhase(phase);
			// Each phase starts at a higher sub step than the one before.
			Assert.True(Tutorial.TutorialManager.SubStep > last_sub_step);
			last_sub_step = Tutorial.TutorialManager.SubStep;
		}
		setPhase(Tutorial.eMainPhase.End);
		Assert.True(Tutorial.TutorialManager.isEnd());
		Assert.Equal(Tutorial.eMainPhase.End, Tutorial.TutorialManager.getNextMainPhase());
		// End is 9, so the loop above covers nine phases.
		Assert.Equal(9, (int)Tutorial.eMainPhase.End);
		Assert.Equal(1, GP.Instance.PlayerData.user_tutorial[0].is_tutorial_clear);

		// The server keeps the step: get_tutorial_info gives it back.
		GP.Instance.PlayerData.user_tutorial[0].tutorial_step = 0;
		CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.sendGetTutorialInfo());
		Assert.True(StartScene.RunUntil(() => Tutorial.TutorialManager.isEnd() && !StartScene.IsBusy(), 1000));
	}

	[Fact]
	public void OneShotHintIsShownOnce()
	{
		signIn("tut-oneshot");
		Assert.Equal(Tutorial.eOneShot.Mission, Tutorial.TutorialManager.checkOneShot(SceneBase.eScene.Mission, 0));
		Assert.Equal(Tutorial.eOneShot.Friend, Tutorial.TutorialManager.checkOneShot(SceneBase.eScene.Friend, 0));

		// What NaviCharaEventManager.playTutorialFirstSceneEvent records once the line was shown.
		GP.Instance.localSaveData.addOneShotTutorial((int)Tutorial.eOneShot.Mission);
		// Saved and reloaded, so the record has to survive the local save round trip.
		GP.Instance.localSave();
		GP.Instance.localLoad();

		// MAX means no hint is due for that scene.
		Assert.Equal(Tutorial.eOneShot.MAX, Tutorial.TutorialManager.checkOneShot(SceneBase.eScene.Mission, 0));
		// Recording one hint leaves the others still due.
		Assert.Equal(Tutorial.eOneShot.Friend, Tutorial.TutorialManager.checkOneShot(SceneBase.eScene.Friend, 0));
	}

	[Fact]
	public void TutorialBattleForcesTheEnemyCode682()
	{
		signIn("tut-battle");
		setPhase(Tutorial.eMainPhase.Phase4);
		// QuestState_AreaMap's Phase4 quest info sets sub step 25 before the quest starts.
		Tutorial.TutorialManager.setSubStep(25);
		Assert.Equal(25, BattleManager.getTutorialSubStep());

		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		BattleManager.BattleSetupParam.loadQuestData(1001, 1);
		BattleManager.BattleSetupParam.mode = BattleManager.eMode.VS_Quest;
		// Fixed seed and quest, so the battle setup is the same on every run.
		BattleManager.BattleSetupParam.seed = 1234;
		BattleManager.BattleSetupParam.user_deck_type = 1;
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Battle, SceneBase.eFadeType.All));
		// The battle scene load is slow, so the wait is up to 20000.
		Assert.True(StartScene.RunUntil(() => BattleManager.BattleSetupParam.enemy_numbers != null && Singleton<BattleManager>.Instance != null, 20000));
		// With sub step 25 the enemies are forced to this set whatever the quest data gives.
		Assert.Equal(new int[] { 6, 8, 2 }, BattleManager.BattleSetupParam.enemy_numbers);
	}
}
