using System.IO;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class GPTests
{
	static GP FreshGP()
	{
		EngineHost.Reset();
		return GP.Instance;
	}

	[Fact]
	public void GetMsgFillsUserCodesAndLineBreaksAndGivesEmptyForAMissingId()
	{
		FreshGP();
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, 12);
		Assert.Equal("Lv.12", GP.getMsg(2100000));

		UserCtrlCodeStore.Instance.setUserCtrlCode(0, 3);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, 4);
		UserCtrlCodeStore.Instance.setUserCtrlCode(2, 9);
		Assert.Equal("Some game data must be downloaded.\nFiles: 3  Wi-Fi: about 4 min  3G: about 9 min", GP.getMsg(503));

		Assert.Equal("Cancel", GP.getMsg(301));
		Assert.Equal(string.Empty, GP.getMsg(999));
	}

	[Fact]
	public void MasterTablesParceIntoTheRulesTheGameUses()
	{
		GP gp = FreshGP();
		foreach (string block in GP.MASTER_BLOCKS)
		{	gp.loadMasterTable(block);	}

		Assert.Equal(9, gp.Common.deck_card_num);
		Assert.Equal(4, gp.BattleCommon.battle_handcard_num);

		Param.Card.CardData card;
		Assert.True(gp.getCardData(2, out card));
		Assert.Equal("Flame Knight", GP.getCardName(2));
		// Level 10 of the card's curve: base 160 + 9 * 10 HP, base 40 + 9 * 2 attack.
		Param.Card.CardData lv10 = gp.calcCardParam(2, 10, null);
		Assert.Equal(250, lv10.hp);
		Assert.Equal(58, lv10.atk);
		Param.User.UserCard uc = gp.createDefaultUserCard(2);
		uc.card_exp = gp.calcLvToEXP(10, card.card_exp_data_id);
		Assert.Equal(10, gp.calcCardLV(uc));
		Assert.Equal(10, gp.getAllCardID(true).Length);

		Param.Skill.SkillData skill;
		Assert.True(gp.getActionSkill(card.action_skill, out skill));
		GP.ActionSkillComboTable combo;
		Assert.True(gp.getActionComboIDList(card.action_combo, out combo));
		Assert.Equal(new[] { 1, 2 }, combo.action_skill_ids.ToArray());

		// A point offers its first quest before it is cleared; the quest's NPC plays as a deck.
		Param.Quest.QuestData quest;
		Assert.True(gp.getQuestDataOfPoint(101, false, out quest));
		Assert.Equal(1001, quest.quest_id);
		Assert.Equal(new System.Collections.Generic.List<int> { 101, 102 }, gp.getAreaPointAll(1));
		Param.User.User npc = gp.convertQuestToUser(1001);
		Assert.Equal(7, npc.getDeckLeaderCard(0).card_id);
		Param.Quest.QuestNPC npc_data;
		gp.getQuestNPC(1001, out npc_data);
		Assert.Equal(npc_data.array_card_id.Length, npc.getDeck(0).user_deck_card.Length);
		int hp = 0, atk = 0;
		gp.calcDeckParam(npc, 0, ref hp, ref atk, null);
		Assert.True(hp > npc.user_hp_max && atk > 0);

		float hit, blow;
		gp.getHBDamageTable(1, 2, 1, out hit, out blow);
		Assert.Equal(1.0f, hit);
		Assert.Equal(Param.Common.eBattleResultEvaluation.Excellent, gp.calcBattleResultEvaluation(4));
	}

	[Fact]
	public void LocalSaveComesBackFromTheDataFolder()
	{
		GP gp = FreshGP();
		string dir = Path.Combine(Path.GetTempPath(), "gp-local-save-" + System.Guid.NewGuid().ToString("N"));
		EngineHost.DataPath = dir;
		try
		{
			gp.localLoad();
			gp.localSaveData.saveSEVolume(0.25f);
			gp.localSaveData.addOneShotTutorial(3);
			gp.localSaveData.addProductArea(7);
			gp.localSave();
			Assert.True(File.Exists(GP.LocalSavePath));

			gp.clearLocalSaveData();
			Assert.False(gp.localSaveData.isAlreadyOneShotTutorial(3));

			gp.localLoad();
			Assert.Equal(0.25f, gp.localSaveData.se_volume);
			Assert.True(gp.localSaveData.isAlreadyOneShotTutorial(3));
			Assert.Contains(7, gp.localSaveData.open_product_areas);
		}
		finally
		{	Directory.Delete(dir, true);	}
	}

	[Fact]
	public void SaveBlocksGoUpAndComeBackThroughTheUserUpdate()
	{
		GP gp = FreshGP();
		GP.AC.clear();
		ACSaveDataUtil.savePlayArea(2, "bg_forest");
		ACSaveDataUtil.setAreaState(2, ACSaveData.Area.eAreaState.Show);
		long area_key = (long)ACSaveData.eKeyOffset.AREA + 2;

		// The upload form of a block (as NetworkUtility packs update_save_data), answered back as user_save_data.
		string user_block = WWWManager.base64url_encode(GZip.compress(ACSaveDataUtil.toByte(0)));
		string area_block = WWWManager.base64url_encode(GZip.compress(ACSaveDataUtil.toByte(area_key)));
		string response = "{\"user_save_data\":{\"num_results\":2,\"entry\":["
			+ "{\"user_id\":1,\"save_index\":0,\"binary_data\":\"" + user_block + "\"},"
			+ "{\"user_id\":1,\"save_index\":" + area_key + ",\"binary_data\":\"" + area_block + "\"}]}}";

		GP.AC.clear();
		gp.updateMasterUserData(response);

		Assert.Equal(2, ACSaveDataUtil.getLastPlayArea());
		Assert.Equal("bg_forest", ACSaveDataUtil.getLastPlayBGName());
		Assert.Equal((int)ACSaveData.Area.eAreaState.Show, ACSaveDataUtil.getArea(2).area_state);
	}
}

[Collection("Engine")]
public class TitleRoutingTests
{
	static SceneBase.eScene PlayAtTutorialStep(int step)
	{
		typeof(SceneBase).GetField("isTransitScene_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
		typeof(SceneBase).GetField("next_", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, SceneBase.eScene.Title);
		GP.Instance.updateMasterUserData("{\"user_data\":{\"num_results\":1,\"entry\":[{\"user_id\":1,\"user_tutorial\":[{\"is_tutorial_clear\":0,\"tutorial_step\":"
			+ step + "}],\"user_cards\":[],\"user_deck\":[]}]}}");
		GameObject title = new GameObject("Scene_Title");
		title.AddComponent<Scene_Title>().SendMessage("onClick", new GameObject("BTN_NormalPlay"));
		return SceneBase.Next;
	}

	[Fact]
	public void NormalPlayGoesToUserEntryBeforeTheTutorialElseToQuest()
	{
		EngineHost.Reset();
		new GameObject("CoroutinePlayer").AddComponent<CoroutinePlayer>();
		Assert.Equal(SceneBase.eScene.UserEntry, PlayAtTutorialStep(0));
		Assert.Equal(SceneBase.eScene.Quest, PlayAtTutorialStep(3));
	}
}
