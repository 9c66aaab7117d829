/*
 * Runs the number-selection screen: shows the panel, sets up the menu with the select time and a
 * set effect, and routes button clicks through onButton into act_. The main loop waits each frame
 * for a non-Idle act_, counting down outside the tutorial; OK leaves, Cancel and Random act on the
 * menu and wait again, and a timeout forces a random pick and leaves. The chosen numbers go into
 * the setup parameters before switching to OrderSelect, and endAction destroys the effect.
 */
using UnityEngine;
using System.Collections;
using Param.Common;
using Param.Matching;

/// <summary>
/// 戦闘シーン:ナンバーセレクト.
/// </summary>
public class BattleState_NumberSelect : StateBase
{
	/// <summary>
	/// アクション.
	/// </summary>
	private enum eAction
	{
		Idle		,	///何もしない.
		OK			,	///決定.
		Cancel		,	///番号に戻る.
		Random		,	///ランダム.
	}

	/// <summary>
	/// Sel時にエフェクト再生用.
	/// </summary>
	private Effect.Data setEffect_ = null;

	/// <summary>
	/// 選択した行動.
	/// </summary>
	private eAction act_;

	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		//チュートリアルかどうか
		bool is_tutorial = (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase2) ? true : false;

		// Host and guest seed differently from the same setup seed, e.g. seed 7 gives 7000 on the
		// host and 14000 on the guest.
		Random.seed = BattleManager.BattleSetupParam.seed * 1000 * ((BattleManager.BattleSetupParam.is_your_host) ? 1 : 2);

		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.NumberSelect, true);//3local

		//エフェクト読み込み
		setEffect_ = new Effect.Data( this.transform, "Prefabs/Effects/2D/FX_NumSet", 3);
		Singleton<BattleManager>.Instance.Menu_NumberSelect.setup( GP.Instance.BattleCommon.battle_number_select_time, setEffect_);
		Singleton<BattleManager>.Instance.Menu_NumberSelect.OnClick = new Libs.SelectCB(onButton);

		if(is_tutorial) {
			//カウントダウンしないようにする
			Singleton<BattleManager>.Instance.Menu_NumberSelect.setTime(-1);
		}

		//演出が被らないように、一瞬待つ
		yield return new WaitForSeconds(1.0f);

		// In the tutorial the navigation event must finish before tutorial mode starts and the
		// numbers are refreshed.
		if(is_tutorial) {
			Tutorial.TutorialManager.startMainPhase(Tutorial.eMainPhase.Phase2);
			Singleton<StaticUI>.Instance.NaviCharaManager.playTutorialEvent(7160);

			//待つ
			while(Singleton<StaticUI>.Instance.NaviCharaManager.IsPlyaing) {
				yield return null;
			}
			
			//チュートリアルオンにして、数字選択を開始
			if(is_tutorial) {
				Singleton<BattleManager>.Instance.Menu_NumberSelect.setTutorialMode();
				Singleton<BattleManager>.Instance.Menu_NumberSelect.updateNumbers();	//普段はスタート演出が終わって更新するが、チュートリアル時には演出を行わないので、ここで更新を行う
			}
		}

		// The start time is taken once, so Cancel and Random never restart the countdown.
		float start_time = Time.time;
		
		//ループ
		while(true) {

			bool is_timeup = false;
			
			//ボタンが押されるまでループ
			act_ = eAction.Idle;//何もしない
			float now_time = 0.0f;
			while(act_ == eAction.Idle) {
				
				//タイマー更新(チュートリアル中はカウントしない)
				if(!is_tutorial) {
					// Remaining time is the limit minus elapsed time; with a 30 s limit and 31 s
					// elapsed it is -1, so the loop stops as time up.
					now_time = GP.Instance.BattleCommon.battle_number_select_time - (Time.time - start_time);

					//時間オーバーだったら強制で、ランダムを選択させる
					if(now_time < 0) {
						is_timeup = true;//抜ける
						break;
					}

					Singleton<BattleManager>.Instance.Menu_NumberSelect.setTime( now_time);
				}
				
				yield return null;
			}

			//時間切れだったら強制抜ける
			if(is_timeup) {
				// A timeout fills the selection randomly and leaves without waiting for OK.
				Singleton<BattleManager>.Instance.Menu_NumberSelect.selectRandom();//ランダムを選択させる
				break;
			}

			//メインループを抜ける用のチェック
			bool is_break_mainloop = false;

			//ボタンによるアクション用
			switch(act_) {
			case eAction.OK:
				is_break_mainloop = true;//抜ける
				break;
			// Cancel and Random only change the menu; the outer loop then waits for the next
			// button.
			case eAction.Cancel:	//戻る
				Singleton<BattleManager>.Instance.Menu_NumberSelect.cancel();
				break;
			case eAction.Random:	//ランダム
				Singleton<BattleManager>.Instance.Menu_NumberSelect.selectRandom();
				break;
			}
			
			//メインルーチンを抜けるフラグがなっていたら、抜ける
			if(is_break_mainloop) {
				break;
			}
			
			yield return null;
		}

		Tutorial.TutorialManager.clearTutorialMenu();
		
		// Whatever SelectNumber holds, picked or random, becomes the player's numbers.
		BattleManager.BattleSetupParam.player_numbers = Singleton<BattleManager>.Instance.Menu_NumberSelect.SelectNumber;
		
		//終了
		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.NumberSelect, false);//3local
		
		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.OrderSelect);
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
		// The reference is cleared after destroying so nothing keeps pointing at the removed
		// effect.
		Effect.Destroy(setEffect_);
		setEffect_ = null;
	}

	/// <summary>
	/// メッセージ受け取り.
	/// </summary>
	/// <param name="msg">メッセージ.</param>
	public override void onRecvMessage(StateMessage msg)
	{
	}

	/// <summary>
	/// ボタン拾う.
	/// </summary>
	private void onButton(int select_id) {
		// Unmapped button ids leave act_ unchanged.
		switch((Menu_VSNumberSelect.eBtn)select_id) {
		case Menu_VSNumberSelect.eBtn.OK:
			act_ = eAction.OK;
			break;
		case Menu_VSNumberSelect.eBtn.Cancel:
			act_ = eAction.Cancel;
			break;
		case Menu_VSNumberSelect.eBtn.Random:
			act_ = eAction.Random;
			break;
		}
	}
}
