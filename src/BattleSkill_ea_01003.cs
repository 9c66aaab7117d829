/*
 * Direct-impact skill whose damage is the hit value of the rival's last log times argument 1.
 * isPlayOK allows it only when ProgressTurn has not passed getTurn(), the base check passes, and
 * the log exists with a positive hit. calcDamage relies on that log check having been made.
 * isDestroyStackOK allows removal once ProgressTurn reaches getTurn().
 */
using UnityEngine;

/// <summary>
/// バトルスキル.
/// 水 防御壁無効で攻撃（１つ前のダメージ値を参照させる）.
/// </summary>
public class BattleSkill_ea_01003 : BattleSkill_simple_directimpact
{
	public BattleSkill_ea_01003() : base()
	{

	}
	
	/// <summary>
	/// ダメージを計算する.
	/// </summary>
	protected override float calcDamage()
	{
		BattleCharacterBase rival = Singleton<BattleManager>.Instance.getReceverChara(Chara);

		BattleManager.BattleHitLog log = rival.getLastLog(0);

		return log.hit * getArgValue(1);
	}

	private int getTurn()
	{
		// The result is argument 0 turns, plus one when this character is not getFirstTurnChara();
		// argument 2 for the second mover gives 3.
		int turn = (int)getArgValue(0);
		if (Chara != Singleton<BattleManager>.Instance.getFirstTurnChara())
		{
			turn++;
		}
		return turn;
	}

	public override bool isDestroyStackOK()
	{
		Debug.Log("炎の防御壁削除チェック : " + Chara.Param.user_name + " " + ProgressTurn + ">=" + getTurn());
		return ProgressTurn >= getTurn();
	}

	public override bool isPlayOK()
	{
		Debug.Log(
			"炎の防御壁チェック \n" +
			"Chara --- " + Chara.Param.user_name + "\n" +
			"ProgressTurn --- " + ProgressTurn + "\n" +
			"turn --- " + getTurn() + "\n" +
			"PlaeyrOrder --- " + Singleton<BattleManager>.Instance.PlayerOrder
			);
		if (ProgressTurn > getTurn())
		{
			return false;
		}
		if (!base.isPlayOK())
		{
			return false;
		}

		// 攻撃する奴がダメージを与えてなかったら発動しない
		BattleCharacterBase rival = Singleton<BattleManager>.Instance.getReceverChara(Chara);
		BattleManager.BattleHitLog log = rival.getLastLog(0);
		if (log == null)
		{
			return false;
		}
		return log.hit > 0;
	}
}
