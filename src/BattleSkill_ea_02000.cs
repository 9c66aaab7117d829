/*
 * Shows a three-slot number board when the skill's start effect plays, and rerolls numbers when a
 * change_number common event arrives. onPlayStartEffect finds the labels and the background in
 * NowEffects[0], picks a sprite by side and fills the labels. changeNumber writes new random
 * numbers into the shared setup parameters for the user's side, resets the enemy opened flags,
 * updates the manager and both hit fields, then refreshes the labels. action itself does nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// バトルスキル.
/// 光 累計3回まで、自分のターン開始時にCPU用の隠しアセットの番号をランダムに切り換える.
/// </summary>
public class BattleSkill_ea_02000 : BattleSkillBase
{
	private UILabel[] labels_ = null;

	public BattleSkill_ea_02000() : base()
	{

	}

	protected override IEnumerator action()
	{
		yield break;
	}

	protected override void setup()
	{
	}

	protected override void end() { }

	protected override IEnumerator onPlayStartEffect()
	{
		bool is_player = (Chara == Singleton<BattleManager>.Instance.Player);

		GameObject eff = NowEffects[0];

		// マッチング開始前から呼ばれる可能性もある。
		labels_ = new UILabel[3];

		Transform root = eff.transform;

		labels_[0] = Libs.getChildComponent<UILabel>(root, "numbord/00/Label_No1");
		labels_[1] = Libs.getChildComponent<UILabel>(root, "numbord/01/Label_No2");
		labels_[2] = Libs.getChildComponent<UILabel>(root, "numbord/02/Label_No3");

		UISprite sprite = Libs.getChildComponent<UISprite>(root, "numbord/bg");
		if(is_player)
		{
			sprite.spriteName = "battle_numboard";
		}
		else
		{
			sprite.spriteName = "battle_targetnumboard";
		}

		updateLabels();

		yield break;
	}

	private IEnumerator changeNumber()
	{
		var now_turn_ctrl_type = Chara.Ctrl.GetType();
		bool is_player = (Chara == Singleton<BattleManager>.Instance.Player);
		// The reroll happens only when the controller is exactly BattleCtrl_Player or
		// BattleCtrl_AI. Any other type, including subclasses, skips the reroll but still resets
		// the flags and refreshes the labels.
		if( (now_turn_ctrl_type == typeof(BattleCtrl_Player)) ||
			(now_turn_ctrl_type == typeof(BattleCtrl_AI))
		)
		{// プレイヤーのスキルのみに作用(AIも)
			if(is_player)
			{//プレイヤーが使っていたらプレイヤーサイドのナンバーを変更
				BattleManager.BattleSetupParam.player_numbers = Chara.calcRandomNumbers();
			}
			else
			{//敵が使っていたら対象側のナンバーを変更
				BattleManager.BattleSetupParam.enemy_numbers = Chara.calcRandomNumbers();
			}
		}

		//敵をめくれるようにしておく
		if (!is_player)
		{
			for (int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; i++)
			{
				Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = false;
			}
		}

		// デッキSP対象の設定
		Singleton<BattleManager>.Instance.updateNumberChangeTrunPlayer(is_player);

		Singleton<BattleManager>.Instance.Player.fixHitField();
		Singleton<BattleManager>.Instance.Enemy.fixHitField();

		updateLabels();

		yield break;
	}

	private void updateLabels()
	{
		bool is_player = (Chara == Singleton<BattleManager>.Instance.Player);

		if(is_player)
		{
			for(int i = 0;i < labels_.Length;i++)
			{
				labels_[i].text = BattleManager.BattleSetupParam.player_numbers[i].ToString();
			}
		}
		else
		{
			for (int i = 0; i < labels_.Length; i++)
			{
				// Numbers on the enemy side are never shown; every slot gets the same placeholder.
				labels_[i].text = "？";
			}
		}
	}

	protected override void onCommonEvent(string str)
	{
		switch (str)
		{
			case "change_number":
				StartCoroutine(changeNumber());
				break;
		}
	}
}
