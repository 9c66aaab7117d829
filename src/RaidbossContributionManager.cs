/*
 * Computes a raid boss reward contribution score. calcResult takes every bonus ratio entry from
 * GP, runs the Checker rule that the entry's judge_id selects, and adds up the points. Each rule
 * reads the same InData and returns an OutData whose sum_point stays 0 when its condition is not
 * met.
 */
using UnityEngine;
using Param;
using RaidBoss = Param.RaidBoss;
using System.Collections.Generic;

/// <summary>
/// レイドボス報酬貢献度
/// </summary>
public class RaidbossContributionManager : MonoBehaviour
{
	public class InData
	{
		public int now_sum_damage; // 現在の合計ダメージ
		public bool is_first_3hit;
		public int now_battle_count; // 何回挑戦したか
		public bool is_dead_boss; // ボスを倒した
		public RaidBoss.RaidBossData raidboss_data;
		public Param.Quest.QuestNPC raidboss_npc;
	}

	public class OutData
	{
		public float sum_point;
		public string[] out_text;
	}

	/// <summary>
	/// パラメータの検査
	/// Param.RaidBoss.RaidBossBonusRatio.bonus_facter == 加算値
	/// </summary>
	private class Checker
	{
		/// <summary>
		///  ボスに与えたダメージ率
		/// </summary>
		public static OutData judge_0001(InData indat, RaidBoss.RaidBossBonusRatio ratio)
		{
			OutData data = new OutData();

			float parsent = MMath.facter(0, indat.raidboss_npc.hp, indat.now_sum_damage);
			// The factor is scaled by 100 and truncated, so any factor below 0.01 gives no points.
			int int_parsent = (int)(parsent * 100f);

			if (int_parsent > 0)
			{
				// The percent is divided by arg before scaling, e.g. 25 / 10 = 2, times
				// bonus_facter 2 gives 4 points.
				data.sum_point = Mathf.Floor(ratio.bonus_facter * (int_parsent / ratio.arg));
			}
			return data;
		}

		/// <summary>
		/// 1回挑戦後３ヒットコンボを達成
		/// </summary>
		public static OutData judge_0002(InData indat, RaidBoss.RaidBossBonusRatio ratio)
		{
			OutData data = new OutData();
			if (indat.is_first_3hit == true)
			{
				data.sum_point = ratio.bonus_facter;
			}
			return data;
		}

		/// <summary>
		/// ●回挑戦する毎
		/// </summary>
		public static OutData judge_0003(InData indat, RaidBoss.RaidBossBonusRatio ratio)
		{
			OutData data = new OutData();
			// Awards on every arg-th attempt: with arg 3, counts 3, 6 and 9 score, and so does a
			// count of 0.
			if ((indat.now_battle_count % ratio.arg) == 0)
			{
				data.sum_point = ratio.bonus_facter;
			}
			return data;
		}

		/// <summary>
		/// ボスを倒した
		/// </summary>
		public static OutData judge_0004( InData indat, RaidBoss.RaidBossBonusRatio ratio)
		{
			OutData data = new OutData();
			if (indat.is_dead_boss == true)
			{
				data.sum_point = ratio.bonus_facter;
			}
			return data;
		}
	}


	public static OutData calcResult( InData data)
	{
		OutData result = new OutData();
		RaidBoss.RaidBossBonusRatio[] ratios = GP.Instance.getRaidbossBonusRatioAll();
		// With no ratio table, the result is 0 points and out_text is left null.
		if (ratios == null) return result;

		// One argument array is reused, and slot 1 is overwritten with each ratio before its call.
		object[] param = { data, null };
		List<string> out_text = new List<string>();

		System.Type type = typeof(Checker);
		foreach (var ratio in ratios)
		{
			param[1] = ratio;
			// The rule is looked up on Checker by reflection, from the prefix judge_ and the
			// entry's judge_id, with 4 as the last argument.
			var api = (OutData)Libs.invokeSimpleMethod(type, "judge_", ratio.judge_id, param, 4);
			result.sum_point += api.sum_point;
		}
		result.out_text = out_text.ToArray();
		return result;
	}
}
