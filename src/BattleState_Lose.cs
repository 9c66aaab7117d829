/*
 * Handles a lost battle through a chain of routines started from stateAction, which itself only
 * yields forever. Start disables the attack button, waits for automatic moves, updates logs and
 * runs the EndBattle skill phase, then offers a continue only in Normal mode outside the tutorial.
 * On the continue dialog, OK with isBattleContinueOK sends the continue and revives through
 * continueBattle, OK without it opens the jewel purchase and shows the dialog again, and NG goes
 * to End. End reveals enemy numbers, plays the lose animation, shows the log board, waits for a
 * tap and sends the result; endAction hides the continue dialog.
 */
using UnityEngine;
using System.Collections;
using STRUCT;
using Param.User;

/// <summary>
/// 戦闘シーン:負け処理.
/// </summary>
public class BattleState_Lose : StateBase
{
	/// <summary>
	/// ステートルーチン.
	/// </summary>
	private enum eRoutine
	{
		Start			,	/// 開始.
		WaitContinue	,	/// コンティニュー入力待ち.
		SendingContinue	,	/// コンティニュー送信中.
		Revive			,	/// 復活演出.
		End				,	/// 終了.
	}

	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		runRoutine(eRoutine.Start.ToString());
		
		// The loop never ends; it keeps the coroutine alive while the routines run, and leaving
		// this state happens elsewhere.
		while(true) {
			yield return null;
		}
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
		if(Singleton<BattleManager>.Instance != null) {
			Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.ContinueDialog, false);//2local
		}
	}

	/// <summary>
	/// ルーチン: 開始.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_Start() {
		Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAtkBtn(false);

		// Waits until no automatic moves remain on the main menu.
		while(Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount  > 0) {
			yield return null;
		}

		Singleton<BattleManager>.Instance.updateLogs(true);

		//戦闘終了時スキル.
		yield return StartCoroutine(BattleSkillManager.updateSkill(Param.Common.eSkillPhase.EndBattle));

		//結果画面に飛ぶので更新はしない。
		Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;
		Singleton<BattleManager>.Instance.Menu_BattleMain.IsResetupDisable = true;	//HPが変わって死ぬほど時間かかる可能性があるので消しておく

		// Any non-zero tutorial sub-step goes straight to End without a continue offer.
		if(BattleManager.getTutorialSubStep() == 0) {
			//コンティニュー可能なモードなら、コンティニュー入力待ち
			if(BattleManager.BattleSetupParam.mode == BattleManager.eMode.Normal) {
				runRoutine(eRoutine.WaitContinue.ToString());
			}
			else {
				runRoutine(eRoutine.End.ToString());
			}
		}
		else {
			runRoutine(eRoutine.End.ToString());
		}
	}

	/// <summary>
	/// ルーチン: コンティニュー入力待ち.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_WaitContinue() {

		User player = GP.Instance.PlayerData;

		//ダイアログ表示
		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.ContinueDialog, true);//3local

		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_Continue.openPage(Menu_BattleContinue.ePage.Page1, player));

		// Only OK and NG start another routine; the dialog is hidden after either.
		switch(Singleton<BattleManager>.Instance.Menu_Continue.DialogAction) {
		case Menu_BattleContinue.eAction.OK:
			if(GP.Instance.isBattleContinueOK()) {
				runRoutine(eRoutine.SendingContinue.ToString());
			}
			else {
				//コインが足りないので、コイン購入
				Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.ContinueDialog, false);	//3local
				// After the purchase flow WaitContinue starts again to reopen the dialog, and
				// yield break skips the final hide since the dialog is already off.
				yield return StartCoroutine(Singleton<Main>.Instance.playBuyJewel(true));
				runRoutine(eRoutine.WaitContinue.ToString());
				yield break;
			}
			break;
		case Menu_BattleContinue.eAction.NG:
			runRoutine(eRoutine.End.ToString());
			break;
		}

		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.ContinueDialog, false);//3local
	}

	/// <summary>
	/// コンティニュー送信中.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_SendingContinue() {

		yield return StartCoroutine(NetworkUtility.sendQuestContinue(true));

		runRoutine(eRoutine.Revive.ToString());
	}

	/// <summary>
	/// ルーチン: 復活演出.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_Revive() {
		// No routine follows continueBattle here.
		yield return StartCoroutine(Singleton<BattleManager>.Instance.continueBattle());
	}

	/// <summary>
	/// 終了.
	/// </summary>
	/// <returns></returns>
	private IEnumerator routine_End() {
		Singleton<BattleManager>.Instance.IsOpenOKLogBoard = false;
		
		//要らないのでボタン見えないよしとこ
		Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.LogBoard);

		// In raids the open reservation is skipped, yet fixHitField still runs below.
		if(!BattleManager.isRaid()) {
			//敵数字を全て開ける予約をする
			for(int i=0; i<Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; ++i) {
				Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = true;
			}
		}

		//敵のSP回復予告を消去しておく
		Singleton<BattleManager>.Instance.EnemyNumberSPText = string.Empty;

		//敵数字を全て開ける
		Singleton<BattleManager>.Instance.Enemy.fixHitField();

		Sound.Instance.setBGMVolume(Sound.Instance.LastPlayingBGM, Sound.BGM_VOLUME_BATTLEEND_TO_RESULT);
		Sound.Instance.playSE(Sound.eSERoot.SE035);

		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.Lose, true);	//Lose演出

		//負け演出
		GameObject lose_prod = Singleton<BattleManager>.Instance.getPanel((int)BattleManager.ePanel.Lose);
		lose_prod.animation.Play();

		//タッチ位置取得
		Vector3 touch_locator = lose_prod.transform.FindChild("touch").position;

		//終了
		while(lose_prod.animation.isPlaying) {
			// Polls each frame until the lose animation stops.
			yield return 0;
		}

		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.showLogBoard());

		Singleton<StaticUI>.Instance.enableTouchIcon(touch_locator);

		//押されるまで待つ
		while(!Input.GetMouseButtonUp(0)) {
			yield return null;
		}

		Singleton<StaticUI>.Instance.disableTouchIcon();

		// Sending the result is the last step of this state.
		yield return StartCoroutine(Singleton<BattleManager>.Instance.sendResult());
	}
}
