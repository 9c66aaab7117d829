/*
 * Base for the battle AI. create picks a subclass by name from the think type, and that subclass's
 * think_routine fills output_data with the numbers and cards to play. The shared helpers then
 * choose which of those cards' skills to fire. Skill choice simulates HP and SP on the InputData,
 * so each chosen skill changes what later checks see. Picks are recorded in
 * output_data.use_skill_data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトル思考クラス.
/// </summary>
public abstract class BattleThinkBase
{
	/// <summary>
	/// Marker value for skill_use_turn_from meaning there is no turn window, in which case
	/// isUseSkill uses a coin flip.
	/// </summary>
	const int INFINITY_RANDOM_SKILL = -1;
	
	abstract public IEnumerator think_routine(BattleThinkManager.InputData dat);
	public BattleThinkManager.OutputData output_data { get; protected set; }

	/// <summary>
	/// Invalid, MAX or any other value falls back to Simple. The type name is built from the enum,
	/// so AI01 gives BattleThink_AI01, and it is resolved by reflection.
	/// </summary>
	public static BattleThinkBase create(BattleThinkManager.eThink type)
	{
		switch (type)
		{
		case BattleThinkManager.eThink.Simple:
		case BattleThinkManager.eThink.AI01:
		case BattleThinkManager.eThink.AI02:
			break;
		default:
			type = BattleThinkManager.eThink.Simple;
			break;
		}
		string name = "BattleThink_" + type.ToString();
		BattleThinkBase ret = MemoryUtil.New(System.Type.GetType(name)) as BattleThinkBase;
		
		return ret;
	}

	protected BattleThinkBase() { }

	#region スキル共通のUTIL群
	//////////////////////

	/// <summary>
	/// スキル使用.
	/// </summary>
	/// <param name="dat"></param>
	public void useSkill(BattleThinkManager.InputData dat)
	{
		// まずはスキルを評価関数の効果で思考する.
		useSkillException(dat, true);

		// 個別(変動)パターンはスキルを乱数で使用する.
		useSkillRandom(dat);

		// 残りは固定パターンなのでスキルを使用する.
		useSkillException(dat, false);
	}

	/// <summary>
	/// 例外スキルを使用するかどうか.
	/// </summary>
	/// <param name="dat"></param>
	/// <param name="is_forward">前方か</param>
	void useSkillException(BattleThinkManager.InputData dat, bool is_forward)
	{
		// Only cards already placed in output_data.recode are considered, so a subclass must fill
		// recode before calling useSkill. This pass runs twice, forward before the random pass and
		// backward after it; a card used earlier has is_use_skill_ok cleared, so isCardSkill
		// rejects it later.
		foreach (BattleThinkManager.OutputRecode card in output_data.recode) {

			BattleThinkManager.CardData card_data = dat.cards[ card.card ];
			
			//	スキル保持判定
			if (isCardSkill(card_data) == false) {
				continue;
			}

			//	使用禁止スキル
			if (isNotUseSkill(dat, card_data)) {
				continue;
			}
			
			// 例外スキル以外はスルー.
			if (isExceptionSkill(dat, card_data) == false) {
				continue;
			}

			//	スキルの使用判定
			if (isUseSkill(dat, dat.attacker_now_sp, card_data, false) == false) {
				continue;
			}

			switch (card_data.skill_type_sub)
			{
			case Param.Common.eSkillTypeSub.Heal_HP:
				{
					// 無効化状態なら使用しない
					var skillParameter = dat.attacker_skill_param;
					if( isInvalidation( Param.Common.eSkillTypeSub.Heal_HP, skillParameter ) )
						continue;

					//	回復量の取得
					int healValue = card_data.action_skill_power_n;
					
					//	回復判定
					if (isHeal(dat.attacker_now_hp, dat.attacker_max_hp, healValue) == false) {
						continue;
					}
					// Reached only if the heal fits: at 800 of 1000 HP a 300 heal leaves a gap of
					// 200, so isHeal fails and the skill is skipped. The simulated HP is raised so
					// later cards see it.
					dat.attacker_now_hp = Mathf.Clamp(dat.attacker_now_hp + healValue, 0, dat.attacker_max_hp);
				}
				break;
			case Param.Common.eSkillTypeSub.Heal_SP:
				{
					// 無効化状態なら使用しない
					var skillParameter = dat.attacker_skill_param;
					if( isInvalidation( Param.Common.eSkillTypeSub.Heal_SP, skillParameter ) )
						continue;

					int healValue = card_data.action_skill_power_n;
					// The forward pass heals SP only when nothing is wasted, as with HP. The
					// backward pass accepts any SP below max, even if part of the heal is lost to
					// the clamp.
					if (is_forward) {
						if (isHeal(dat.attacker_now_sp, dat.attacker_max_sp, healValue) == false) {
							continue;
						}
					}else {
						// 後方は打つコマなどの使用後の期待値を点数化するためSPが最大の場合は使用しない.
						if (dat.attacker_now_sp >= dat.attacker_max_sp) {
							continue;
						}
					}
					dat.attacker_now_sp = Mathf.Clamp(dat.attacker_now_sp + healValue, 0, dat.attacker_max_sp);
				}
				break;
			case Param.Common.eSkillTypeSub.ProtectLost:
				{
					// ダメージが無い場合スキルは使用しない.
					if (dat.recever_skill_param.DamageGuardAll <= 0) {
						continue;
					}
				}
				break;
			case Param.Common.eSkillTypeSub.Heal_Condition:
				{
					// 無効化状態なら使用しない
					var skillParameter = dat.attacker_skill_param;
					// A condition heal is used only when poisoned or when HP or SP healing is
					// invalidated.
					var isUsed = 
						isCondition( BattleSkillParameter.eCondition.Poison, skillParameter ) ||
						isInvalidation( Param.Common.eSkillTypeSub.Heal_HP, skillParameter ) ||
						isInvalidation( Param.Common.eSkillTypeSub.Heal_SP, skillParameter );
					if( isUsed == false )
						continue;
				}
				break;
			default:
				break;
			}

			// スキル使用.
			useSkill_(dat, card_data);
		}
	}

	/// <summary>
	/// 通常スキル（非例外、固定以外のアイテム使用等）を使用するかどうか.
	/// </summary>
	/// <param name="dat"></param>
	void useSkillRandom(BattleThinkManager.InputData dat)
	{
		// Covers skills outside the exception list. isUseSkill runs here with the turn window, so
		// these skills may be held back by turn or by chance.
		foreach (BattleThinkManager.OutputRecode card in output_data.recode) {

			BattleThinkManager.CardData card_data = dat.cards[ card.card ];
			
			//	スキル保持判定
			if (isCardSkill(card_data) == false) {
				continue;
			}

			//	使用禁止スキル
			if (isNotUseSkill(dat, card_data)) {
				continue;
			}
			
			// 例外スキルスキップ.
			if (isExceptionSkill(dat, card_data)) {
				continue;
			}
			//	スキルの使用判定
			if (isUseSkill(dat, dat.attacker_now_sp, card_data, true) == false) {
				continue;
			}

			// スキル使用.
			useSkill_(dat, card_data);
		}
	}
	
	/// <summary>
	/// カードにスキルがついているかどうか.
	/// </summary>
	bool isCardSkill(BattleThinkManager.CardData card)
	{
		if (card == null) {
			return false;
		}
		// A card counts only if it has an action skill or combo and its usable flag is still set;
		// useSkill_ clears that flag.
		if (card.action_skill != null || card.action_combo != null) {
			// 使用可能フラグが立っている場合のみ
			if (card.is_use_skill_ok) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 使用禁止のスキル.
	/// </summary>
	bool isNotUseSkill(BattleThinkManager.InputData dat, BattleThinkManager.CardData card)
	{
		if (card == null) {
			return true;
		}
		// These listed skill ids are never chosen by the AI, whatever the card state.
		if (card.action_skill != null) {
			switch (card.action_skill.skill_id)
			{
			case 2110:
			case 2111:
			case 2112:
			case 90:
				return true;
			default:
				break;
			}
		}
		
		return false;
	}

	/// <summary>
	/// 回復可能かどうか.
	/// </summary>
	bool isHeal(int now, int max, int healValue)
	{
		// True when the missing amount covers the whole heal; now 700, max 1000 and heal 300 give
		// 300 ≥ 300, so it is true.
		int sa = max - now;
		return sa >= healValue;
	}

	/// <summary>
	/// スキルが無効化されているかの取得.
	/// </summary>
	bool isInvalidation( Param.Common.eSkillTypeSub target, BattleSkillParameter skillParameter )
	{
		// Invalidated when the subtype boost is -100 or lower. A boost of -100 gives -1 + 1 = 0,
		// and -150 clamps to 0. A boost of -50 gives 0.5, so it is not invalidated.
		var value = Mathf.Max( 0, skillParameter.BoostSkillTypeSub[(int)target] * 0.01f + 1.0f );
		return value == 0;
	}
	
	/// <summary>
	/// 状態異常にかかっているかの取得.
	/// </summary>
	bool isCondition( BattleSkillParameter.eCondition target, BattleSkillParameter skillParameter )
	{
		foreach( var condition in skillParameter.Conditions )
		{
			if( condition.ID == target )
				return true;
		}
		return false;
	}

	/// <summary>
	/// スキル使用.
	/// </summary>
	void useSkill_(BattleThinkManager.InputData dat, BattleThinkManager.CardData card)
	{
		// SP is spent on the simulated copy and floored at 0; 30 SP with a cost of 50 leaves 0.
		dat.attacker_now_sp = Mathf.Clamp(dat.attacker_now_sp - card.use_sp, 0, dat.attacker_now_sp);

		Param.Matching.BattleUpdateSkillData updateSkillData = new Param.Matching.BattleUpdateSkillData();
		updateSkillData.card_unique_id = card.card.unique_id;
		// A combo takes precedence over the single action skill for the recorded id.
		if (card.action_combo != null) {
			updateSkillData.skill_id = card.action_combo.combo_id;
			updateSkillData.is_combo = true;
		}else {
			updateSkillData.skill_id = card.action_skill.skill_id;
			updateSkillData.is_combo = false;
		}
		// Inserting at index 0 leaves the list in reverse order of choice, with the last chosen
		// skill first.
		output_data.use_skill_data.Insert(0, updateSkillData);
		
		// 複数回使用されるかもしれないので使用済みとしておく.
		card.is_use_skill_ok = false;
	}
	
	/// <summary>
	/// スキルを使うかどうか.
	/// </summary>
	/// <param name="nowSP">現在の残りSP</param>
	/// <param name="card">対象カード</param>
	/// <param name="bTurnCheck">ターン込みチェック(行数を使用する関係)</param>
	bool isUseSkill(BattleThinkManager.InputData dat, int nowSP, BattleThinkManager.CardData card, bool bTurnCheck)
	{
		// SPなし.
		if (nowSP <= 0) {
			return false;
		}
		// すべて消費する場合は8割以上たまっているか.
		if (card.is_all_use_sp) {
			// An all-SP skill needs at least 80% of max SP, so 79 of 100 gives 0.79 and is
			// refused. The plain cost check below does not apply to it.
			float temp = (float)nowSP / dat.attacker_max_sp;
			if (temp < 0.8f) {
				return false;
			}
		}

		// SP消費量により使用判定.
		if (nowSP < card.use_sp && card.is_all_use_sp == false) {
			return false;
		}

		// 特殊ターン指定の場合は行数により使用判定.
		if (bTurnCheck == false) {
			return true;
		}
		
		System.Random random = new System.Random();
		int skill_from = dat.ai_data.skill_use_turn_from;
		int skill_to = dat.ai_data.skill_use_turn_to;
		int tern = dat.now_trun;

		//	指定なし
		if (skill_from == BattleThinkBase.INFINITY_RANDOM_SKILL) {
			// With no window, Next(2) returns 0 or 1, so the skill is used on about half of the
			// calls.
			bool skill_use_random = random.Next(2) == 0;
			return skill_use_random;
		}

		//	序盤
		if (tern < skill_from) {
			return false;
		}
		if (tern >= skill_to) {
			return true;
		}


		// 使用していいターン数(全体)
		int num = skill_to + 1 - skill_from;
		// 使用していいターン数(実使用ターン)/使用していいターン数(全体)
		int par = Mathf.RoundToInt( (tern - skill_from) * (100.0f / num) );
		// サイコロ.
		int randNum = random.Next(100) + 1;
		// パーセンテージが大きければ使用.
		if (par >= randNum) {
			return true;
		}


		return false;
	}


	/// <summary>
	/// 例外スキルかどうか.
	/// </summary>
	bool isExceptionSkill(BattleThinkManager.InputData dat, BattleThinkManager.CardData cardData)
	{
		
		switch (cardData.skill_type_sub)
		{
		case Param.Common.eSkillTypeSub.Heal_Condition: // 回復
		case Param.Common.eSkillTypeSub.Heal_HP:
		case Param.Common.eSkillTypeSub.Heal_SP:
		case Param.Common.eSkillTypeSub.ProtectLost:
			return true;
		default:
			break;
		}
		return false;
	}

	/// <summary>
	/// 1行目から(999999)までのヒット数のみのレコードが存在した場合その値を返す.
	/// </summary>
	/// <param name="recodes"></param>
	/// <param name="dat"></param>
	protected bool createAlreadyAllHitRecode(ref BattleThinkManager.OutputRecode[] recodes, BattleThinkManager.InputData dat)
	{
		BattleCharacterBase.ActionRecode act = dat.attacker_action_recode;
		int hitMax = dat.attack_ok_num_max;

		// Scans the attacker's logs from change_number_log_num for the first guess that scored
		// hitMax hits. That guess is returned again, with hand card j paired with logged number j.
		// The array is allocated only when null, and OutputData already has three slots.
		for (int i = dat.change_number_log_num; i < act.hit_logs.Count; ++i) {

			if (act.hit_logs[i].hit == hitMax) {
				if (recodes == null) {
					recodes = new BattleThinkManager.OutputRecode[hitMax];
				}
				
				for (int j = 0; j < hitMax; ++j) {
					
					// 結果格納.
					recodes[j] = new BattleThinkManager.OutputRecode();
					recodes[j].card = dat.attacker_handcard[j];
					recodes[j].number = act.hit_logs[i].numbers[j];
				}
				return true;
			}
		}
		return false;
	}
	#endregion
}
