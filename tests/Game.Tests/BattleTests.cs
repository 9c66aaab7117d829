using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The battle through the game's own code: the start scene signs in on the server stand-in and
/// loads the player, then the Battle scene runs a quest battle by its states.
/// </summary>
public class BattleTests : IClassFixture<NetServerFixture>, IDisposable
{
	const int QUEST_ID = 1001;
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
	// game_start has given the player's data; then the Battle scene against the quest's NPC, run
	// until the condition holds; before, when given, runs between the two.
	BattleManager startBattle(string device, Func<BattleManager, bool> until, Action before = null)
	{
		EngineHost.Reset();
		string data = Path.Combine(Path.GetTempPath(), "battletests-" + device + "-" + Guid.NewGuid().ToString("N"));
		StartScene.Build("127.0.0.1:" + server_.Port, device, data);
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene != null && GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading, 3000));
		if (before != null) {
			before();
		}

		// As QuestManager sets up a quest battle.
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		BattleManager.BattleSetupParam.loadQuestData(QUEST_ID, 1);
		BattleManager.BattleSetupParam.mode = BattleManager.eMode.VS_Quest;
		BattleManager.BattleSetupParam.seed = 1234;
		BattleManager.BattleSetupParam.user_deck_type = 1;
		CoroutinePlayer.Instance.StartCoroutine(SceneBase.startNextSceneForce(SceneBase.eScene.Battle, SceneBase.eFadeType.All));
		Assert.True(StartScene.RunUntil(() => {
			BattleManager m = Singleton<BattleManager>.Instance;
			if (m == null) {
				return false;
			}
			return until(m);
		}, 20000));
		return Singleton<BattleManager>.Instance;
	}

	// A quest battle waiting for the player's first cards: the player won the order toss.
	BattleManager startQuestAtPlayerTurn(string device, Action before = null)
	{
		return startBattle(device, m => {
			if (m.NowState == (int)BattleManager.eState.VS) {
				BattleManager.BattleSetupParam.player_order = BattleManager.eOrder.First;
			}
			return m.NowState == (int)BattleManager.eState.Attack && m.NowTurnCtrl == m.Ctrls[BattleManager.eUser.Player];
		}, before);
	}

	static void run(IEnumerator routine)
	{
		bool done = false;
		CoroutinePlayer.Instance.StartCoroutine(then(routine, () => done = true));
		Assert.True(StartScene.RunUntil(() => done, 3000));
	}

	static IEnumerator then(IEnumerator routine, Action end)
	{
		yield return CoroutinePlayer.Instance.StartCoroutine(routine);
		end();
	}

	static Calc.Battle.HitAndBlowParam guess(int[] code, int[] numbers, List<BattleCard.Info> cards)
	{
		Calc.Battle.HitAndBlowParam hb = Calc.Battle.calcHitAndBlow(code, numbers);
		for (int i = 0; i < 3; i++) {
			hb.hit_and_blow[i].field_param = new BattleManager.ActionParam.FieldParam();
			hb.hit_and_blow[i].field_param.order = i;
			hb.hit_and_blow[i].field_param.number = numbers[i];
			hb.hit_and_blow[i].field_param.card = cards[i];
		}
		return hb;
	}

	[Fact]
	public void HitAndBlowCountAndScaleTheDamage()
	{
		// A hit is the right number at the right point, a blow the right number elsewhere.
		Calc.Battle.HitAndBlowParam hb = Calc.Battle.calcHitAndBlow(new[] { 1, 2, 3 }, new[] { 1, 3, 5 });
		Assert.Equal(1, hb.hit);
		Assert.Equal(1, hb.blow);
		hb = Calc.Battle.calcHitAndBlow(new[] { 1, 2, 3 }, new[] { 3, 1, 2 });
		Assert.Equal(0, hb.hit);
		Assert.Equal(3, hb.blow);

		BattleManager m = startQuestAtPlayerTurn("battle-damage");
		BattlePlayer atk = m.Player;
		BattleEnemy recv = m.Enemy;
		int table = BattleManager.BattleSetupParam.hb_table_id;
		Assert.Equal(800000, table);
		atk.SkillParam = new BattleSkillParameter();
		recv.SkillParam = new BattleSkillParameter();
		List<BattleCard.Info> cards = atk.Deck.now_hand_card;
		int[] code = { 1, 2, 3 };

		// The base: each card's attack at its level times its factor, times the common factor.
		float base_damage = 0;
		for (int i = 0; i < 3; i++) {
			Param.Card.CardData c = GP.Instance.calcCardParam(cards[i].card_id, cards[i].user_card.lv, atk.CardCompleteRateFactions);
			base_damage += (int)(c.atk * cards[i].atk_facter);
		}
		base_damage = (int)(base_damage * GP.Instance.BattleCommon.battle_damage_base_facter);
		Assert.True(base_damage > 0);
		Assert.Equal(Mathf.CeilToInt(base_damage), Calc.Battle.calcDamage(atk, recv, guess(code, new[] { 4, 5, 6 }, cards), table));

		// One hit and one blow add their factors of the table.
		float hf, bf;
		GP.Instance.getHBDamageTable(table, 1, 1, out hf, out bf);
		Assert.True(hf > 0 && bf > 0);
		Assert.Equal(Mathf.CeilToInt(base_damage * hf + base_damage * bf + base_damage), Calc.Battle.calcDamage(atk, recv, guess(code, new[] { 1, 3, 5 }, cards), table));

		// A hit guard takes the hit factor away.
		BattleSkillParameter.Buff guard = new BattleSkillParameter.Buff();
		guard.rest_turn = 1;
		guard.is_guard_hit = true;
		recv.SkillParam.addBuff(guard);
		Assert.Equal(Mathf.CeilToInt(base_damage * bf + base_damage), Calc.Battle.calcDamage(atk, recv, guess(code, new[] { 1, 3, 5 }, cards), table));

		// A faction guard halves the cards of its factions on the side that holds it, the receiver;
		// the attacker's own guard takes nothing from its attack.
		BattleSkillParameter.Buff halve = new BattleSkillParameter.Buff();
		halve.rest_turn = 1;
		for (int i = 0; i < halve.damage_guard_facter.Length; i++) {
			halve.damage_guard_facter[i] = 50f;
		}
		atk.SkillParam.addBuff(halve);
		Assert.Equal(Mathf.CeilToInt(base_damage), Calc.Battle.calcDamage(atk, recv, guess(code, new[] { 4, 5, 6 }, cards), table));
		recv.SkillParam.addBuff(halve);
		float halved = 0;
		for (int i = 0; i < 3; i++) {
			Param.Card.CardData c = GP.Instance.calcCardParam(cards[i].card_id, cards[i].user_card.lv, atk.CardCompleteRateFactions);
			float card_atk = c.atk * cards[i].atk_facter;
			halved += (int)(card_atk - card_atk * 50f * 0.01f);
		}
		Assert.Equal(Mathf.CeilToInt((int)(halved * GP.Instance.BattleCommon.battle_damage_base_facter)), Calc.Battle.calcDamage(atk, recv, guess(code, new[] { 4, 5, 6 }, cards), table));
	}

	[Fact]
	public void SkillsOfEachFamilyResolveThroughTheSkillManager()
	{
		BattleManager m = startQuestAtPlayerTurn("battle-skills");
		// The turn's start (its StartTurn skills) runs to its end first.
		Assert.True(Commands.Run("wait 100"));
		BattlePlayer p = m.Player;
		BattleEnemy e = m.Enemy;
		int red = (int)Param.Common.eFaction.Red;

		// Leader skill 1: red attack up by its second argument (10 %).
		float before = p.SkillParam.BoostFacterATK[red];
		BattleSkillManager.stackSkill(1, p.Deck.leader_card, BattleSkillManager.eSkillKind.Leader, p);
		run(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.StartBattle, true));
		Assert.Equal(before + 10f, p.SkillParam.BoostFacterATK[red]);

		// Action skill 1: red attack up by its third argument (20 %) for a turn; action and player
		// skills take effect when used (Immediate; one used from the hand: ASkillUsedFromTheHandTakesEffect).
		BattleSkillManager.stackSkill(1, p.Deck.now_hand_card[0], BattleSkillManager.eSkillKind.Action, p);
		run(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate, true));
		Assert.Equal(before + 30f, p.SkillParam.BoostFacterATK[red]);

		// Player skill 1: draws a card from the deck.
		int hand = p.Deck.now_hand_card.Count;
		int deck = p.Deck.now_deck.Count;
		BattleSkillManager.stackSkill(1, p.Deck.leader_card, BattleSkillManager.eSkillKind.Player, p);
		run(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate, true));
		Assert.Equal(hand + 1, p.Deck.now_hand_card.Count);
		Assert.Equal(deck - 1, p.Deck.now_deck.Count);

		// Action skill 5, Drain (cards 5 and 10): at its effect's damage event it hits 130% of the
		// card's attack, at the heal event after it heals half of that.
		BattleCard.Info card = p.Deck.now_hand_card[0];
		int damage = Mathf.CeilToInt(GP.Instance.calcCardParam(card.card_id, card.user_card.lv, p.CardCompleteRateFactions).atk * card.atk_facter * (130f * 0.01f));
		p.addHP(-500);
		int hp = p.NowHP, enemy_hp = e.NowHP;
		BattleSkillManager.stackSkill(5, card, BattleSkillManager.eSkillKind.Action, p);
		run(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.Immediate, true));
		Assert.Equal(enemy_hp - damage, e.NowHP);
		Assert.Equal(hp + Mathf.CeilToInt(damage * 0.5f), p.NowHP);
	}

	// A skill used as the player uses it, from the hand: Heal Light (action skill 2 of card 7, open
	// from level 1; a player past the tutorial, the quest deck's members all copies of card 7) pays
	// its SP and, at its effect's heal event, recovers a tenth of the card's HP.
	[Fact]
	public void ASkillUsedFromTheHandTakesEffect()
	{
		BattleManager m = startQuestAtPlayerTurn("battle-handskill", () => {
			run(Tutorial.TutorialManager.setTutorialStep(Tutorial.eMainPhase.End));
			run(NetworkUtility.sendDebugAddCards(new[] { 7, 7, 7, 7, 7, 7, 7, 7, 7 }));
			Param.User.User user = GP.Instance.PlayerData;
			for (int i = 0; i < AppliConstants.DECK_CARD_NUM; i++) {
				user.getDeck(1).user_deck_card[i].user_card_id = user.user_cards[user.user_cards.Length - 1 - i].user_card_id;
			}
		});
		BattlePlayer p = m.Player;
		p.addHP(-500);
		int hp = p.NowHP;
		int sp = p.SP;

		// The Player's lines (docs/jobs-battle.md): the hand is dealt, the card tapped, its skill run.
		foreach (string line in new[] { "wait 100", "tap card_000/card_instance_*", "wait 60", "tap BTN_SkillRun" }) {
			Assert.True(Commands.Run(line));
		}

		Assert.Equal(sp - 2, p.SP);
		Assert.Equal(hp + Mathf.CeilToInt(GP.Instance.calcCardParam(7, 1, p.CardCompleteRateFactions).hp * 0.1f), p.NowHP);
	}

	[Fact]
	public void QuestBattleIsPlayedToItsResult()
	{
		BattleManager m = startQuestAtPlayerTurn("battle-quest");
		BattleManager.eEndCode end = BattleManager.eEndCode.Idle;
		int placed_turn = -1;
		int wait = 0;
		// The turns log no exception (the placeholders hold the damage popup's digits and the buttons' tweens).
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		// The player's turns, with the Player's touches: AI01's guess from the player's own log,
		// those three numbered points touched, then the attack button.
		bool ended = StartScene.RunUntil(() => {
			if (SceneBase.NowScene is Scene_BattleResult) {
				return true;
			}
			BattleManager b = Singleton<BattleManager>.Instance;
			// The won or lost battle waits for a touch before it sends the result.
			if (b != null && (b.NowState == (int)BattleManager.eState.Win || b.NowState == (int)BattleManager.eState.Lose) && ++wait % 20 == 0) {
				end = b.getGameEndCode();
				EngineHost.SetMouse(true, Vector3.zero);
				EngineHost.SetMouse(false, Vector3.zero);
				// A lost battle offers a continue: decline it.
				GameObject no = GameObject.Find("Button_cancel");
				if (no != null) {
					no.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
				}
			}
			if (b == null || b.Ctrls == null || b.NowTurnCtrl != b.Ctrls[BattleManager.eUser.Player] || b.NowState != (int)BattleManager.eState.Attack) {
				return false;
			}
			if (placed_turn != b.NowTurn) {
				// The hand is dealt at the turn start, then the menu takes touches.
				if (b.Menu_BattleMain.CardParams == null || !b.IsUpdateMainMenu || ++wait < 30) {
					return false;
				}
				wait = 0;
				placed_turn = b.NowTurn;
				BattleThinkManager.InputData dat = new BattleThinkManager.InputData();
				dat.attacker_action_recode = new BattleCharacterBase.ActionRecode();
				dat.attacker_action_recode.hit_logs = b.Player.Recode.hit_logs.FindAll(l => l.numbers != null && l.numbers.Count == 3);
				dat.invalidNumberList = new List<int>();
				dat.filed_point_num = 10;
				dat.attack_ok_num_max = 3;
				// A touch on a numbered point puts the weakest hand card there.
				foreach (int n in new HitAndBlow(10, 3).answer(dat)) {
					Commands.Tap("card_set_point_" + n.ToString("000"));
				}
				Assert.Equal(3, b.Menu_BattleMain.getFieldCards().Count);
			}
			else if (!b.Menu_BattleMain.isMovingCard()) {
				Commands.Tap("button_attack");
			}
			return false;
		}, 30000);
		Console.SetOut(console);
		Assert.True(ended);
		Assert.DoesNotContain("Exception:", log.ToString());

		// quest_result has answered: the result scene shows the evaluation and what was gained.
		BattleResultManager.ResultData result = GP.Instance.BattleResult;
		Assert.NotNull(result);
		Assert.Equal(end == BattleManager.eEndCode.Win, result.is_win);
		Assert.Equal(result.is_win ? GP.Instance.calcBattleResultEvaluation(m.NowTurn) : Param.Common.eBattleResultEvaluation.NiceTry, result.evaluation);
		Assert.NotNull(GP.Instance.QuestResultData);

		// Next on the result screen goes back to the quests.
		Assert.True(StartScene.RunUntil(() => {
			GameObject bar = GameObject.Find("Bottom_1Button");
			if (bar != null && !SceneBase.IsTransitScene) {
				bar.transform.Find("BTN_Cancel").gameObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
			}
			return SceneBase.NowScene is Scene_Quest;
		}, 3000));
	}

	[Fact]
	public void AI01FindsTheHiddenCode()
	{
		int[] code = { 7, 2, 5 };
		BattleThinkManager.InputData dat = new BattleThinkManager.InputData();
		dat.attacker_action_recode = new BattleCharacterBase.ActionRecode();
		dat.invalidNumberList = new List<int>();
		dat.filed_point_num = 10;
		dat.attack_ok_num_max = 3;
		for (int turn = 0; turn < 10; turn++) {
			int[] numbers = new HitAndBlow(dat.filed_point_num, dat.attack_ok_num_max).answer(dat);
			Calc.Battle.HitAndBlowParam hb = Calc.Battle.calcHitAndBlow(code, numbers);
			if (hb.hit == 3) {
				Assert.Equal(code, numbers);
				return;
			}
			BattleManager.BattleHitLog log = new BattleManager.BattleHitLog();
			log.numbers = new List<int>(numbers);
			log.hit = hb.hit;
			log.blow = hb.blow;
			dat.attacker_action_recode.hit_logs.Add(log);
		}
		Assert.Fail("AI01 did not find the code in 10 guesses");
	}

	[Fact]
	public void QuestBattleSavesAndResumes()
	{
		BattleManager m = startQuestAtPlayerTurn("battle-save");
		int[] enemy_numbers = m.Enemy.HitField.getSelectNumbers();
		int hp = m.Player.NowHP;
		int hand = m.Player.Deck.now_hand_card.Count;
		// A skill's buff on the player (as Power Up's) is saved with the battle.
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		buff.boost_atk = 50f;
		m.Player.SkillParam.addBuff(buff);
		float boost = m.Player.SkillParam.BoostAllATK;
		// The enemy's guard wall is saved too, and shown on the enemy's side.
		m.Enemy.setGuardHP(30);
		m.saveQuest(BattleManager.eQuestSaveTiming.Player_Attack_Start, null, true);
		// The save is read back from the local save file, as after a restart.
		GP.Instance.clearLocalSaveData();
		GP.Instance.localLoad();
		BattleManager.QuestSaveData save = ACSaveDataUtil.getQuestSaveData();
		Assert.NotNull(save);
		Assert.Equal(QUEST_ID, save.quest_id);

		// Hurt after the save; the resume brings back the saved battle.
		m.Player.NowHP = hp / 2;
		run(m.loadQuest(save));
		run(m.loadQuestEnd());
		Assert.True(m.IsLoadQuest);
		Assert.Equal(hp, m.Player.NowHP);
		Assert.Equal(enemy_numbers, m.Enemy.HitField.getSelectNumbers());
		Assert.Equal(hand, m.Player.Deck.now_hand_card.Count);
		Assert.Equal("30", Libs.getChildComponent<UILabel>(m.Menu_BattleMain.transform, "GuardWallHP_Enemy").text);
		Assert.True(StartScene.RunUntil(() => m.NowState == (int)BattleManager.eState.Attack, 3000));
		// The turn start rebuilt the effects from the buffs brought back.
		Assert.Equal(boost, m.Player.SkillParam.BoostAllATK);
	}

	[Fact]
	public void BattleTestSceneStartsABattleAgainstTheChosenTestNPC()
	{
		EngineHost.Reset();
		// The Player's --scene Scene_BattleTest: the scene opens after the start scene's loading.
		StartScene.Build("127.0.0.1:" + server_.Port, "battle-test-scene", Path.Combine(Path.GetTempPath(), "battletests-scene-" + Guid.NewGuid().ToString("N")), "Scene_BattleTest");
		Main.startConnectCB();
		Assert.True(StartScene.RunUntil(() => SceneBase.NowScene != null && GP.Instance.PlayerData != null && !GP.Instance.IsNowLoading, 3000));
		Param.Quest.QuestNPC npc;
		Assert.True(GP.Instance.getQuestNPC(10000001, out npc));
		string label = MessageSystem.Instance.getMessage(npc.chara_name_id).drawMsgData;
		// The scene lists the test NPCs as GUI buttons; a touch on one starts the battle against it.
		Assert.True(StartScene.RunUntil(() => EngineHost.GuiButtonDrawn(label), 3000));
		Commands.Tap(label);
		Assert.True(StartScene.RunUntil(() => Singleton<BattleManager>.Instance != null && Singleton<BattleManager>.Instance.NowState == (int)BattleManager.eState.NumberSelect, 3000));
		Assert.Equal(10000001, Singleton<BattleManager>.Instance.Enemy.NPC.quest_id);
	}

	[Fact]
	public void LostQuestBattleContinuesForAJewel()
	{
		BattleManager m = startQuestAtPlayerTurn("battle-continue");
		int jewel = GP.Instance.PlayerData.jewel;
		// Lost for real: HP 1 (as the battle debug page sets it), the player's attack, then the
		// enemy's hit.
		m.Player.addHP(1 - m.Player.NowHP);
		foreach (string line in new[] { "wait 100", "tap card_set_point_004", "tap card_set_point_005", "tap card_set_point_006", "tap button_attack" }) {
			Assert.True(Commands.Run(line));
		}
		Assert.True(StartScene.RunUntil(() => GameObject.Find("Panel_BattleContinue/page_1/Button_ok") != null, 3000));
		Commands.Tap("Button_ok");
		// quest_continue takes a jewel; the player is revived at full HP and plays on.
		Assert.True(StartScene.RunUntil(() => m.NowState == (int)BattleManager.eState.Attack, 3000));
		Assert.Equal(jewel - 1, GP.Instance.PlayerData.jewel);
		Assert.Equal(m.Player.Param.user_hp_max, m.Player.NowHP);
	}
}
