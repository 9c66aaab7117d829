using System;
using System.IO;
using System.Linq;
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

	// The start scene on a device of its own, run until Loading has loaded the master tables,
	// game_start has given the player's data and the Title scene stands.
	void startLoaded(string device)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "pvptests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		// The scene and GP of an earlier test are destroyed (null) but still referenced by the statics.
		Assert.True(run(() => SceneBase.NowScene != null && SceneBase.NowScene is Scene_Title && !SceneBase.IsTransitScene
			&& GP.Instance != null && GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading));
	}

	static bool run(Func<bool> until, int frames = 3000)
	{
		return StartScene.RunUntil(until, frames);
	}

	// A coroutine of the game's run to its end.
	static void runCoroutine(System.Collections.IEnumerator routine)
	{
		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(wrap(routine, () => done = true));
		Assert.True(run(() => done));
	}

	static System.Collections.IEnumerator wrap(System.Collections.IEnumerator routine, Action end)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(routine);
		end();
	}

	static void frames(int n)
	{
		for (int i = 0; i < n; i++) {
			EngineHost.Frame();
		}
	}

	// Free battle from the battle select: the entry, the polls of a search nobody answers, the
	// ghost the server gives after the search times out, the battle, free_result and the result.
	[Fact]
	public void FreeBattleMatchingStepsFromEntryToGhostBattleAndResult()
	{
		// Another stored player, whose deck the server makes the ghost of; its search stopped
		// (closed at once) is paired with nobody.
		string rival = "Ghost" + Guid.NewGuid().ToString("N").Substring(0, 6);
		startLoaded("pvp-free-rival");
		runCoroutine(NetworkUtility.sendUserEntry(rival, null));
		runCoroutine(NetworkUtility.sendSetFaction(Param.Common.eFaction.Blue, 0));
		runCoroutine(NetworkUtility.sendFreeBattleMatchingEnter(Param.Matching.MatchingUserData.serializeUserData(GP.Instance.PlayerData, (int)Param.Common.eDeckType.FreeBattle, null)));
		System.Threading.Thread.Sleep(6000);

		startLoaded("pvp-free");
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All));
		Assert.True(run(() => Singleton<BattleSelectManager>.Instance != null && Singleton<BattleSelectManager>.Instance.Menu_Top != null
			&& Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB != null && !SceneBase.IsTransitScene));
		frames(5);
		GP.Instance.BattleCommon.matching_timeout_count = 1;	// seconds of search before the ghost
		int prev_exp = GP.Instance.PlayerData.user_exp;
		Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB((int)Menu_BattleSelectTop.eBtn.FreeBattle);

		// Entered: the search polls matching_update and stays Idle (no opponent).
		Assert.True(run(() => Singleton<MatchingSystem>.Instance != null && Singleton<MatchingSystem>.Instance.IsNowMathing
			&& Singleton<MatchingSystem>.Instance.NowUpdateCount > 1));
		Assert.Equal(Param.Matching.eMatchingStatus.Idle, Singleton<MatchingSystem>.Instance.NowMatchingState);
		Assert.Equal(BattleManager.eMode.FreeBattlePvP, BattleManager.BattleSetupParam.mode);

		// Timed out: the ghost is the opponent.
		Assert.True(run(() => SceneBase.NowScene is Scene_Battle, 20000));
		Assert.Equal(BattleManager.eMode.FreeBattleGhost, BattleManager.BattleSetupParam.mode);
		Assert.True(BattleManager.BattleSetupParam.is_last_battle_ghost_npc);
		Assert.NotNull(BattleManager.BattleSetupParam.enemy_user);
		Assert.Equal(rival, BattleManager.BattleSetupParam.enemy_user.user_name);

		winBattle();
		Assert.True(run(() => SceneBase.NowScene is Scene_FreeBattle && !SceneBase.IsTransitScene, 20000));
		Assert.True(FreeBattleManager.NowResultParam.is_win);
		Assert.True(FreeBattleManager.NowResultParam.get_exp > 0);
		Assert.Equal(prev_exp + FreeBattleManager.NowResultParam.get_exp, GP.Instance.PlayerData.user_exp);
	}

	// Two players searching a free battle at once are paired: each gets the other's user data and
	// fights the other (FreeBattlePvP), not a ghost. The other is a second Player on its own device,
	// its frames fed in real time (the search counts real seconds), entered as docs/jobs-pvp.md's newuser.
	// Closed before its battle start, it leaves the wait for that start to run out: an NPC instead.
	[Fact]
	public void TwoPlayersSearchingAFreeBattleAtOnceFightEachOther()
	{
		string rival = "Live" + Guid.NewGuid().ToString("N").Substring(0, 6);
		string device = "pvp-" + rival, data = Path.Combine(Path.GetTempPath(), "pvptests-" + device);
		System.Text.StringBuilder log = new System.Text.StringBuilder();
		otherPlayer(device, data, log, "wait 60", "tap BTN_NormalPlay", "tap skip", "type Input_name " + rival, "tap BTN_decide",
			"tap Button_ok", "tap skip", "tap BTN_FactionOK", "tap Button_ok", "wait 60", "quit").WaitForExit();
		System.Net.WebClient web = new System.Net.WebClient();
		web.Headers[System.Net.HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
		web.UploadString("http://127.0.0.1:" + server_.Port + "/api/set_tutorial_info", "device_id=" + device + "&tutorial_step=9&is_tutorial_clear=1");
		System.Diagnostics.Process other = otherPlayer(device, data, log, "wait 30", "tap BTN_NormalPlay", "wait 200", "tap BTN_close", "wait 100",
			"tap next_collider", "wait 60", "tap next_collider", "wait 60", "tap next_collider", "wait 60", "tap BTN_PvP", "wait 100", "tap BattleSelect_FreeBattle");
		new System.Threading.Thread(() => { while (!other.HasExited) { other.StandardInput.WriteLine("wait 3"); System.Threading.Thread.Sleep(100); } }) { IsBackground = true }.Start();
		try {
			Func<string, bool> logged = text => { lock (log) return log.ToString().Contains(text); };
			for (int i = 0; i < 600 && !logged("free_matching_enter"); i++) System.Threading.Thread.Sleep(100);
			Assert.True(logged("free_matching_enter"));

			startLoaded("pvp-live-me");
			CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.BattleSelect, SceneBase.eFadeType.All));
			Assert.True(run(() => Singleton<BattleSelectManager>.Instance != null && Singleton<BattleSelectManager>.Instance.Menu_Top != null
				&& Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB != null && !SceneBase.IsTransitScene));
			frames(5);
			Singleton<BattleSelectManager>.Instance.Menu_Top.OnClickCB((int)Menu_BattleSelectTop.eBtn.FreeBattle);
			Assert.True(run(() => SceneBase.NowScene is Scene_Battle, 20000));
			Assert.Equal(BattleManager.eMode.FreeBattlePvP, BattleManager.BattleSetupParam.mode);
			Assert.Equal(rival, BattleManager.BattleSetupParam.enemy_user.user_name);
			for (int i = 0; i < 300 && !logged("[scene]FreeBattle -> Battle"); i++) System.Threading.Thread.Sleep(100);
			Assert.True(logged("[scene]FreeBattle -> Battle"));
			other.Kill();
			Assert.True(run(() => BattleManager.BattleSetupParam.mode == BattleManager.eMode.FreeBattleGhost, 20000));
		}
		finally {
			if (!other.HasExited) other.Kill();
		}
	}

	// A Player process on its own device, with these commands on its standard input; its output goes to log.
	System.Diagnostics.Process otherPlayer(string device, string data, System.Text.StringBuilder log, params string[] commands)
	{
		string exe = Path.Combine(NetServerFixture.RepoRoot(), "stubs", "Player", "bin", "Debug", "net48", "Player.exe");
		System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono", "\"" + exe + "\" --server 127.0.0.1:" + server_.Port + " --device " + device + " --data \"" + data + "\"");
		psi.UseShellExecute = false;
		psi.RedirectStandardInput = true;
		psi.RedirectStandardOutput = true;
		System.Diagnostics.Process p = System.Diagnostics.Process.Start(psi);
		p.OutputDataReceived += (s, e) => { lock (log) log.AppendLine(e.Data); };
		p.BeginOutputReadLine();
		foreach (string c in commands) p.StandardInput.WriteLine(c);
		return p;
	}

	// The battle debug menu's Win: the enemy emptied and the battle flagged to end won; then taps
	// until the battle has left.
	static void winBattle()
	{
		Assert.True(run(() => Singleton<BattleManager>.Instance != null && Singleton<BattleManager>.Instance.Enemy != null && Singleton<BattleManager>.Instance.Player != null));
		BattleManager m = Singleton<BattleManager>.Instance;
		m.Enemy.addHP(-999999);
		m.DebugEndCode = BattleManager.eEndCode.Win;
		m.IsYoerDebugEnd = true;
		int n = 0;
		run(() => {
			n++;
			if (n % 30 == 0) EngineHost.SetMouse(true, Vector3.zero);
			if (n % 30 == 2) EngineHost.SetMouse(false, Vector3.zero);
			return !(SceneBase.NowScene is Scene_Battle);
		}, 20000);
	}

	// The coliseum's deck rules, judged on the player's coliseum deck.
	[Fact]
	public void ColiseumEnterJudgeRulesOnTheColiseumDeck()
	{
		startLoaded("pvp-coliseum");
		runCoroutine(NetworkUtility.sendGetColiseumInfo());
		Param.Coliseum.ColiseumData col = GP.Instance.getColiseumData(Param.Common.eColiseumType.Leag_1);
		Assert.NotNull(col);
		Param.User.User user = GP.Instance.PlayerData;
		Param.User.UserDeck deck = user.getDeck((int)Param.Common.eDeckType.Coliseum);
		Assert.NotNull(deck);
		int card_id = user.getCard(deck.user_deck_card[0].user_card_id).card_id;
		int cost = deck.user_deck_card.Sum(c => { Param.Card.CardData d; GP.Instance.getCardData(user.getCard(c.user_card_id).card_id, out d); return d.cost; });

		// The coliseum's own rule (deck cost at most 40), kept by the starting deck.
		Assert.Equal(15, col.coliseum_deck_rule.Single().deck_rule_type);
		Assert.Equal(cost <= col.coliseum_deck_rule.Single().deck_rule_value, GP.Instance.isColiseumEnterOK(Param.Common.eColiseumType.Leag_1, GP.Instance.NowColiseumInfo.coliseum_id));

		Func<int, int, bool> judge = (type, value) => {
			col.coliseum_deck_rule = new[] { new Param.Coliseum.ColiseumEnterJudgeData { deck_rule_type = type, deck_rule_value = value } };
			return GP.Instance.isColiseumEnterOK(Param.Common.eColiseumType.Leag_1, GP.Instance.NowColiseumInfo.coliseum_id);
		};
		Assert.True(judge(25, card_id));	// the card must be in the deck
		Assert.False(judge(25, 999999));
		Assert.False(judge(26, card_id));	// the card must not be in the deck
		Assert.True(judge(26, 999999));
		Assert.True(judge(15, cost));		// deck cost at most
		Assert.False(judge(15, cost - 1));
		Assert.True(judge(16, cost));		// deck cost at least
		Assert.False(judge(16, cost + 1));
		// Without a coliseum deck the cost sum is 0.
		Param.User.UserDeck[] decks = user.user_deck;
		user.user_deck = decks.Where(d => d != deck).ToArray();
		Assert.True(judge(15, 0));
		user.user_deck = decks;

		col.coliseum_deck_rule = new Param.Coliseum.ColiseumEnterJudgeData[0];
		Assert.True(GP.Instance.isColiseumEnterOK(Param.Common.eColiseumType.Leag_1, GP.Instance.NowColiseumInfo.coliseum_id));
	}

	// The friend search's level (five either side, from 1), name and follower parameters, as the
	// server answers them.
	[Fact]
	public void FriendSearchSendsLevelRangeNameAndFollowers()
	{
		string rival = "Rival" + Guid.NewGuid().ToString("N").Substring(0, 6);
		startLoaded("pvp-friend-rival");
		runCoroutine(NetworkUtility.sendUserEntry(rival, null));
		Assert.False(Main.IsLastNetworkError);

		startLoaded("pvp-friend-me");
		FriendManager mng = new GameObject("friend_mng").AddComponent<FriendManager>();
		Func<Param.Common.eFriendSearchType, string, bool, bool> found = (type, text, follower) => {
			runCoroutine(mng.getSearchFriendData(type, text, follower));
			return mng.LastSearchFriendDatas.Any(f => f.user_name == rival);
		};
		Assert.True(found(Param.Common.eFriendSearchType.Lv, "3", false));		// 1 to 8 holds level 1
		Assert.False(found(Param.Common.eFriendSearchType.Lv, "20", false));	// 15 to 25 doesn't
		Assert.True(found(Param.Common.eFriendSearchType.Auto, "", false));
		Assert.True(found(Param.Common.eFriendSearchType.UserName, rival, false));
		Assert.False(found(Param.Common.eFriendSearchType.UserName, rival + "x", false));
		Assert.False(found(Param.Common.eFriendSearchType.UserName, rival, true));	// not a follower
	}

	// The raid bonus points of each judge of the shipped bonus ratios (1: damage percent divided by
	// 10 times 2, 2: first three hits 5, 3: every third challenge 1, 4: boss defeated 20).
	[Fact]
	public void RaidbossContributionJudgesSumTheirPoints()
	{
		startLoaded("pvp-raid-points");
		Param.Quest.QuestNPC npc = new Param.Quest.QuestNPC();
		npc.hp = 1000;
		RaidbossContributionManager.InData all = new RaidbossContributionManager.InData();
		all.raidboss_npc = npc;
		all.now_sum_damage = 250;	// 25 % -> 2 -> 4 points
		all.is_first_3hit = true;
		all.now_battle_count = 3;
		all.is_dead_boss = true;
		Assert.Equal(4f + 5f + 1f + 20f, RaidbossContributionManager.calcResult(all).sum_point);

		RaidbossContributionManager.InData none = new RaidbossContributionManager.InData();
		none.raidboss_npc = npc;
		none.now_sum_damage = 0;
		none.now_battle_count = 2;
		Assert.Equal(0f, RaidbossContributionManager.calcResult(none).sum_point);
	}

	// The raid's combo attack factor (combo table rows 5/10/999) and the raid area's stronger card.
	[Fact]
	public void RaidComboFacterAndSPAttackCardFacter()
	{
		startLoaded("pvp-raid-facter");
		Assert.Equal(0.1f, GP.Instance.calcRaidBossComboAtkFacter(2));
		Assert.Equal(0.1f, GP.Instance.calcRaidBossComboAtkFacter(5));
		Assert.Equal(0.2f, GP.Instance.calcRaidBossComboAtkFacter(6));
		Assert.Equal(0.3f, GP.Instance.calcRaidBossComboAtkFacter(5000));

		runCoroutine(NetworkUtility.sendGetRaidbossUserInfo());
		Assert.Equal(5, GP.Instance.RaidBossUserInfo.area_id);
		Assert.Equal(1.5f, GP.Instance.getRaidbossSPAttackCardFacter(1));
		Assert.Equal(1.0f, GP.Instance.getRaidbossSPAttackCardFacter(2));
	}

	// A won quest of the raid area finds the raid boss; damage stays on it (its defeat:
	// RaidBossRescueListToBattleDefeatsTheFriendsBoss).
	[Fact]
	public void RaidBossAppearsAfterARaidAreaQuestAndKeepsDamage()
	{
		startLoaded("pvp-raid-boss");
		runCoroutine(NetworkUtility.sendGetRaidbossUserInfo());
		Assert.True(GP.Instance.IsExistsRaidBossArea);
		Assert.Null(GP.Instance.NowRaidBossInfo);

		winRaidAreaQuest();
		Param.RaidBoss.RaidBossInfo boss = GP.Instance.NowRaidBossInfo;
		Assert.NotNull(boss);
		Assert.Equal(0, boss.boss_state);
		Assert.Equal(1, boss.raid_boss_type);
		Assert.Equal(3000, boss.boss_hp);	// its quest NPC's HP

		runCoroutine(NetworkUtility.sendRaidbossQuestStart(boss.raid_boss_unique_id, boss.raid_boss_type));
		Assert.Equal(boss.raid_boss_unique_id, GP.Instance.NowRaidBossInfo.raid_boss_unique_id);
		runCoroutine(NetworkUtility.sendResultRaidbossQuest(raidResult(boss, 1200, false)));
		Assert.Equal(1800, GP.Instance.NowRaidBossInfo.boss_hp);
		Assert.Equal(0, GP.Instance.NowRaidBossInfo.boss_state);
		Assert.Equal(1200, GP.Instance.RaidBossUserInfo.now_point);
		Assert.Null(GP.Instance.LastRaidBossBonus.FirstOrDefault());
	}

	// The finder starts the found boss from its point on the raid area's map: raid_boss_quest_start
	// (the server counts the challenge), not the raid area's normal quest start.
	[Fact]
	public void RaidBossFinderStartsTheBossFromItsPointOnTheMap()
	{
		startLoaded("pvp-raid-map");
		// No faction: not a ghost of the free battle test, and no navigator lines to close.
		runCoroutine(NetworkUtility.sendUserEntry("Map" + Guid.NewGuid().ToString("N").Substring(0, 6), null));
		runCoroutine(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.End));
		runCoroutine(NetworkUtility.sendGetRaidbossUserInfo());
		winRaidAreaQuest();
		toQuestMap();
		player("tap switch_00", "wait 200", "tap point199/QuestPoint(Clone)/Button", "wait 100", "tap BTN_Start");
		Assert.True(run(() => SceneBase.NowScene is Scene_Battle, 5000));
		Assert.Equal(1, GP.Instance.NowRaidBossInfo.challenge_count);
		QuestManager.NowSetupParam = null;	// the next test's quest map starts on the world map, as a new game does
	}

	static void click(GameObject go)
	{
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
		EngineHost.Frame();
	}

	// The coliseum from the quest map, by the Player's taps: the PvP button, the coliseum banner,
	// its detail's OK and the entry dialog; a search cancelled (no ticket), the entry, the ghost
	// after the search, the rival, the battle, and coliseum_result's screen (a ticket).
	[Fact]
	public void ColiseumFromTheQuestMapTakesATicketFightsTheGhostAndShowsTheResult()
	{
		startLoaded("pvp-coliseum-run");
		runCoroutine(NetworkUtility.sendUserEntry("Colin", null));	// no faction: not a ghost of the free battle test
		runCoroutine(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.End));
		toQuestMap();
		Assert.IsType<Scene_Quest>(SceneBase.NowScene);
		player("tap BTN_PvP", "wait 100");
		int tickets = GP.Instance.getColiseumTicketNum((Param.Common.eTicketType)GP.Instance.getColiseumData(Param.Common.eColiseumType.Leag_1).ticket_type);
		player("tap Coliseum_TopBanner_01(Clone)", "wait 100");
		Assert.Equal((int)ColiseumManager.eState.ColiseumDetail, Singleton<ColiseumManager>.Instance.NowState);
		player("tap BTN_OK", "wait 60", "tap Button_ok", "tap BTN_Cancel");
		GP.Instance.BattleCommon.matching_timeout_count = 1;	// seconds of search before the ghost
		player("tap BTN_OK", "wait 60", "tap Button_ok");

		Assert.True(run(() => SceneBase.NowScene is Scene_Battle, 20000));
		Assert.Equal(BattleManager.eMode.ColiseumGhost, BattleManager.BattleSetupParam.mode);
		winBattle();
		Assert.True(run(() => SceneBase.NowScene is Scene_Coliseum && Singleton<ColiseumManager>.Instance != null
			&& Singleton<ColiseumManager>.Instance.NowState == (int)ColiseumManager.eState.Result, 20000));
		Assert.True(ColiseumManager.NowResultParam.IsWin);
		StartScene.RunIdle();	// coliseum_result's answer
		Assert.Equal(tickets - 1, GP.Instance.getColiseumTicketNum((Param.Common.eTicketType)GP.Instance.getColiseumData(Param.Common.eColiseumType.Leag_1).ticket_type));
		// The rank is a place among the players by points: the only one with points is first.
		Assert.Equal(1, GP.Instance.NowColiseumInfo.getUserData(Param.Common.eColiseumType.Leag_1).ranking);
	}

	// From the title to the quest map, what it shows on arrival tapped while it shows: the notice (once a run)
	// and the login bonus.
	static void toQuestMap()
	{
		player("tap BTN_NormalPlay");
		string shown;
		for (int i = 0; i < 10 && (shown = Array.Find(new[] { "BTN_close", "BTN_LoginBonusClose" }, n => GameObject.Find(n) != null)) != null; i++) {
			player("tap " + shown);
		}
	}

	// The Player's commands, each run until the game is idle.
	static void player(params string[] commands)
	{
		foreach (string c in commands) {
			Assert.True(Commands.Run(c));
		}
	}

	// A battle against a one-sided friend's deck (no live friend), sent as friend_one_side_result,
	// back to the friend list.
	[Fact]
	public void FriendBattleWithoutTheFriendOnlineIsAgainstTheFriendsDeck()
	{
		string rival = "Pal" + Guid.NewGuid().ToString("N").Substring(0, 6);
		startLoaded("pvp-fb-rival");
		runCoroutine(NetworkUtility.sendUserEntry(rival, null));

		startLoaded("pvp-fb-me");
		FriendManager mng = new GameObject("friend_mng").AddComponent<FriendManager>();
		runCoroutine(mng.getSearchFriendData(Param.Common.eFriendSearchType.UserName, rival, false));
		runCoroutine(NetworkUtility.sendAddFriend(mng.LastSearchFriendDatas.Single(f => f.user_name == rival).user_id));
		runCoroutine(NetworkUtility.sendGetFriendList(0, 50));
		Param.User.UserFriend friend = GP.Instance.LastFriendList.Single(f => f.user_name == rival);
		Assert.True(friend.isFriend());
		Assert.Equal(0, friend.is_already_battle);
		UnityEngine.Object.Destroy(mng.gameObject);

		FriendManager.NowSetupParam = new FriendManager.SetupParam();
		FriendManager.NowSetupParam.LastGetMP = 5;
		FriendBattleManager.setupNPCFriendBattle(friend);
		Assert.True(BattleManager.BattleSetupParam.is_last_friend_battle_oneside);
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Battle, SceneBase.eFadeType.All));
		Assert.True(run(() => SceneBase.NowScene is Scene_Battle && !SceneBase.IsTransitScene, 5000));
		Assert.Equal(BattleManager.eMode.FriendBattleGhost, BattleManager.BattleSetupParam.mode);
		Assert.Equal(rival, BattleManager.BattleSetupParam.enemy_user.user_name);
		winBattle();
		Assert.True(run(() => SceneBase.NowScene is Scene_Friend && !SceneBase.IsTransitScene, 20000));
		Assert.False(Main.IsLastNetworkError);
		// The first battle is recorded: the next offers no first-battle MP.
		runCoroutine(NetworkUtility.sendGetFriendList(0, 50));
		Assert.Equal(1, GP.Instance.LastFriendList.Single(f => f.user_name == rival).is_already_battle);
	}

	// The finder wins a raid area quest; a player who follows the finder sees the boss in the
	// RaidBoss scene's rescue list, opens it, starts the battle, wins, and raid_boss_quest_result
	// takes the boss down.
	[Fact]
	public void RaidBossRescueListToBattleDefeatsTheFriendsBoss()
	{
		string finder = "Finder" + Guid.NewGuid().ToString("N").Substring(0, 6);
		startLoaded("pvp-raid-finder");
		runCoroutine(NetworkUtility.sendUserEntry(finder, null));
		runCoroutine(NetworkUtility.sendGetRaidbossUserInfo());
		winRaidAreaQuest();
		int boss_id = GP.Instance.NowRaidBossInfo.raid_boss_unique_id;

		startLoaded("pvp-raid-helper");
		FriendManager mng = new GameObject("friend_mng").AddComponent<FriendManager>();
		runCoroutine(mng.getSearchFriendData(Param.Common.eFriendSearchType.UserName, finder, false));
		runCoroutine(NetworkUtility.sendAddFriend(mng.LastSearchFriendDatas.Single(f => f.user_name == finder).user_id));
		UnityEngine.Object.Destroy(mng.gameObject);
		runCoroutine(NetworkUtility.sendGetRaidbossUserInfo());
		Assert.Equal(1, GP.Instance.getRaidbossRescueCount());

		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.RaidBoss, SceneBase.eFadeType.All));
		Assert.True(run(() => SceneBase.NowScene is Scene_RaidBoss && !SceneBase.IsTransitScene && Singleton<RaidBossManager>.Instance != null));
		Assert.True(run(() => GameObject.Find("rescue_000") != null));
		frames(10);
		click(GameObject.Find("rescue_000"));
		Assert.True(run(() => Singleton<RaidBossManager>.Instance.LastSelectRaidBoss != null && GameObject.Find("BTN_QuestInfo") != null));
		Assert.Equal(boss_id, Singleton<RaidBossManager>.Instance.LastSelectRaidBoss.raid_boss_unique_id);
		frames(10);
		click(GameObject.Find("BTN_QuestInfo"));
		Assert.True(run(() => GameObject.Find("BTN_Start") != null));
		frames(10);
		click(GameObject.Find("BTN_Start"));
		Assert.True(run(() => SceneBase.NowScene is Scene_Battle && !SceneBase.IsTransitScene, 5000));
		Assert.Equal(BattleManager.eMode.Raidboss_Quest, BattleManager.BattleSetupParam.mode);
		// The boss's shield numbers are its code.
		Param.RaidBoss.RaidBossInfo fought = BattleManager.BattleSetupParam.raidboss_info;
		Assert.Equal(new[] { fought.shield_id1, fought.shield_id2, fought.shield_id3 }, BattleManager.BattleSetupParam.enemy_numbers);
		winBattle();
		Assert.True(SceneBase.NowScene is Scene_BattleResult);
		Assert.Equal(1, GP.Instance.NowRaidBossInfos[0].boss_state);
		Assert.Equal(0, GP.Instance.NowRaidBossInfos[0].boss_hp);
		Assert.Single(GP.Instance.LastRaidBossBonus);
	}

	// The raid area's quest 5001 started and won, its point cleared, as the quest map sends them.
	static void winRaidAreaQuest()
	{
		Param.Quest.QuestData quest;
		Assert.True(GP.Instance.getQuestData(5001, out quest));
		runCoroutine(NetworkUtility.sendRaidbossNormalQuestStart(quest.quest_id));
		ACSaveDataUtil.setPointState(quest.area_id, quest.point_id, ACSaveData.Area.ePointState.Clear);
		Param.Battle.InQuestResultData won = new Param.Battle.InQuestResultData();
		won.area_id = quest.area_id;
		won.quest_id = quest.quest_id;
		won.result_id = 1;
		runCoroutine(NetworkUtility.sendRaidbossAreaNormalResultQuest(won));
	}

	static Param.RaidBoss.RaidbossResultInData raidResult(Param.RaidBoss.RaidBossInfo boss, int damage, bool win)
	{
		Param.RaidBoss.RaidbossResultInData indat = new Param.RaidBoss.RaidbossResultInData();
		indat.raid_boss_unique_id = boss.raid_boss_unique_id;
		indat.quest_id = boss.raid_boss_type;
		indat.is_win = win;
		indat.result_id = 1;
		indat.now_damage = damage;
		indat.now_log = string.Empty;
		indat.sheld_numbers = "1,2,3";
		return indat;
	}
}

