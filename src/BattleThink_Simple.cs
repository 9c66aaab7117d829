/*
 * NPC thinking that fills output_data. If createAlreadyAllHitRecode reports that every square is
 * taken, the records it built are kept. Otherwise each record pairs a hand card with a number from
 * calcBattleRandomNumbers. Active skills are set up in both cases.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// NPCカードが攻撃先を選択するThinkクラス
/// なお、(上書きして使う場合に関わらず)このクラスは基礎的な思考をするだけなので、
/// 特別な動作を行いたい場合、Battle.SetupParam.battle_think 経由で上書きしてやると良いだろう
/// </summary>
public class BattleThink_Simple : BattleThinkBase
{
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattleThink_Simple()
		: base()
	{
	}

	/// <summary>
	/// 非同期で思考を実行し、結果をoutput_dataにつめる
	/// </summary>
	/// <param name="dat"></param>
	/// <returns></returns>
	public override IEnumerator think_routine(BattleThinkManager.InputData dat)
	{
		output_data = new BattleThinkManager.OutputData();

		//マスが全部埋まっている場合は、そのままstackへ
		bool bAllHit = createAlreadyAllHitRecode(ref output_data.recode, dat);
		if (false == bAllHit)
		{
			int[] random_numbers = BattleManager.calcBattleRandomNumbers(null);
			// The length of the number array sets how many records are written, so
			// attacker_handcard must have at least that many cards.
			for (int i = 0; i < random_numbers.Length; i++)
			{
				output_data.recode[i] = new BattleThinkManager.OutputRecode();
				output_data.recode[i].card = dat.attacker_handcard[i];
				output_data.recode[i].number = random_numbers[i];
			}
		}

		//アクティブスキルの設定を行う
		useSkill(dat);
		
		yield break;
	}
}
