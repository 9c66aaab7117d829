/*
 * Builds the AI's input snapshot and runs one think pass. createInputData copies both sides' HP,
 * SP, skill state, action records and leader cards, and derives the numbers ruled out by earlier
 * guesses. It also wraps every attacker card in a CardData holding its skill cost, type and power.
 * think then runs the selected BattleThinkBase subclass as a coroutine and publishes its result in
 * the static output_data, which is valid only after that coroutine ends. Skill choices change the
 * snapshot's HP and SP ints, not the characters' own values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトル思考のマネージャー.
/// </summary>
public class BattleThinkManager
{
	#region パブリック(點が常軌)
	//////////////////////
	public static OutputData output_data { get; private set; }


	/// <summary>
	/// 入力データ作成.
	/// </summary>
	/// <param name="attacker">攻撃側</param>
	/// <param name="recever">防御側</param>
	/// <param name="think_type">思考タイプ</param>
	/// <returns>入力データ</returns>
	public static InputData createInputData(
		BattleCtrlBase attacker, 
		BattleCtrlBase recever, 
		eThink think_type,
		Param.Quest.QuestNPC npc)
	{
		InputData inputData = new InputData();

		// --- 攻撃側.
		setCharaRecode(ref inputData.attacker_action_recode, attacker.Chara.Recode, false);
		inputData.attacker_handcard = attacker.Chara.Deck.now_hand_card;
		inputData.attacker_junkyard = attacker.Chara.Deck.junk_yard;
		{
			Param.User.UserDeck userDeckCard = attacker.Chara.Deck.org_deck;
			// The leader card is rebuilt from the original deck's leader id, not taken from the
			// live deck.
			inputData.attacker_leader_card = new BattleCard.Info
				( attacker.Chara.OrgParam.getCard( userDeckCard.user_deck_leader_card_id )
				, userDeckCard.user_deck_leader_card_id
				, 0
				, attacker.Chara.CardCompleteRateFactions
				);
		}
		inputData.attacker_now_hp = attacker.Chara.NowHP;
		inputData.attacker_max_hp = attacker.Chara.Param.user_hp_max;
		inputData.attacker_now_sp = attacker.Chara.SP;
		inputData.attacker_max_sp = attacker.Chara.MaxSP;
		inputData.attacker_skill_param = attacker.Chara.SkillParam;

		// --- 防御側.
		setCharaRecode(ref inputData.recever_action_recode, recever.Chara.Recode, true);
		{
			Param.User.UserDeck userDeckCard = recever.Chara.Deck.org_deck;
			inputData.recever_leader_card = new BattleCard.Info
				 ( recever.Chara.OrgParam.getCard( userDeckCard.user_deck_leader_card_id )
				 , userDeckCard.user_deck_leader_card_id
				 , 0
				 , recever.Chara.CardCompleteRateFactions
				 );
		}
		inputData.recever_now_hp = recever.Chara.NowHP;
		inputData.recever_max_hp = recever.Chara.Param.user_hp_max;
		inputData.recever_now_sp = recever.Chara.SP;
		inputData.recever_max_sp = recever.Chara.MaxSP;
		inputData.recever_skill_param = recever.Chara.SkillParam;
		// Always the player's numbers, whichever side is receiving.
		inputData.recever_codes = BattleManager.BattleSetupParam.player_numbers;	// Player決め打ち　

		// --- データ.
		inputData.filed_point_num = Singleton<BattleManager>.Instance.Menu_BattleMain.getFieldPointNum();
		
		// Three numbers per attack; HitAndBlow and Suite also work on triples.
		inputData.attack_ok_num_max = 3;

		inputData.change_number_log_num = Singleton<BattleManager>.Instance.NumberChangeNowEnemyLogCount;
		inputData.think_type = think_type;

		inputData.ai_data = new AIData(npc);
		inputData.now_trun = Singleton<BattleManager>.Instance.NowTurn;

		inputData.invalidNumberList = new List<int>();
		if ( inputData.recever_action_recode != null )
		{
			var hitLogs = inputData.attacker_action_recode.hit_logs;
			// A guess with 0 hits and 0 blows shows that none of its numbers is in the answer, so
			// each such number goes into invalidNumberList. A log of 1, 4, 7 scoring 0 and 0
			// removes 1, 4 and 7 from later guesses. Only logs from change_number_log_num onward
			// count.
			for (int i = inputData.change_number_log_num; i < hitLogs.Count; ++i)
			{
				var hitLog = hitLogs[i];
				if ( hitLog.blow == 0 && hitLog.hit == 0 )
				{
					for (int j = 0; j < hitLog.numbers.Count; ++j)
					{
						var number = hitLog.numbers[j];
						inputData.invalidNumberList.Add( number );
					}
				}
			}
		}

		// Hand cards are added first, then junkyard, then deck. addCardData ignores a card already
		// present, so the first entry wins.
		foreach (BattleCard.Info card in attacker.Chara.Deck.now_hand_card) {
			inputData.addCardData(card, npc, attacker.Chara, getQuestCardDataIdx(card, npc));
		}
		foreach (BattleCard.Info card in attacker.Chara.Deck.junk_yard) {
			inputData.addCardData(card, npc, attacker.Chara, getQuestCardDataIdx(card, npc));
		}
		foreach (BattleCard.Info card in attacker.Chara.Deck.now_deck) {
			inputData.addCardData(card, npc, attacker.Chara, getQuestCardDataIdx(card, npc));
		}

		return inputData;
	}

	/// <summary>
	/// クエストカードのインデックスを取得.
	/// </summary>
	static int getQuestCardDataIdx(BattleCard.Info card, Param.Quest.QuestNPC npc)
	{
		// Returns -1 when there is no NPC or card list. Otherwise it returns the first slot within
		// the first DECK_CARD_NUM whose id matches, so duplicate ids share that slot's flag.
		if (npc == null || npc.array_card_id == null) {
			return -1;
		}
		int len = Mathf.Min(npc.array_card_id.Length, AppliConstants.DECK_CARD_NUM);
		for (int i = 0; i < len; ++i)
		{
			if (card.card_id == npc.array_card_id[i]) {
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// キャラの記録をInputDataにコピーしコピーしないものは初期化.
	/// </summary>
	/// <param name="dest">記録先</param>
	/// <param name="src">記録元</param>
	/// <param name="isTailIn">最後のhit/blowのペアを含めるか<br/>
	/// false→立ち合い中.
	/// true→立ち合い終了.
	/// </param>
	static void setCharaRecode(ref BattleCharacterBase.ActionRecode dest, BattleCharacterBase.ActionRecode src, bool isTailIn)
	{
		// 初期化.
		dest = new BattleCharacterBase.ActionRecode();

		// 最後に使ったカードのパレット.
		dest.last_use_card = src.last_use_card;

		// 使用スキル可否フラグ配列.
		dest.use_recode = src.use_recode;
		
		// 当たり外れログ初期化.
		dest.hit_logs = new List<BattleManager.BattleHitLog>();

		// Without the tail, the final log is left out; with an empty source, len becomes -1 and
		// nothing is copied.
		int len = src.hit_logs.Count;
		if (isTailIn == false) {
			len--;
		}
		// 当たり外れログコピー.
		for (int i = 0; i < len; ++i) {
			dest.hit_logs.Add(src.hit_logs[i]);
		}
	}

	/// <summary>
	/// 思考.
	/// </summary>
	public static IEnumerator think(InputData dat)
	{
		BattleThinkBase think_class = BattleThinkBase.create(dat.think_type);
		// The routine is driven by CoroutinePlayer, and output_data is set only once it ends.
		yield return CoroutinePlayer.Instance.StartCoroutine(think_class.think_routine(dat));
		output_data = think_class.output_data;
	}
	#endregion

	#region 内部入力データ
	//////////////////////
	/// <summary>
	/// カードごとのデータ.
	/// </summary>
	public class CardData
	{
		public BattleCard.Info card;			// カード情報.
		public Param.Card.CardData data;		// カード汎用データ.
		public Param.Skill.SkillData action_skill;		// 発動スキルデータ.
		public Param.Skill.SkillData leader_skill;		// リーダースキルデータ.
		public Param.Skill.ActionComboMst action_combo;	// 発動スキル合成データ.
		public int use_sp;						// スキル使用時消費SP.
		public bool is_all_use_sp;				// 全消費フラグ.
		public Param.Common.eSkillTypeSub skill_type_sub;	// 発動スキル種類.
		public bool is_use_skill_ok;			// 使用可能フラグ.
		public float action_skill_power_f;		// 発動スキル発動値（浮動小数）.
		public int action_skill_power_n;		// 発動スキル発動値（数値）.
		
		public CardData(BattleCard.Info info, bool is_use_skill_ok, BattleCharacterBase chara)
		{
			this.card = info;

			// カード汎用データ取得
			GP.Instance.getCardData(this.card.card_id, out this.data);
			// 発動スキルデータ取得
			GP.Instance.getActionSkill(this.data.action_skill, out this.action_skill);
			// リーダースキルデータ取得
			GP.Instance.getLeaderSkill(this.data.leader_skill, out this.leader_skill);
			//	発動合成スキルデータ取得
			GP.Instance.getActionCombo(this.data.action_combo, out this.action_combo);

			this.is_all_use_sp = false;

			//	合成スキルで使ったSP計算
			if (action_combo != null) {
				this.use_sp = BattleSkillBase.getUseSP(this.action_combo, chara);
				if(action_combo.use_sp < 0) {
					this.is_all_use_sp = true;
				}
				// 合成スキルスキルタイプ.
				this.skill_type_sub = (Param.Common.eSkillTypeSub)this.action_combo.skill_type_sub;
			}
			//	使用固有スキルのSP計算.
			else if (action_skill != null) {
				this.use_sp = BattleSkillBase.getUseSP(this.action_skill, chara);
				if(action_skill.use_sp < 0) {
					this.is_all_use_sp = true;
				}
				// 固有スキルスキルタイプ.
				this.skill_type_sub = (Param.Common.eSkillTypeSub)this.action_skill.skill_type_sub;
			}
			
			// スキル発動値.
			if (action_skill != null) {
				getSkillPower(action_skill, skill_type_sub, chara, info, ref action_skill_power_n, ref action_skill_power_f);
			}else if (action_combo != null) {
				// スキルが合成スキルの場合は元となるスキルから発動値を取得する.
				GP.ActionSkillComboTable combo_idList = null;
				if (GP.Instance.getActionComboIDList(action_combo.combo_id, out combo_idList)) {
					foreach (int id in combo_idList.action_skill_ids) {
						Param.Skill.SkillData skill = null;
						GP.Instance.getActionSkill(id, out skill);
						if (getSkillPower(skill, skill_type_sub, chara, info, ref action_skill_power_n, ref action_skill_power_f)) {
							break;
						}
					}
				}
			}

			// 使用可能フラグ.
			this.is_use_skill_ok = is_use_skill_ok;
		}

		/// <summary>
		/// Returns true, and sets the integer power, only for Heal_HP or Heal_SP. The float value
		/// is set for any skill with efficacy data, so it may change even when false is returned.
		/// </summary>
		bool getSkillPower(Param.Skill.SkillData skill, Param.Common.eSkillTypeSub skill_type, 
			BattleCharacterBase chara, BattleCard.Info info,
			ref int power, ref float powerf)
		{
			Param.Skill.SkillEfficacyData efficacy = null;
			if (skill != null) {
				GP.Instance.getActionSkillEfficacy(skill.skill_efficacy, out efficacy);
			}
			if (skill != null && efficacy != null) {
				powerf = Singleton<BattleManager>.Instance.getActionSkillEfficValue(skill.skill_id, chara);
				switch (skill_type)
				{
				case Param.Common.eSkillTypeSub.Heal_HP:
					power = Calc.Battle.getHealHPValue(info, chara, skill, efficacy);
					return true;
				case Param.Common.eSkillTypeSub.Heal_SP:
					power = Calc.Battle.getHealSPValue(chara, skill, efficacy);
					return true;
				default:
					break;
				}
			}
			return false;
		}
	}
	#endregion

	#region 内部出力データ
	/// <summary>
	/// 番号ログ.
	/// </summary>
	public class OutputRecode
	{
		public int number;					// 番号.
		public BattleCard.Info card;			// カード.
	}
	#endregion

	/// <summary>
	/// AIデータ.
	/// NPCのAIに使用するデータ.
	/// </summary>
	public class AIData
	{
		/// <summary>
		/// The turn window in which the NPC may use ordinary skills; without an NPC both values
		/// stay 0.
		/// </summary>
		public int skill_use_turn_from;		// スキル使用ターン(何ターン目～)
		public int skill_use_turn_to;		// スキル使用ターン(～何ターン目)

		public AIData(Param.Quest.QuestNPC npc)
		{
			if (npc != null) {
				skill_use_turn_from = npc.skill_use_turn_from;
				skill_use_turn_to = npc.skill_use_turn_to;
			}
		}
	}

	#region 入力データ
	/// <summary>
	/// 入力データ.
	/// </summary>
	public class InputData
	{
		public eThink think_type;	// 思考タイプ

		public int recever_now_hp;				// 現在のHP
		public int recever_max_hp;				// 最大HP
		public int recever_now_sp;				// 現在のSP
		public int recever_max_sp;				// 最大SP
		public BattleCard.Info recever_leader_card;			// リーダーカード情報.
		public BattleCharacterBase.ActionRecode recever_action_recode;		// 立ち合いログ.
		public BattleSkillParameter recever_skill_param;	// スキル影響値.
		public int[] recever_codes;							// 正解番号.

		public int attacker_now_hp;				// 現在のHP
		public int attacker_max_hp;				// 最大HP
		public int attacker_now_sp;				// 現在のSP
		public int attacker_max_sp;				// 最大SP
		public BattleCard.Info attacker_leader_card;	// リーダーカード情報.
		public List<BattleCard.Info> attacker_handcard;		// ハンドにあるカード群.
		public List<BattleCard.Info> attacker_junkyard;		// JYにあるカード群.
		public BattleCharacterBase.ActionRecode attacker_action_recode;		// 立ち合いログ.
		public BattleSkillParameter attacker_skill_param;		// スキル影響値.

		public AIData ai_data;	// AIデータ

		/// <summary>
		/// Keyed by card object, and holds hand, junkyard and deck cards.
		/// </summary>
		public Dictionary<BattleCard.Info, CardData> cards;	// カード一覧.
		
		public int filed_point_num;			// フィールド番号の数.
		public int attack_ok_num_max;		// 3固定?

		/// <summary>
		/// Index of the first hit log to consider; the guessing code ignores earlier logs.
		/// </summary>
		public int change_number_log_num;	// 考慮対象の番号が変わったログ
		public int now_trun;				// 現在何ターン目か
		public List<int> invalidNumberList;	// 無効な数値のリスト

		public InputData()
		{
			cards = new Dictionary<BattleCard.Info, CardData>();
		}

		public void addCardData(BattleCard.Info info, Param.Quest.QuestNPC npc, BattleCharacterBase chara, int idx)
		{
			if (cards.ContainsKey(info) == false) {
				bool is_use_skill = false;

				if (npc != null) {
					// Only NPCs can enable skills, through array_is_useskill at the card's slot. A
					// player card, or an index of -1 or past the end of the array, stays disabled.
					if (idx >= 0 && idx < npc.array_is_useskill.Length && npc.array_is_useskill[ idx ]) {
						is_use_skill = true;
					}
				}

				CardData data = new CardData(info, is_use_skill, chara);
				
				// クエストで使用可能にされているけどスキル状態が使用不可の場合があるのでここでチェック.
				if (is_use_skill) {
					// A quest-enabled action skill is rechecked against the character's current
					// state; combo-only cards keep the quest flag.
					if (data.action_skill != null) {
						data.is_use_skill_ok = BattleSkillBase.isUseActionSkillOK(data.action_skill, chara, info);
					}
				}

				cards.Add(info, data);
			}
		}
	}
	#endregion

	#region 出力データ
	/// <summary>
	/// 出力データ.
	/// </summary>
	public class OutputData
	{
		public OutputRecode[] recode;				// 記録.

		public List<Param.Matching.BattleUpdateSkillData> use_skill_data;	// 使用スキルリスト.

		public OutputData()
		{
			// Three slots, matching attack_ok_num_max.
			recode = new OutputRecode[3];
			use_skill_data = new List<Param.Matching.BattleUpdateSkillData>();
		}
	}
	#endregion

	#region 思考タイプ
	//////////////////////
	/// <summary>
	/// 思考タイプ.
	/// </summary>
	public enum eThink
	{
		/// <summary>
		/// Invalid and MAX have no thinking class; create maps them to Simple.
		/// </summary>
		Invalid = 0,
		Simple,
		AI01,
		AI02,
		MAX,
	}
	#endregion
}
