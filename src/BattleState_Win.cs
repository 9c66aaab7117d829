/*
 * Plays the victory sequence after a win. Log board and attack button input is locked,
 * end-of-battle skills resolve, and enemy numbers are revealed. After auto play is awaited, the
 * enemy field break and win animations run, and the result is sent once the player taps. Each step
 * waits on the one before it.
 */
using UnityEngine;
using System.Collections;

/**
 * バトルの勝利ステート.
 */
public class BattleState_Win : StateBase
{
	protected override IEnumerator stateAction()
	{
		Singleton<BattleManager>.Instance.IsOpenOKLogBoard = false;
		Singleton<BattleManager>.Instance.Menu_BattleMain.setButtonEnable(false, Menu_BattleMain.eBtn.LogBoard);
		Singleton<BattleManager>.Instance.Menu_BattleMain.checkButtonEnableAtkBtn(false);
		
		//	バトル終了時スキルの更新
		yield return StartCoroutine(
					BattleSkillManager.updateSkill(Param.Common.eSkillPhase.EndBattle, false));

		Singleton<BattleManager>.Instance.IsUpdateMainMenu = false;

		// Marks every enemy number as open so all of them are shown.
		for (int i = 0; i < Singleton<BattleManager>.Instance.IsOpenEnemyNumbers.Length; i++)
		{
			Singleton<BattleManager>.Instance.IsOpenEnemyNumbers[i] = true;
		}
		Singleton<BattleManager>.Instance.EnemyNumberSPText = string.Empty;

		Singleton<BattleManager>.Instance.Enemy.fixHitField();
	
		// オートでの演出時間待ち
		while (Singleton<BattleManager>.Instance.Menu_BattleMain.AutoMovingCount > 0)
		{
			yield return null;
		}
		Singleton<BattleManager>.Instance.updateLogs(true);

		Singleton<BattleManager>.Instance.Menu_BattleMain.IsResetupDisable = true;

		//	敵フィールド破壊演出
		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.playProd_BreakEnemy());


		//	勝利演出
		Singleton<BattleManager>.Instance.setActivePanel(9, true);
		GameObject prod_obj = Singleton<BattleManager>.Instance.getPanel(9);
		Vector3 touch_locator = prod_obj.transform.FindChild("touch").position;
		Sound.Instance.setBGMVolume(Sound.Instance.LastPlayingBGM, Sound.BGM_VOLUME_BATTLEEND_TO_RESULT);
		Sound.Instance.playSE(Sound.eSERoot.SE034);
		GameObject winProd = Singleton<BattleManager>.Instance.getPanel(9);
		winProd.animation.Play();
		while (winProd.animation.isPlaying)
		{
			yield return 0;
		}
		
		yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_BattleMain.showLogBoard());

		//	タッチ表示
		Singleton<StaticUI>.Instance.enableTouchIcon(touch_locator);
		
		// GetMouseButtonUp(0) is true only on the frame the primary button is released, so this
		// waits for one full tap before the result is sent.
		while (!Input.GetMouseButtonUp(0))
		{
			yield return null;
		}
		Singleton<StaticUI>.Instance.disableTouchIcon();
		
		
		//	ゲーム終了通信
		yield return StartCoroutine(Singleton<BattleManager>.Instance.sendResult());
	}

	
	protected override void endAction()
	{
	}
}
