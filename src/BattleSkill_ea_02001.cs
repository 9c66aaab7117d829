/*
 * Shows, on the number board effect, whether each of the other side's three numbers is high or
 * low. onPlayStartEffect finds the board's three hand sprites and its background, then calls
 * setParams. setParams sets each sprite and builds a text such as "H L H", stored in last_text_.
 * action later passes that text to the battle menu, but only when the player uses the skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// アクション エネミー傾向確認見る前に数字を表示する
/// </summary>
public class BattleSkill_ea_02001 : BattleSkillBase
{

	override protected IEnumerator action()
	{
		// last_text_ is filled only by setParams during onPlayStartEffect. If action runs before
		// that, the menu receives null.
		if (Chara == Singleton<BattleManager>.Instance.Player)
		{
			Singleton<BattleManager>.Instance.Menu_BattleMain.setEnemySelectNumberText(last_text_);
		}
		yield break;
	}

	private Transform[] effposs_;
	UISprite[] hls_;
	UISprite back_board_;

	private string last_text_;

	private void setParams()
	{
		// When the player uses the skill, the enemy's numbers are judged on the targeted board.
		// Otherwise the player's numbers are judged on the plain board.
		bool is_target = Chara == Singleton<BattleManager>.Instance.Player;
		string t = string.Empty;
		// The count comes from enemy_numbers on both branches. hls_ has three entries, so this
		// length must not exceed 3.
		int max = BattleManager.BattleSetupParam.enemy_numbers.Length;
		for (int i = 0; i < max; ++i)
		{
			string eval = string.Empty;
			int num = 0;
			if (is_target)
			{
				num = BattleManager.BattleSetupParam.enemy_numbers[i];
			}
			else
			{
				num = BattleManager.BattleSetupParam.player_numbers[i];
			}
			bool is_high = true;
			// Only 5 through 9 count as high. For example, 4 gives "L", 7 gives "H" and 10 gives
			// "L".
			if (num <= 4 || num >= 10)
			{
				is_high = false;
			}
			if (is_high)
			{
				eval = "H";
				hls_[i].spriteName = "HandL_H";
			}
			else
			{
				eval = "L";
				hls_[i].spriteName = "HandL_L";
			}
			Debug.Log("check! : " + num + " " + eval);
			hls_[i].MakePixelPerfect();

			// A space goes after every entry except the last, so three entries give "H L H" with
			// no trailing space.
			if (i< max - 1)
			{
				eval += " ";
			}
			t += eval;
		}
		last_text_ = t;
		if (Chara == Singleton<BattleManager>.Instance.Player)
		{
			Singleton<BattleManager>.Instance.EnemyNumberSPText = last_text_;
		}

		if (is_target)
		{
			back_board_.spriteName = "battle_targetnumboard";
		}
		else
		{
			back_board_.spriteName = "battle_numboard";
		}
	}

	override protected IEnumerator onPlayStartEffect()
	{
		GameObject eff = NowEffects[0];
		Transform root = eff.transform.FindChild("numbord");
		// The board is expected to have children effpos_00 to effpos_02, each with a "HandL"
		// sprite.
		effposs_ = new Transform[3];
		hls_ = new UISprite[3];
		{
			for(int i=0;i<3;++i) {
				effposs_[i] = root.FindChild("effpos_" + i.ToString("00"));
				hls_[i] = Libs.getChildComponent<UISprite>(effposs_[i], "HandL");
			}
		}
		back_board_ = Libs.getChildComponent<UISprite>(root, "bg");
		// The sprites and background must be found before setParams, because it writes to them.
		setParams();
		yield break;
	}
	
	#region unity

	override protected void setup()
	{
	}

	override protected void end()
	{
	}

	#endregion
}
