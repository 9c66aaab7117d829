/*
 * Puts a buff with is_not_use_skill on the opponent for getArgValue(0) turns, plus one turn when
 * the user did not take the first turn. For example, an argument of 1 used by the second character
 * gives rest_turn 2.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 次のターン数字をランダムにしないよう設定
/// </summary>
public class BattleSkill_ea_02005 : BattleSkillBase
{
	
	override protected IEnumerator action()
	{
		BattleSkillParameter.Buff buff = new BattleSkillParameter.Buff();
		//1ターン効果で、自分のターンが始まるごとに-1されるので、
		//ターンエンドでセットした場合は必ずリストア前に-1の判定を受けてしまう。
		//リストア前の-1を回避するために、下記処理を実行した上で、相手ターンなら+1を行う。
		buff.rest_turn = (int)getArgValue(0);
		if (Chara != Singleton<BattleManager>.Instance.getFirstTurnChara())
		{
			//自分のターンの始まりにターン数評価が行われるので、リストアより前に-1判定を回避できるように+1する。
			++buff.rest_turn;
		}

		buff.is_not_use_skill = true;
		// The buff goes to the receiver, not to the user.
		Singleton<BattleManager>.Instance.getReceverChara(Chara).SkillParam.addBuff(buff);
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
