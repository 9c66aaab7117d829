using System;
using System.Collections;
using System.IO;
using UnityEngine;
using Xunit;

public class QuestTests : IClassFixture<NetServerFixture>, IDisposable
{
	readonly NetServerFixture server_;

	public QuestTests(NetServerFixture server)
	{
		server_ = server;
	}

	// GP.AC (the area and point states) is static: each test starts and leaves it as a new process has it.
	public void Dispose()
	{
		EngineHost.Reset();
		GP.AC = new ACSaveData();
	}

	// The start scene on a device of its own, run until Loading has given the player's data and the
	// title is up.
	void startLoaded(string device)
	{
		EngineHost.Reset();
		GP.AC = new ACSaveData();
		string data = Path.Combine(Path.GetTempPath(), "questtests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene != null && SceneBase.NowScene is Scene_Title
			&& GP.Instance.PlayerData != null && GP.Instance.ExtendData != null, 3000));
	}

	// Runs the game's coroutine on CoroutinePlayer to its end.
	static bool run(IEnumerator routine, int max_frames = 3000)
	{
		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(then(routine, () => done = true));
		return StartScene.RunUntil(() => done, max_frames);
	}

	static IEnumerator then(IEnumerator routine, Action end)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(routine);
		end();
	}

	// A registered Red player enters the quest scene; its world map is set up.
	void enterQuestMap(string device)
	{
		startLoaded(device);
		Assert.True(run(NetworkUtility.sendDebugChangeFaction((int)Param.Common.eFaction.Red)));
		Assert.True(run(NetworkUtility.sendSetTutorialInfo((int)Tutorial.eMainPhase.End)));
		Assert.Equal(Tutorial.eMainPhase.End, Tutorial.TutorialManager.getNowMainPhase());
		// QuestManager loads the map bundle once per process into GP; a test before this one in the same
		// process may have done so into a GP since reset.
		typeof(QuestManager).GetField("isLoadingStreamAssests_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Quest, SceneBase.eFadeType.All));
		Assert.True(StartScene.RunUntil(() => QuestManager.QuestMap != null && QuestManager.QuestMap.getArea(1) != null
			&& QuestManager.QuestMap.getArea(1).Root != null, 3000));
	}

	[Fact]
	public void QuestStartWithTooLittleMPAsksAndAJewelFillsMP()
	{
		startLoaded("quest-mp");
		Assert.True(run(NetworkUtility.sendDebugSetMP(3)));
		Param.User.User user = GP.Instance.PlayerData;
		int jewel = user.jewel;

		Assert.True(run(GP.Instance.checkStartQuest(1800022, 1800023, 3)));
		Assert.True(GP.Instance.IsLastCheckPassStartQuest);
		Assert.Null(Singleton<StaticUI>.Instance.getCommonDialog());

		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(then(GP.Instance.checkStartQuest(1800022, 1800023, 5), () => done = true));
		Assert.True(StartScene.RunUntil(() => Singleton<StaticUI>.Instance.getCommonDialog() != null, 300));
		Assert.False(done);
		Commands.Tap("Button_ok");
		Assert.True(StartScene.RunUntil(() => done, 3000));

		Assert.True(GP.Instance.IsLastCheckPassStartQuest);
		Assert.Equal(GP.Instance.PlayerData.max_mp, GP.Instance.PlayerData.user_mp);
		Assert.Equal(jewel - 1, GP.Instance.PlayerData.jewel);
	}

	[Fact]
	public void WorldMapOpensTheFactionsAreasAndTheEventAreaAfterItsClearEvent()
	{
		enterQuestMap("quest-map");

		Assert.Equal((int)ACSaveData.Area.eAreaState.New, ACSaveDataUtil.getArea(1).area_state);	// is_open_r
		Assert.Equal((int)ACSaveData.Area.eAreaState.Hidden, ACSaveDataUtil.getArea(2).area_state);	// blue only
		Assert.Equal((int)ACSaveData.Area.eAreaState.Hidden, ACSaveDataUtil.getArea(3).area_state);	// green only

		// Event 2: condition check_0001 (area 1 cleared), effect eff_0001 (open area 4).
		Assert.False(QuestEventSystem.isStartEvent(2));
		Assert.Equal((int)ACSaveData.Area.eAreaState.Hidden, ACSaveDataUtil.getArea(4).area_state);

		ACSaveDataUtil.setAreaState(1, ACSaveData.Area.eAreaState.Clear);
		Assert.True(QuestEventSystem.isStartEvent(2));
		QuestManager.QuestMap.setActive(true);

		Assert.Equal((int)ACSaveData.Area.eAreaState.New, ACSaveDataUtil.getArea(4).area_state);
	}

	[Fact]
	public void LoginBonusIsAskedForAgainOnlyAfterTheRegularConnectTime()
	{
		startLoaded("quest-login");
		GP.Instance.ExtendData.flg03 = 60;	// minutes between the checks
		Assert.True(run(GP.Instance.checkLoginBonus()));
		Assert.Equal(0, GP.Instance.LastLoginBonusList.api_result);
		Assert.Equal(7, GP.Instance.LastLoginBonusList.items.Length);

		GP.Instance.updateLoginBonusList("{}");
		Assert.True(run(GP.Instance.checkLoginBonus()));
		Assert.Null(GP.Instance.LastLoginBonusList);

		GP.Instance.ExtendData.flg03 = 0;
		Assert.True(run(GP.Instance.checkLoginBonus()));
		Assert.NotNull(GP.Instance.LastLoginBonusList);
	}

	[Fact]
	public void DayEffectRateTurnsPowerupAndCombineIntoACostFactor()
	{
		Param.Day.DayMst day = Param.Day.DayMst.create("{\"get_day_effect\":{\"num_results\":2,\"entry\":["
			+ "{\"effect\":2,\"rate\":20},{\"effect\":8,\"rate\":1.5}]}}");

		Assert.Equal(0.8f, day.getRate(Param.Common.eDayEffect.Powerup), 3);
		Assert.Equal(1.5f, day.getRate(Param.Common.eDayEffect.QuestExp), 3);
		Assert.Equal(1.0f, day.getRate(Param.Common.eDayEffect.Combine), 3);
		Assert.Equal("260|20,1.5", day.getArgs());
	}
}
