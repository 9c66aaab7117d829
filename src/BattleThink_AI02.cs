/*
 * NPC thinking that places cards on random free squares. answer lists the squares 0 to 8 that are
 * not among the first three receiver codes, then draws three different squares from them.
 * think_routine pairs those squares with the hand cards in output_data and then sets up active
 * skills.
 */
using System.Collections;

/// <summary>
/// NPCカードが攻撃先を選択するThinkクラス
/// なお、(上書きして使う場合に関わらず)このクラスは基礎的な思考をするだけなので、
/// 特別な動作を行いたい場合、Battle.SetupParam.battle_think 経由で上書きしてやると良いだろう
/// </summary>
public class BattleThink_AI02 : BattleThinkBase
{
	/// <summary>
	/// ATTACK_NUM sets the size of the answer array; NUMBER_NUM is the number of squares searched.
	/// </summary>
	private const int ATTACK_NUM = 3;
	private const int NUMBER_NUM = 9;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BattleThink_AI02()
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
		//先に「答え」を求めておく
		int[] tmpanswer = answer(dat);

		output_data = new BattleThinkManager.OutputData();
		// tmpanswer has ATTACK_NUM (3) entries, so attack_ok_num_max must not exceed 3.
		for (int i = 0; i < dat.attack_ok_num_max; i++)
		{
			output_data.recode[i] = new BattleThinkManager.OutputRecode();
			output_data.recode[i].number = tmpanswer[i];	                    //↑で求めた「答え」を書き込む
			output_data.recode[i].card = dat.attacker_handcard[i];
		}


		//アクティブスキルの設定を行う
		useSkill(dat);

		yield break;
	}

	/// <summary>
	/// 「答え」を算出する
	/// </summary>
	/// <param name="dat">入力データ(どのマスに代わりにカードが配置されているか等が記載されている)</param>
	/// <returns>int　「答え」(何番のマスにカードを配置するのか)を入れて返す</returns>
	private int[] answer(BattleThinkManager.InputData dat)
	{
		System.Random rnd = new System.Random();
		int[] ret = new int[ATTACK_NUM];
		System.Collections.Generic.List<int>list = new System.Collections.Generic.List<int>();

		//半加工状態(空いているマス"だけ"はいっているリスト)を作る
		for (int i = 0; i < NUMBER_NUM; i++)
		{
			bool bflag = false;
			for (int j = 0; j < ATTACK_NUM; j++)
			{
				// For example, receiver codes {0,4,8} leave {1,2,3,5,6,7}; each pick is removed
				// from the list so no square repeats. At least three squares must be free, or
				// list[target] is read from an empty list.
				if (dat.recever_codes[j] == i)
				{
					bflag = true;
					break;
				}
			}
			if (false == bflag)
			{
				list.Add(i);
			}
		}

		//空いているマス"だけ"はいっているリストから、ランダムで選択して結果を詰める。
		for (int i = 0; i < ATTACK_NUM; i++)
		{
			int target = rnd.Next(list.Count);
			ret[i] = list[target];
			list.Remove(ret[i]);
		}

		return ret;
	}
}
