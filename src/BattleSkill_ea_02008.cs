/*
 * Puts a buff on the opponent that raises SP use by getArgValue(1), truncated to int. It lasts
 * getArgValue(0) turns, plus one when the user did not take the first turn.
 */
using System.Collections.Generic;
using System.Collections;

/// <summary>
/// 次のターンSP消費up
/// </summary>
public class BattleSkill_ea_02008 : BattleSkillBase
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
		// use_sp_boost is separate from the turn-count fix above.
		buff.use_sp_boost = (int)getArgValue(1);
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
