/*
 * Holds one character's battle modifiers that come from skill buffs, along with its timed battle
 * conditions. Buffs go into buffs_ through addBuff. recalcBuffParameter rebuilds every public
 * modifier from scratch: it calls initParams, sums or overrides values from each buff, then
 * applies the reserved effects whose turn has arrived. The turn and attack coroutines run each
 * condition's hook in order and then recalculate, and allTurnEnd counts down buff and reserved
 * turns. Conditions survive every recalculation because initParams creates that list only when it
 * is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BattleSkillParameter
{
	/// <summary>
	/// Stays -1 (no hit threshold) unless some buff gives a positive judge_hit_num, in which case
	/// the last such buff in the list wins.
	/// </summary>
	public int	JudgeHitNum;			// [R]ヒット数による特殊効果判定に使用する数
	/// <summary>
	/// Summed over all buffs on every recalculation.
	/// </summary>
	public float JudgeHitNumBoostATK;	// [R]ヒット数による攻撃増加
	
	public BattleSkillParameter()
	{
		buffs_ = new List<Buff>();
		// After this call every array property, reserved_ and Conditions are non-null.
		initParams();
	}
	
	// [R]与えるダメージ増加
	public float BoostAllATK
	{
		get;
		private set;
	}
	
	// [R]ヒット攻撃の与えるダメージ増加
	public float BoostHitATK
	{
		get;
		private set;
	}
	
	// [R]ブロー攻撃の与えるダメージ増加
	public float BoostBlowATK
	{
		get;
		private set;
	}
	
	// [R]ダイレクト攻撃の与えるダメージ増加
	public int BoostATKOfDirect
	{
		get;
		private set;
	}
	
	// [R]ダイレクト攻撃の与えるダメージ増加上書き(上書きされるとBoostATKOfDirectに加算されない)
	public int BoostATKOfDirectOverride
	{
		get;
		private set;
	}
	
	// [R]レアリティによる与えるダメージ増加
	public float[] BoostRaityATK
	{
		get;
		private set;
	}
	
	// [R]属性による与えるダメージ増加
	public float[] BoostFacterATK
	{
		get;
		private set;
	}
	
	// [R]ヒット攻撃は精霊の攻撃力減少を無効にする
	public bool IsGuardHit
	{
		get;
		private set;
	}

	// [R]ブロー攻撃は精霊の攻撃力減少を無効にする
	public bool IsGuardBlow
	{
		get;
		private set;
	}
	
	// [R]受けるダメージ減少
	public float DamageGuardAll
	{
		get;
		private set;
	}
	// [R]属性による受けるダメージ減少
	public float[] DamageGuardFacter
	{
		get;
		private set;
	}


	// [R]スキルタイプによるパラメータ upの種類によるダメージ増減
	public float[] BoostSkillType
	{
		get;
		private set;
	}
	// [R]スキルタイプによるパラメータ downの種類による回復量増減
	public float[] BoostSkillTypeSub
	{
		get;
		private set;
	}
	
	// [R]１ターン目の３ヒット目のダメージ増加
	public float FirstHit3Damage
	{
		get;
		private set;
	}
	
	// [R]ヒットしなかった攻撃のダメージ増加
	public float NotHit3Damage
	{
		get;
		private set;
	}
	
	// [R]今ターン攻撃しても、ダメージが0になる
	public bool IsNowTurnNotDamage
	{
		get;
		private set;
	}
	
	// [R]使用するSPの増減
	public int BoostUseSP
	{
		get;
		private set;
	}

	// [R]スキルを使用しない
	public bool IsNotUseSkill
	{
		get;
		private set;
	}
	
	// [R]戦闘系状態異常
	public List<Condition> Conditions
	{
		get;
		private set;
	}

	// [M]
	List<Buff> buffs_ = new List<Buff>();

	// [M]
	List<Reserved> reserved_;
	
	// [M]データを修正した際の対応
	public void reload()
	{
		// Conditionsのクラスを作り直す
		if(Conditions != null)
		{
			// Each condition is recreated from its ID, Value and RestTurn. An entry whose class
			// can no longer be created is dropped instead of kept.
			var new_list = new List<Condition>();
			
			foreach(var condition in Conditions)
			{
				var new_condition = createConditionClass(condition.ID, condition.Value, condition.RestTurn);
				
				if(new_condition == null)
				{
					continue;
				}
				
				new_list.Add(new_condition);
			}
			
			Conditions = new_list;
		}
	}

	// [M]変数を初期化
	public void initParams()
	{
		// Puts every buff-derived value back to neutral: multipliers to 1, additive values to 0
		// and flags to false. The arrays are reallocated with fixed lengths 5, 14, 5, 5 and 11,
		// and a buff's arrays must not be longer than these.
		NotHit3Damage = 1.0f;
		
		BoostFacterATK = new float[5];
		BoostRaityATK = new float[14];
		DamageGuardFacter = new float[5];

		BoostSkillType = new float[5];
		BoostSkillTypeSub = new float[11];
			
		// reserved_ is created only once, so reserved countdowns survive the repeated calls made
		// by recalcBuffParameter.
		if(reserved_ == null)
		{
			reserved_ = new List<Reserved>();
		}
		
		BoostHitATK = 0.0f;
		BoostBlowATK = 0.0f;
		
		IsGuardHit = false;
		IsGuardBlow = false;
		
		FirstHit3Damage = 1.0f;
		NotHit3Damage = 1.0f;
		
		DamageGuardAll = 0.0f;
		
		JudgeHitNum = -1;
		JudgeHitNumBoostATK = 0;
		
		BoostATKOfDirect = 0;
		BoostATKOfDirectOverride = 0;
		
		BoostUseSP = 0;
		IsNotUseSkill = false;
		
		// ここはユニットで持つべき状態なので残す
		if(Conditions == null)
		{
			// Created only when absent, so a recalculation never clears active conditions.
			Conditions = new List<Condition>();
		}
		
		for(var i=0; i<5; ++i)
		{
			BoostFacterATK[i] = 0;
			DamageGuardFacter[i] = 0;
		}

		for(var i=0; i<14; ++i)
		{
			BoostRaityATK[i] = 0;
		}

		for(var i=0; i<5; ++i)
		{
			BoostSkillType[i] = 0;
		}

		for(int i=0; i<11; ++i)
		{
			BoostSkillTypeSub[i] = 0;
		}
	}
	
	// [M]バフの効果追加
	public void addBuff(Buff buff)
	{
		// Every add rebuilds all modifiers at once, so the new buff takes effect immediately.
		buffs_.Add(buff);
		
		recalcBuffParameter();
	}

	// [M]ターン開始
	public IEnumerator turnStart(BattleCharacterBase owner)
	{
		// The count is taken first. On a removal, both i and loop go down so the next condition,
		// which shifts into index i, is not skipped.
		int loop = Conditions.Count;
		
		for(int i=0; i<loop; ++i)
		{
			// Each condition's hook finishes before the next one starts. A condition with RestTurn
			// 1 runs its hook, drops to 0 and is removed.
			yield return CoroutinePlayer.Instance.StartCoroutine(Conditions[i].turnStart(owner));
			Conditions[i].RestTurn--;
			
			// ターンが終了したので削除
			if(Conditions[i].RestTurn <= 0)
			{
				Conditions.RemoveAt(i--);
				loop--;
			}
		}
		
		recalcBuffParameter();
	}

	// [M]ターン終了
	public IEnumerator turnEnd(BattleCharacterBase owner)
	{
		// No countdown happens here; only turnStart decrements RestTurn.
		int loop = Conditions.Count;
		
		for(int i=0; i<loop; ++i)
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(Conditions[i].turnEnd(owner));
		}
		
		// Conditions may change state during their hooks, so modifiers are rebuilt afterwards, as
		// in attackStart and attackEnd.
		recalcBuffParameter();
	}
	
	// [M]攻撃開始
	public IEnumerator attackStart(BattleCharacterBase owner)
	{
		int loop = 0;
		
		loop = Conditions.Count;
		
		for(int i=0; i<loop; ++i)
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(Conditions[i].attackStart(owner));
		}
		
		recalcBuffParameter();
	}

	// [M]攻撃終了
	public IEnumerator attackEnd(BattleCharacterBase owner)
	{
		int loop = Conditions.Count;
		
		for(int i=0; i<loop; ++i)
		{
			yield return CoroutinePlayer.Instance.StartCoroutine(Conditions[i].attackEnd(owner));
		}
		
		recalcBuffParameter();
	}
	
	// [M]ターン開始（互いに攻撃する前に実行）
	public void allTurnStart()
	{
		// Only rebuilds modifiers; no countdown happens before both sides act.
		recalcBuffParameter();
	}

	// [M]ターン終了（おたがいが攻撃した後に実行）
	public void allTurnEnd()
	{
		int loop = 0;
		
		loop = buffs_.Count;
		
		// バフの残りターンを減らす
		for(int i=0; i<loop; ++i)
		{
			// A buff whose rest_turn is already 0 or less is skipped, so this loop never removes
			// it.
			if(buffs_[i].rest_turn <= 0)
			{
				continue;
			}
			
			// Example: rest_turn 2 becomes 1 after the first call, then 0 after the second, when
			// the buff is removed.
			buffs_[i].rest_turn--;
			
			// ターンが０になったので削除
			if(buffs_[i].rest_turn <= 0)
			{
				// Remove takes out the first matching element. The i and loop decrements keep the
				// scan aligned with the shrunken list.
				buffs_.Remove(buffs_[i]);
				i--;
				loop--;
			}
		}
		
		// 予約の残りターンを減らす
		if(reserved_ == null)
		{
			reserved_ = new List<Reserved>();
		}
		// Entries are removed only once turn drops below zero, so an entry stays active for
		// exactly one turn at 0. A turn-1 entry reaches 0 after the first call and is removed
		// after the second.
		loop = reserved_.Count;
		
		for(int i=0; i<loop; ++i)
		{
			reserved_[i].turn--;
			
			// ターンが終了したので削除
			if(reserved_[i].turn < 0)
			{
				reserved_.RemoveAt(i);
				i--;
				loop--;
			}
			
		}
		
		recalcBuffParameter();
	}

	// [M]バフパラメータをすべて再計算する
	public void recalcBuffParameter()
	{
		// initParams does not touch BoostAllATK, so it is zeroed separately before summing.
		initParams();
		
		BoostAllATK = 0.0f;
		for(var i=0; i<buffs_.Count; ++i)
		{
			var b = buffs_[i];
			
			// Additive fields accumulate across all buffs.
			BoostAllATK += b.boost_atk;
			BoostHitATK += b.hit_boost_atk;
			BoostBlowATK += b.blow_boost_atk;
			BoostATKOfDirect += b.boost_atk_of_direct;
			
			// The last buff in the list with a positive override wins; 0 means no override.
			if(b.boost_atk_of_direct_override > 0)
			{
				BoostATKOfDirectOverride = b.boost_atk_of_direct_override;
			}
			
			BoostUseSP += b.use_sp_boost;
			
			DamageGuardAll += b.damage_guard;
			
			// Element-wise add; index j must fit the fixed-length arrays set up in initParams.
			for(var j=0; j<b.boost_atk_faction.Length; ++j)
			{
				BoostFacterATK[j] += b.boost_atk_faction[j];
			}
			
			for(var j=0; j<b.damage_guard_facter.Length; ++j)
			{
				DamageGuardFacter[j] += b.damage_guard_facter[j];
			}
			
			for(var j=0; j<b.boost_atk_rarity.Length; ++j)
			{
				BoostRaityATK[j] += b.boost_atk_rarity[j];
			}
			
			for(int j=0; j<b.boost_skilltype_facter.Length; ++j)
			{
				BoostSkillType[j] += b.boost_skilltype_facter[j];
			}
			
			for(int j=0; j<b.boost_skilltype_facter_sub.Length; ++j)
			{
				BoostSkillTypeSub[j] += b.boost_skilltype_facter_sub[j];
			}
			
			// Flags combine as OR: any single buff turns them on.
			if(b.is_guard_blow)
			{
				IsGuardBlow = true;
			}
			
			if(b.is_guard_hit)
			{
				IsGuardHit = true;
			}
			
			if(b.is_not_use_skill)
			{
				IsNotUseSkill = true;
			}
			
			// Each listed turn becomes a no-damage reservation. Because reserved_ outlives
			// recalculation, the duplicate check stops repeated recalculations from stacking
			// identical entries.
			if(b.not_damage_turn_of_reserve != null)
			{
				foreach(var turn in b.not_damage_turn_of_reserve)
				{
					var tmp = new Reserved();
					tmp.turn = turn;
					tmp.is_not_damage = true;
					
					if(isExistsReserved(tmp) == false)
					{
						reserved_.Add(tmp);
					}
				}
			}
			
			if(b.judge_hit_num > 0)
			{
				JudgeHitNum = b.judge_hit_num;
			}
			
			JudgeHitNumBoostATK += b.judge_hit_num_boost_atk;
			
			// 次ターン与えるダメージを上昇させる
			if(b.next_turn_boost_atk != 0)
			{
				// Reserved with turn 1, so it has no effect until allTurnEnd lowers it to 0. While
				// the buff stays, a later recalculation adds a fresh turn-1 entry whenever none
				// with the same values exists.
				Reserved next_boost = null;
				next_boost = new Reserved();
				next_boost.turn = 1;
				next_boost.boost_atk = b.next_turn_boost_atk;
				
				if(isExistsReserved(next_boost) == false)
				{
					reserved_.Add(next_boost);
				}
			}
			
			// 1 is neutral. The last buff with any other value overrides, for both this and
			// not_hit3_damage.
			if(b.first_hit3_damage != 1)
			{
				FirstHit3Damage = b.first_hit3_damage;
			}
			
			if(b.not_hit3_damage != 1)
			{
				NotHit3Damage = b.not_hit3_damage;
			}
		}
		
		// 予約系パラメータ
		IsNowTurnNotDamage = false;
		// Only entries whose turn is 0 or less apply. Any one of them with is_not_damage sets the
		// flag, and their boosts add onto BoostAllATK.
		foreach(var re in reserved_)
		{
			if(re.turn <= 0)
			{
				if(re.is_not_damage)
				{
					IsNowTurnNotDamage = true;
				}
				if(re.boost_atk != 0)
				{
					BoostAllATK += re.boost_atk;
				}
			}
		}
	}
	
	// [M]予約は存在するか
	bool isExistsReserved(Reserved r)
	{
		// Linear scan that returns true on the first entry matching on turn, boost_atk and
		// is_not_damage.
		foreach(var it in reserved_)
		{
			if(it.turn != r.turn)
			{
				continue;
			}
			
			// Two entries with the same turn count as a duplicate only when both boost_atk and
			// is_not_damage match. One differing field is enough to allow the add.
			if((it.boost_atk != r.boost_atk) ||
				(it.is_not_damage != r.is_not_damage))
			{
				continue;
			}
			
			return true;
		}
		
		return false;
	}

	// [M]戦闘系状態異常を追加する
	public void addCondition(eCondition id, BattleCharacterBase chara, float val, int turn)
	{
		// An existing condition of the same ID stacks: Value 2 and RestTurn 3, plus val 1 and turn
		// 2, become 3 and 5.
		foreach(var condition in Conditions)
		{
			if(condition.ID == id)
			{
				condition.Value += val;
				condition.RestTurn += turn;
				
				return;
			}
		}
		
		var new_condition = createConditionClass(id, val, turn);
		
		// No matching class means nothing is added.
		if(new_condition == null)
		{
			return;
		}

		Conditions.Add(new_condition);
	}
	
	// [M]Conditionクラスを作成
	Condition createConditionClass(eCondition id, float val, int turn)
	{
		// Poison gives the name "BattleCondition_Poison". Type.GetType must find a type by that
		// name that derives from Condition, or null is returned.
		var name = "BattleCondition_" + id.ToString();
		
		var condition = MemoryUtil.New(System.Type.GetType(name)) as Condition;
		
		if(condition == null)
		{
			return null;
		}
		
		condition.ID = id;
		condition.Value = val;
		condition.RestTurn = turn;
		
		return condition;
	}

	// [M]戦闘系状態異常を削除する
	public void removeCondition(eCondition id)
	{
		// Only the first condition with this ID is removed.
		for(int i=0; i<Conditions.Count; ++i)
		{
			if(Conditions[i].ID == id)
			{
				Conditions.RemoveAt(i);
				return;
			}
		}
	}
	
	// 戦闘系状態を示すクラス
	[Serializable]
	public abstract class Condition
	{
		public eCondition	ID;
		public float		Value;
		public int			RestTurn;	// ターン開始時に残りターンを-1して、
		                                // 値が０以下になれば、Conditionsから外す
		// [A]
		public virtual IEnumerator turnStart(BattleCharacterBase owner)
		{
			// The default hooks end at once; subclasses override the phases they act on.
			yield break;
		}

		// [A]
		public virtual IEnumerator turnEnd(BattleCharacterBase owner)
		{
			yield break;
		}
		
		// [A]
		public virtual IEnumerator attackStart(BattleCharacterBase owner)
		{
			yield break;
		}
		
		// [A]
		public virtual IEnumerator attackEnd(BattleCharacterBase owner)
		{
			yield break;
		}
	}
	
	// スキルによるバフを示すクラス
	[Serializable]
	public class Buff
	{
		public int rest_turn;

		public float boost_atk;				// 与えるダメージ量上昇

		public int boost_atk_of_direct;
		public int boost_atk_of_direct_override;
		
		public float[] boost_atk_faction;	// 属性による、与えるダメージ量上昇

		public float[] boost_atk_rarity;	// レアリティによる、与えるダメージ量上昇

		public float hit_boost_atk;			// ヒット攻撃による、与えるダメージの増加
		public float blow_boost_atk;		// ブロー攻撃による、与えるダメージの増加

		public float[] boost_skilltype_facter;		// スキルタイプによるパラメータ upの種類によるダメージ増減
		public float[] boost_skilltype_facter_sub;	// スキルタイプによるパラメータ	downの種類による回復量増減
		
		// ヒット、ブロー攻撃による、相手の攻撃力下げを無効にする
		public bool is_guard_hit;
		public bool is_guard_blow;

		// スキルを使わないようにする
		public bool is_not_use_skill;
		
		// １ターン目の３ヒット目のダメージ増加
		public float first_hit3_damage;
		
		// 外したダメージ増加
		public float not_hit3_damage;
		
		// ダメージ削減
		public float damage_guard;
		// 属性によるダメージ削減
		public float[] damage_guard_facter;

		// 次ターンは与えるダメージを上昇させる
		public float next_turn_boost_atk;

		// 指定したターン数、ダメージを与えない
		public int[] not_damage_turn_of_reserve;

		// 条件系
		
		// 指定したヒット数になったら、効果を発揮するようにする
		public int judge_hit_num;
		
		// 条件のヒット数になった時にメンバーの攻撃全てを上昇させる
		public float judge_hit_num_boost_atk;
		
		// 使用するSPを増減させる
		public int	use_sp_boost;
		
		/// <summary>
		/// Array lengths match the parameter arrays. first_hit3_damage and not_hit3_damage start at
		/// the neutral 1 and judge_hit_num at -1, so a fresh buff changes nothing until its fields
		/// are set.
		/// </summary>
		public Buff()
		{
			boost_atk_faction = new float[5];		
			damage_guard_facter = new float[5];
			boost_atk_rarity = new float[14];
		
			boost_skilltype_facter = new float[5];
			boost_skilltype_facter_sub = new float[11];
			
			first_hit3_damage = 1;
			not_hit3_damage = 1;
			
			not_damage_turn_of_reserve = null;
			
			next_turn_boost_atk = 0;
			
			judge_hit_num = -1;
			judge_hit_num_boost_atk = 0;
			
			use_sp_boost = 0;
			
			is_not_use_skill = false;
		}
	}
	
	/// <summary>
	/// turn is counted down in allTurnEnd, and the entry applies during recalculation while turn is
	/// 0 or less.
	/// </summary>
	class Reserved
	{
		public int turn;
		public bool is_not_damage;
		public float boost_atk;
	}
	
	public enum eCondition
	{
		/// <summary>
		/// Member names form the condition class names looked up in createConditionClass.
		/// </summary>
		Invalid = 0,
		Poison,
		MAX,
	}
}
