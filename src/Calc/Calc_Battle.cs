/*
 * Battle arithmetic built on hit-and-blow matching between the attacker's three field cards and
 * the receiver's three hit-field ids. The ActionParam overload orders both sides by their order
 * field, the array overload counts hits and blows, and calcDamage turns that result and both
 * characters' skill parameters into damage. Card stats come from GP.Instance.calcCardParam and
 * factors from BattleCommon and the HB damage table. The heal helpers scale a skill argument by
 * card HP or use it directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Calc
{
	public class Common
	{

	}

	public class Battle
	{
		public class HitAndBlowItem
		{
			public bool is_hit;
			public bool is_blow;

			public BattleManager.ActionParam.FieldParam field_param;
		}
		
		public class HitAndBlowParam
		{
			public int hit;
			public int blow;

			public List<HitAndBlowItem> hit_and_blow;

			/// <summary>
			/// Builds a new array of each item's field number in slot order; every item needs
			/// field_param set, as the ActionParam overload does.
			/// </summary>
			public int[] numbers
			{
				get
				{
					int[] int_array = new int[hit_and_blow.Count];

					for(int i = 0 ; i < int_array.Length ; ++i)
					{
						int_array[i] = hit_and_blow[i].field_param.number;
					}

					return int_array;
				}
			}
		}

		public static bool isDead(Param.User.User user)
		{
			return user.now_hp <= 0;
		}
		
		/// <summary>
		/// A hit is a slot equal to the attacker's value in the same slot; otherwise a blow is that
		/// value anywhere in attack. Example: recv {1,2,3} and attack {1,3,5} give a hit in slot 0,
		/// nothing in slot 1 and a blow in slot 2, so hit 1 and blow 1. attack must be at least as
		/// long as recv.
		/// </summary>
		public static HitAndBlowParam calcHitAndBlow(int[] recv , int[] attack)
		{

			HitAndBlowParam ret = new HitAndBlowParam();
			ret.hit_and_blow = new List<HitAndBlowItem>();

			for( int i = 0 ; i < recv.Length ; ++i )
			{
				HitAndBlowItem item = new HitAndBlowItem();

				int recv_num = recv[i];

				//コマンド配置が等しいのでHit
				if( recv_num == attack[i] )
				{
					item.is_hit = true;
				}
				else //ずれているので、該当IDがないかを探索
				{
					for( int k = 0 ; k < attack.Length ; ++k )
					{
						if( recv_num == attack[k] )
						{
							item.is_blow = true;
							break;
						}
					}
				}
				ret.hit_and_blow.Add(item);
			}

			//これまでのHitAndBlowを集計
			foreach(var itr in ret.hit_and_blow)
			{
				if(itr.is_hit){ ++ret.hit; }
				if(itr.is_blow){ ++ret.blow; }
			}
			
			return ret;
		}

		/// <summary>
		/// Assumes three slots: entries are placed by their order (0 to 2) and slots with no entry
		/// stay 0. Items then get field_param from field_data by list index.
		/// </summary>
		public static HitAndBlowParam calcHitAndBlow(BattleManager.ActionParam param)
		{																				   
			int[] atk_field_param = new int[3];
			int[] recv_field_param = new int[3];
			
			foreach(var itr in param.field_data)
			{
				atk_field_param[itr.order] = itr.number;
			}
			
			foreach(var itr in param.receiver.Chara.HitField.hit_field_point)
			{
				recv_field_param[itr.order] = itr.id;
			}

			HitAndBlowParam ret = calcHitAndBlow(recv_field_param, atk_field_param);

			for( int field_id = 0 ; field_id < 3 ; ++field_id )
			{
				ret.hit_and_blow[field_id].field_param = param.field_data[field_id];
			}


			return ret;
		}

		/// <summary>
		/// Returns 1 plus hits times the hit factor plus blows times the blow factor; factors 0.1
		/// and 0.05 with 2 hits and 1 blow give 1.25.
		/// </summary>
		public static float calcDamageBonus(int hit , int blow , int hb_table_id)
		{
			float ret = 1.0f;

			ret += hit * GP.Instance.BattleCommon.battle_damage_hit_facter;
			ret += blow * GP.Instance.BattleCommon.battle_damage_blow_facter;

			return ret;
		}

		/// <summary>
		/// Each slot's card attack at its user level is scaled and boosted, then the sum gets the
		/// base factor and direct boosts. Hit and blow factors add to that, followed by
		/// first-triple-hit, no-damage, judge-hit and all-guard steps, and the result is floored at
		/// 0.
		/// </summary>
		public static int calcDamage(BattleCharacterBase atk_chara, BattleCharacterBase recv_chara, HitAndBlowParam hit_and_blow, int hb_table_id)
		{
			BattleSkillParameter atk_param = atk_chara.SkillParam;
			BattleSkillParameter recv_param = recv_chara.SkillParam;

			Param.Common.BattleCommonData bat_comm = GP.Instance.BattleCommon;

			int ret_damage = 0;

			Param.Card.CardData[] card_params = new Param.Card.CardData[3];

			for( int i = 0 ; i < 3 ; ++i )
			{
				var field_card = hit_and_blow.hit_and_blow[i].field_param.card;
				card_params[i] = GP.Instance.calcCardParam( field_card.card_id , field_card.user_card.lv , atk_chara.CardCompleteRateFactions);
				var card_param = card_params[ i ];
				var atk_facter = field_card.atk_facter;

				// Example: atk 1000, atk_facter 1.0, all boost 10 and faction boost 5 give 1150; a
				// faction guard of 20 takes 230, leaving 920 before truncation.
				float temp_atk = card_param.atk * atk_facter;

				//付加効果
				temp_atk = temp_atk
					+ temp_atk * atk_param.BoostAllATK * 0.01f								////全加算
					+ temp_atk * atk_param.BoostFacterATK[ card_param.faction ] * 0.01f		////タイプ別加算
					+ temp_atk * atk_param.BoostRaityATK[ card_param.rarity ] * 0.01f;		////レアリティ別加算
				////タイプ別ガード
				temp_atk -= temp_atk * recv_param.DamageGuardFacter[card_param.faction] * 0.01f;

				ret_damage += (int)temp_atk;
			}

			//共通ダメージ倍率
			ret_damage = (int)(ret_damage * bat_comm.battle_damage_base_facter) + atk_param.BoostATKOfDirect + atk_param.BoostATKOfDirectOverride;


			// Base damage before hit and blow factors, which are added below as multiples of it.
			float before_seikaku_ebi = ret_damage;

			float hit_facter;
			float blow_facter;
			// Factors come from the HB table for this id and the counts; the attacker's percentage
			// boosts are then added.
			GP.Instance.getHBDamageTable(hb_table_id, hit_and_blow.hit, hit_and_blow.blow, out hit_facter, out blow_facter);

			////付加効果
			hit_facter += atk_param.BoostHitATK * 0.01f;
			blow_facter += atk_param.BoostBlowATK * 0.01f;

			Debug.Log("HB Facter! --- \n  hb_table_id : " + hb_table_id + "\n  hit_facter : " + hit_and_blow.hit + " -- " + hit_facter + "\n  blow_facter : " + hit_and_blow.blow + " -- " + blow_facter + "\n");


			////ガードならともに0.0f
			if(recv_param.IsGuardHit){ hit_facter = 0.0f; }
			// A guard zeroes only the bonus part, so the base damage still applies.
			if(recv_param.IsGuardBlow){ blow_facter = 0.0f; }



			// An NPC attacker adds its base_attack after rounding up.
			int add_npc_guage = atk_chara.NPC != null ? atk_chara.NPC.base_attack : 0;

			// Base times (1 + hit_facter + blow_facter), rounded up; base 900 with 0.5 and 0.2
			// gives 1530.
			int affter_seikaku_ebi = Mathf.CeilToInt((float)( before_seikaku_ebi * hit_facter + before_seikaku_ebi * blow_facter + before_seikaku_ebi) ) + add_npc_guage;

			///////
			///初回HIT数３の乗算効果
			bool is_first_hit = false;

			// Three or more hits count as first only if none of the attacker's hit logs already
			// reaches 3.
			if(hit_and_blow.hit >= 3)
			{
				is_first_hit = true;

				foreach(var itr in atk_chara.Recode.hit_logs)
				{
					if(itr.hit >= 3)
					{
						is_first_hit = false;
						break;
					}
				}
			}

			if(is_first_hit)
			{
				affter_seikaku_ebi = Mathf.CeilToInt( (float)(affter_seikaku_ebi * atk_param.FirstHit3Damage ));
			}
			else
			{
				// Every other case, including fewer than three hits, is scaled by NotHit3Damage.
				affter_seikaku_ebi = Mathf.CeilToInt( (float)(affter_seikaku_ebi * atk_param.NotHit3Damage));
			}

			// Zeroes the damage; the later steps then work on 0.
			if(atk_param.IsNowTurnNotDamage)
			{
				affter_seikaku_ebi = 0;
			}

			// The judge boost applies when the receiver's latest hit log has exactly JudgeHitNum
			// hits and the boost is positive.
			if(recv_chara.Recode.hit_logs != null && recv_chara.Recode.hit_logs.Count > 0)
			{
				if(atk_param.JudgeHitNum == recv_chara.Recode.hit_logs[recv_chara.Recode.hit_logs.Count - 1].hit)
				{
					if(atk_param.JudgeHitNumBoostATK > 0.0f)
					{
						affter_seikaku_ebi = Mathf.CeilToInt( (float)(affter_seikaku_ebi * atk_param.JudgeHitNumBoostATK) );
					}
				}
			}
			
			////最後にダメージガード適応
			affter_seikaku_ebi -= Mathf.CeilToInt( (float)(recv_param.DamageGuardAll * affter_seikaku_ebi * 0.01f) );


			// The all-guard percentage is taken off rounded up; Max keeps a guard over 100 from
			// giving negative damage.
			return Mathf.Max( (int)affter_seikaku_ebi , 0);
		}


		public static int getHealHPValue(BattleCard.Info card ,BattleCharacterBase chara, Param.Skill.SkillData skill , Param.Skill.SkillEfficacyData effic)
		{
			int temp_HP = GP.Instance.calcCardParam(card.card_id , card.user_card.lv , chara.CardCompleteRateFactions).hp;

			// Card HP at its user level times argument 0 as a percentage, rounded up; HP 2000 and
			// 15 heal 300.
			int ret = Mathf.CeilToInt( temp_HP * ( BattleSkillBase.getArgValue(effic , skill, chara , 0) * 0.01f ) );
			return ret;
		}


		public static int getHealSPValue(BattleCharacterBase chara, Param.Skill.SkillData skill , Param.Skill.SkillEfficacyData effic)
		{
			// Argument 0 truncated to int is used directly as the SP amount.
			int ret = (int)BattleSkillBase.getArgValue(effic , skill , chara , 0);
			return ret;
		}


	}
}
