/*
 * Rerolls some of the acting character's three numbers and animates the change on the number
 * board. onPlayStartEffect saves the old numbers, rerolls them into BattleSetupParam and builds
 * the board labels. After that, animation events arriving through onCommonEvent drive the rest:
 * "create_effect" spawns effect prefabs, and "change_number" plays the label tweens and writes the
 * new values. change_number_idx_ carries the rerolled positions from getRandomNumbers to both of
 * those steps.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// 数字変更
/// </summary>
public class BattleSkill_ea_02003 : BattleSkillBase
{
	/// <summary>
	/// Positions (0 to 2) that were rerolled, in the order they were accepted.
	/// </summary>
	List<int> change_number_idx_;
	/// <summary>
	/// This is the same array that was stored back into BattleSetupParam, not a copy.
	/// </summary>
	int[] after_select_numbers_;
	private UnityEngine.Transform[] locators_;
	UILabel[] labels_;
	/// <summary>
	/// Snapshot of the numbers before the reroll. getRandomNumbers reads it, so it must be filled
	/// first.
	/// </summary>
	int[] prev_numbers_;
	static Dictionary<string, int> ash;

	override protected IEnumerator action()
	{
		yield break;
	}

	/// <summary>
	/// Rerolls getArgValue(0) distinct positions of org in place and returns the same array. Each
	/// new value must differ from both the old value at that position and every other current
	/// value.
	/// </summary>
	public int[] getRandomNumbers( int[] org )
	{
		change_number_idx_ = new List<int>();
		int num = (int)getArgValue(0);
		
		List<int> r = new List<int>();
		// Random.Range(0, 3) on ints gives 0, 1 or 2. A repeated position is redrawn by stepping i
		// back, so r ends up with num distinct positions.
		for (int i=0;i< num; ++i)
		{
			int rand = UnityEngine.Random.Range(0, 3);
			if(r.Contains(rand))
			{
				--i;
			}
			else
			{
				r.Add(rand);
			}
		}

		for (int i = 0; i < r.Count; ++i)
		{
			// The int Range gives 0 to 8. A rejected roll steps i back and retries the same
			// position. For example, with old values [1,5,7] and position 2 chosen: a roll of 5
			// clashes with position 1, a roll of 7 equals the old value, and a roll of 3 is kept,
			// giving [1,5,3].
			org[r[i]] = UnityEngine.Random.Range(0, 9);
			if(prev_numbers_[r[i]] == org[r[i]])
			{
				--i;
				continue;
			}
			bool is_equal = false;
			for (int j=0;j< org.Length;++j)
			{
				if (r[i] == j) continue;
				if(org[j] == org[r[i]])
				{
					is_equal = true;
					break;
				}
			}
			if (is_equal)
			{
				--i;
			}
			else
			{
				change_number_idx_.Add(r[i]);
			}
		}

		return org;
	}



	#region unity

	override protected void setup()
	{
	}

	override protected IEnumerator onPlayStartEffect()
	{
		// Called before any Random.Range draw in getRandomNumbers.
		Singleton<BattleManager>.Instance.setNowCharacterSeed(Chara);
		System.Type now_turn_ctrl_type = Chara.Ctrl.GetType();
		bool is_player = Chara == Singleton<BattleManager>.Instance.Player;
		prev_numbers_ = new int[3];
		// The reroll only happens for these two controller types.
		if (now_turn_ctrl_type == typeof(BattleCtrl_Player)
		|| now_turn_ctrl_type == typeof(BattleCtrl_AI))
		{
			if (is_player)
			{
				for(int i=0;i< BattleManager.BattleSetupParam.player_numbers.Length; ++i)
				{
					prev_numbers_[i] = BattleManager.BattleSetupParam.player_numbers[i];
				}
				BattleManager.BattleSetupParam.player_numbers = getRandomNumbers(BattleManager.BattleSetupParam.player_numbers);
				after_select_numbers_ = BattleManager.BattleSetupParam.player_numbers;
			}
			else
			{
				for (int i = 0; i < BattleManager.BattleSetupParam.enemy_numbers.Length; ++i)
				{
					prev_numbers_[i] = BattleManager.BattleSetupParam.enemy_numbers[i];
				}
				BattleManager.BattleSetupParam.enemy_numbers = getRandomNumbers(BattleManager.BattleSetupParam.enemy_numbers);
				after_select_numbers_ = BattleManager.BattleSetupParam.enemy_numbers;
		}
		}

		/* エネミーの場合、次ターンのAIとSEEDを合わせるので、表記が変わって見えます */
		if (!is_player)
		{
			// When the enemy uses the skill, its numbers are marked unrevealed and
			// clearFieldNoHitNoBlow is called, since its values have changed.
			for (int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; ++i)
			{
				Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = false;
			}
			Singleton<BattleManager>.Instance.clearFieldNoHitNoBlow();
		}

		loadEffectMenu();
		yield break;
	}

	private void loadEffectMenu()
	{
		GameObject eff = NowEffects[0];
		Transform t = eff.transform;
		Transform rootTransform = t.FindChild("numbord");
		locators_ = new Transform[3];
		locators_[0] = rootTransform.FindChild("effpos_00");
		locators_[1] = rootTransform.FindChild("effpos_01");
		locators_[2] = rootTransform.FindChild("effpos_02");
		
		labels_ = new UILabel[3];
		labels_[0] = Libs.getChildComponent<UILabel>(rootTransform, "Label_No1");
		labels_[1] = Libs.getChildComponent<UILabel>(rootTransform, "Label_No2");
		labels_[2] = Libs.getChildComponent<UILabel>(rootTransform, "Label_No3");
		for (int i = 0; i < 3; ++i)
		{
			// The tweens are disabled here so they stay idle until changeNumber turns them on for
			// the changed positions only.
			UITweener tween = labels_[i].GetComponent<UITweener>();
			if (tween!=null)
			{
				tween.enabled = false;
			}
		}
		
		bool is_player = Chara == Singleton<BattleManager>.Instance.Player;
		// The player sees the old numbers until "change_number" arrives. The enemy's are shown as
		// "？".
		if (is_player)
		{
			for (int i = 0; i < 3; ++i)
			{
				labels_[i].text = prev_numbers_[i].ToString();
			}
		}
		else
		{
			for (int i = 0; i < 3; ++i)
			{
				labels_[i].text = "？";
			}
		}
	}

	IEnumerator createEffect() 
	{
		bool is_player = Chara == Singleton<BattleManager>.Instance.Player;
		if (is_player)
		{
			string skill_name = ResourcesPath.Prefabs.Battle.SkillEffectName(106) + "_effect";
			BattleSkillEffectInfo prefab = null;
			prefab = Singleton<BattleManager>.Instance.loadSkillEffect(skill_name);
			Debug.Log(skill_name + ":" + prefab);
			// Effects appear only at the rerolled positions. Their event callback is routed back
			// to onCommonEvent, so their animation events reach this skill.
			for(int i=0;i< change_number_idx_.Count; ++i)
			{
				UnityEngine.Transform loc = locators_[change_number_idx_[i]];
				GameObject obj = Instantiate(prefab.gameObject) as GameObject;
				Libs.bindTransform(loc, obj.transform);
				obj.GetComponent<AnimEventRecever>().OnEventCB = new AnimEventRecever.OnEvent(onCommonEvent);
			}
		}
		else
		{
			string skill_name = ResourcesPath.Prefabs.Battle.SkillEffectName(106) + "_effect";
			BattleSkillEffectInfo prefab = null;
			prefab = Singleton<BattleManager>.Instance.loadSkillEffect(skill_name);
			Debug.Log(skill_name + ":" + prefab);
			// For the enemy, all three positions get an effect, so the rerolled positions are not
			// revealed. These instances get no event callback.
			int max = locators_.Length;
			for (int i = 0; i < max; ++i)
			{
				UnityEngine.Transform loc = locators_[i];
				GameObject obj = Instantiate(prefab.gameObject) as GameObject;
				Libs.bindTransform(loc, obj.transform);
			}
		}
		yield break;
	}

	IEnumerator changeNumber()
	{
		bool is_player = Chara == Singleton<BattleManager>.Instance.Player;
        Singleton<BattleManager>.Instance.updateNumberChangeTrunPlayer(is_player);
        Singleton<BattleManager>.Instance.Player.fixHitField();
        Singleton<BattleManager>.Instance.Enemy.fixHitField();
		// Only the changed labels replay their tween from the start.
		for (int i = 0; i < change_number_idx_.Count; ++i)
		{
			UITweener t = labels_[change_number_idx_[i]].GetComponent<UITweener>();
			t.enabled = true;
			t.Reset();
			t.Play(true);
		}

		// The player sees the new values. The enemy's labels all become "?".
		for (int i = 0; i < after_select_numbers_.Length; ++i)
		{
			if (is_player)
			{
				labels_[i].text = after_select_numbers_[i].ToString();
			}
			else
			{
				labels_[i].text = "?";
			}
			labels_[i].Update();
		}

		yield break;
	}

	override protected void end()
	{
	}

	override protected void onCommonEvent(string str)
	{
		Debug.Log("onCommonEvent --- " + str);
		// Event names other than these two are ignored.
		switch(str)
		{
			case "create_effect":
				StartCoroutine(createEffect());
				break;
			case "change_number":
				StartCoroutine(changeNumber());
				break;
		}
	}
	#endregion
}
