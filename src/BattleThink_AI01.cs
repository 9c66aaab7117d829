/*
 * The AI01 thinker picks three numbers by playing Hit and Blow against the receiver's hidden code.
 * It reuses an earlier all-hit guess if one exists. Otherwise HitAndBlow rebuilds the set of
 * candidate triples from the logged guesses and chooses the next guess, and then the shared skill
 * logic runs. A candidate triple is a Suite and the current set is a SetOfSuite; a score is hits ×
 * 10 + blows, so 30 means three hits.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class BattleThink_AI01 : BattleThinkBase
{
	public override IEnumerator think_routine(BattleThinkManager.InputData dat)
	{
		output_data = new BattleThinkManager.OutputData();

		// 1行目がすでに3Hitしていた場合はそのまま攻撃.
		bool bAllHit = createAlreadyAllHitRecode(ref output_data.recode, dat);
		
		// H&B.
		if (bAllHit == false) {
			HitAndBlow hab = new HitAndBlow(dat.filed_point_num, dat.attack_ok_num_max);
			int[] tmpanswer = hab.answer(dat);
			for (int i = 0; i < dat.attack_ok_num_max; ++i) {
				// 結果格納.
				output_data.recode[i] = new BattleThinkManager.OutputRecode();
				output_data.recode[i].number = tmpanswer[i];
				// Number i is paired with hand card i, so the hand needs at least
				// attack_ok_num_max cards.
				output_data.recode[i].card = dat.attacker_handcard[i];
			}
		}

		useSkill(dat);

		yield break;
	}
}

/// <summary>
/// 一致不一致.
/// </summary>
public class HitAndBlow
{
    /**
	 * 数値の数
	 */
	private int ATTACK_NUM;

	/**
	 * 可能な数値の数
	 */
	private int NUMBER_NUM;

	/**
	 * 可能な組の最大数
	 */
	private int SUITE_MAX;
	
	/**
	 * 残っている可能性のある組の集合
	 */
    private SetOfSuite sos;

	public HitAndBlow(int _number_num, int _attack_num)
	{
		ATTACK_NUM = _attack_num;
		NUMBER_NUM = _number_num;		
		// The count of ordered triples of distinct numbers; with 10 field numbers that is 10 × 9 ×
		// 8 = 720.
		SUITE_MAX = NUMBER_NUM*(NUMBER_NUM-1)*(NUMBER_NUM-2);		
		createSos();
	}

	/**
	 * 組数作成.
	 */
	void createSos()
	{
		int index = 0;
		Suite[] suites = new Suite[SUITE_MAX];

		for(int i=0;i<NUMBER_NUM;i++){
			for(int j=0;j<NUMBER_NUM;j++){
				if(i==j){continue;}
				for(int k=0;k<NUMBER_NUM;k++){
					if(i==k||j==k){continue;}
					
					suites[index] = new Suite(i,j,k);
					index++;
				}
			}
		}
		
		sos = new SetOfSuite(suites);
	}
	/**
	 * 今考えうる数の組合せの総数の取得.
	 */
	public int getNumOfSuite()
	{
	    return sos.getNumOfPossibleSuite();
	}

	private bool isContainsInvalidationList(int[] codes, BattleThinkManager.InputData dat)
	{
		for(int i=0; i<ATTACK_NUM; ++i)
		{
			if ( isContainsInvalidationList(codes[i], dat) )
				return true;
		}
		return false;
	}
	private bool isContainsInvalidationList(int number, BattleThinkManager.InputData dat)
	{
		return dat.invalidNumberList.Contains( number );
	}
	
	private bool isExistLog(int[] codes, BattleThinkManager.InputData dat)
	{
		// True if codes match, in order, a guess already logged from change_number_log_num onward.
		var recever_action_recode = dat.attacker_action_recode;

		for(int i = dat.change_number_log_num; i < recever_action_recode.hit_logs.Count; ++i)
		{
			var isExist = true;
			for (int j = 0; j < ATTACK_NUM; ++j)
			{
				if (codes[j] != recever_action_recode.hit_logs[i].numbers[j])
				{
					isExist = false;
				}
			}
			
			if (isExist)
			{
				// thisは既存のものだった
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 思考.
	/// </summary>
	/// <param name="dat">入力データ</param>
	/// <returns>出力データ</returns>
	public int[] answer(BattleThinkManager.InputData dat)
	{
		var recever_action_recode = dat.attacker_action_recode;

		int[] ansnum = new int[ATTACK_NUM];
		for(int i = dat.change_number_log_num; i<recever_action_recode.hit_logs.Count; ++i)
		{
			for(int k = 0; k < ATTACK_NUM; k++)
			{
				// Each logged guess is replayed: every candidate is scored against it, and only
				// those with the logged score are kept. checkHitBlow must run before setResult,
				// because getPossibleSet reads each Suite's cached score.
				ansnum[k] = recever_action_recode.hit_logs[i].numbers[k]; //答えを決まった手にする.
			}
			
			int hb = recever_action_recode.hit_logs[i].hit*10 + recever_action_recode.hit_logs[i].blow;

			// 全部的中だった場合の考慮.
			if (hb == 30) {
				return ansnum;
			}
			sos.checkHitBlow(ansnum); //評価する.
			setResult(hb); //結果を代入して候補対を減らす.
			int numOfSuite = sos.getNumOfPossibleSuite();
			if (numOfSuite == 0) {
				// If the logs leave no candidate, the full set is rebuilt and any later logs
				// filter it again.
				createSos();	// 選択肢がなくなった場合の考慮.
			}
		}

		return answer_(dat); //最後の答えを思考.
	}

	/// <summary>
	/// ランドマイズ.
	/// </summary>
	/// <param name="dat"></param>
	/// <returns></returns>
	private int[] randomNumber(BattleThinkManager.InputData dat)
	{
		System.Random rand = new System.Random();
		int[] ansnum = new int[ATTACK_NUM];
		List<int> lst = new List<int>();

		for (int i = 0; i < NUMBER_NUM; ++i)
		{
			// Numbers from 0-hit 0-blow guesses are left out, and the pool must keep at least
			// ATTACK_NUM numbers for the draws below.
			if ( isContainsInvalidationList(i, dat) )
				continue;
			lst.Add( i );
		}

		for(int i=0;i<ATTACK_NUM;i++)
		{
			int args = rand.Next(lst.Count);
			ansnum[i] = lst[args];
			// Each drawn number is removed, so the three numbers are distinct.
			lst.Remove(ansnum[i]);
		}
		return ansnum;
	}
	/// <summary>
	/// 思考.
	/// </summary>
	/// <param name="dat"></param>
	/// <returns></returns>
	private int[] answer_(BattleThinkManager.InputData dat)
	{
		int[] ansnum = new int[ATTACK_NUM]; //答え
		
		//期待値計算の前にランダムに回しておく	
		ansnum = randomNumber(dat);
		
		double tmp_exp = 999999; //期待値が低ければ低いほど良いのでかなり大きな数値を入れておく.
		int numOfSuite = sos.getNumOfPossibleSuite();		
		// 最初は配置できるパターン全部入ってることがあるのでランダムに置いたパターンを提出.
		if (numOfSuite == SUITE_MAX) {
			ansnum = randomNumber(dat);
			sos.checkHitBlow(ansnum); //評価する.
			return ansnum;
		} else if (numOfSuite == 1) {
			return sos.getSuite(); //1パターンしかなかった場合それが答え.
		}

		// 期待値の低いパターンを選択する.
		for(int i=0;i<NUMBER_NUM;i++){
			for(int j=0;j<NUMBER_NUM;j++){
				if(i==j){continue;} //重複する数は検証対象としない.
				for(int k=0;k<NUMBER_NUM;k++){
					if(i==k||j==k){continue;} //重複する数は検証対象としない.
					int[] hoge = new int[ATTACK_NUM];
					hoge[0] = i;
					hoge[1] = j;
					hoge[2] = k;

					// 出したことのある数の組み合わせは除外.
					if (isExistLog(hoge, dat)) {
						continue;
					}

					// 無効な数値の考慮.
					if ( isContainsInvalidationList(hoge, dat) )
						continue;					

					// A lower expectation means a smaller candidate set on average after this
					// guess, and ties keep the earlier triple. If every triple is skipped, the
					// random guess from above is kept.
					double exp = sos.checkHitBlow(hoge); //集合を処理する.
					if(exp < tmp_exp){
						tmp_exp = exp;
						ansnum = hoge;
					}
				}
			}
		}
		// Leaves each candidate's cached score matching the returned guess.
		sos.checkHitBlow(ansnum);
		return ansnum;
	}
	
	public void setResult(int hb){
	    //hb = 手の数*10 + 噛み合っている数
		SetOfSuite new_set = sos.getPossibleSet(hb);
		sos = new_set;
	}
}
#region よくわからんHitAndBlowクラス達.

/// <summary>
/// 『組』を表すクラス.
/// </summary>
class Suite
{
	private int[] num; //自分の持っているA, B, Cのこと.
	/// <summary>
	/// Stays -1 until checkHitBlow is first called.
	/// </summary>
	private int hitblow = -1;
	private int attack_num;

	public Suite(int arg0, int arg1, int arg2)
	{
		attack_num = 3;
		num = new int[attack_num];
		num[0] = arg0;
		num[1] = arg1;
		num[2] = arg2;
	}

	/// <summary>
	/// 当たり外れの確認.
	/// </summary>
	/// <param name="arg">答えの提出.</param>
	/// <returns></returns>
	public int checkHitBlow(int[] arg)
	{
		// Each matching number adds 10 in the same position and 1 otherwise. Candidate 1,2,3
		// against guess 3,2,5 gives 10 for the 2 and 1 for the 3, so 11.
		int tmp = 0;
		for(int i = 0; i < attack_num; i++ ){
			for(int j = 0; j < attack_num; j++ ){
				if( arg[i] == num[j] ){
					if( i == j ){
						tmp += 10; //Hit
					} else {
						tmp++; //Blow
					}
				}
			}
		}
		hitblow = tmp;
		return tmp;
	}
	/// <summary>
	/// 当たり外れの取得.
	/// </summary>
	/// <returns></returns>
	public int getHitBlow()
	{
		return hitblow;
	}

	/// <summary>
	/// Int型へ変換.
	/// </summary>
	/// <returns></returns>
	public int[] toIntArray()
	{
		return num;
	}
}

/// <summary>
/// 組の集合.
/// </summary>
class SetOfSuite
{
	/// <summary>
	/// Array size for scores 0 to 30; each score is used as its own index.
	/// </summary>
	private const int SUITE_MAX = 31;
	
	private Suite[] suite;

	private int[] numOfClassifiedSuite; //当たり外れごとの仮定総数.

	public SetOfSuite(Suite[] suite)
	{
		this.suite = suite;
		numOfClassifiedSuite = new int[SUITE_MAX];
	}

	/// <summary>
	/// 期待値の算出.
	/// </summary>
	/// <param name="arg"></param>
	/// <returns></returns>
	public double checkHitBlow(int[] arg)
	{
		numOfClassifiedSuite = new int[SUITE_MAX]; //ここで一度この配列を初期化する.			
		for(int i=0; i < suite.Length; i++) //結果候補の数だけループする
		{
			int hb = suite[i].checkHitBlow(arg); //計算して
			numOfClassifiedSuite[hb]++; //それぞれの当たり外れに数値を足し込む
		}
		// Sorting loses which score each count belongs to but leaves the sum in getExpectation
		// unchanged.
		System.Array.Sort(numOfClassifiedSuite); //ソートする
		return getExpectation(); //配列から期待値を求める
	}
	
	/// <summary>
	/// 期待値の算出.
	/// </summary>
	/// <returns></returns>
	public double getExpectation()
	{
		double sum_expectation = 0;
		for(int i=0; i<SUITE_MAX; i++) //当たり外れごとの人数を求める
		{
			if( numOfClassifiedSuite[i] == 0 ){ //一人もいなかった場合はスルー.
				continue;
			}
			// The sum of count² / total is the expected number of candidates left after the guess;
			// 6 candidates split 3, 2, 1 give (9 + 4 + 1) / 6 ≈ 2.33.
			sum_expectation += (double)numOfClassifiedSuite[i] * 
				(double)numOfClassifiedSuite[i] / suite.Length;
				//当たり外れごとの人数 * 当たり外れごとの人数 / 人の総数
		}
		return sum_expectation;
	}

	/// <summary>
	/// 可能性のある数字の集合.
	/// </summary>
	/// <param name="hb"></param>
	/// <returns></returns>
	public SetOfSuite getPossibleSet(int hb)
	{
		Suite[] tmp_suite = new Suite[suite.Length];
		int k = 0;
		for(int i=0; i < suite.Length; i++)
		{
			// Keeps candidates whose cached score from the last checkHitBlow equals hb.
			if( suite[i].getHitBlow() == hb ){
				tmp_suite[k] = suite[i];
				k++;
			}
		}
		Suite[] new_suite = new Suite[k];
		for(int i=0; i < k; i++){
			new_suite[i] = tmp_suite[i];
		}
		//削除した後の新たな集合
		return new SetOfSuite(new_suite);
	}

	/// <summary>
	/// 残っている組の総数.
	/// </summary>
	/// <returns></returns>
	public int getNumOfPossibleSuite()
	{
		return suite.Length;
	}

	/// <summary>
	/// 数値の組の取得.
	/// </summary>
	/// <returns></returns>
	public int[] getSuite()
	{
	    // Used when one candidate is left; it returns the first.
	    return suite[0].toIntArray();
	}
}
#endregion
