/*
 * Decides which side picks the attack order, plays the coin production and records whether the
 * player goes first, then prepares the battle. It shows a connecting overlay, syncs the start
 * packet in PvP, creates the controllers and loads skill effects before switching to NumberSelect.
 * Raids and tutorials force the pick to the player's side.
 */
using UnityEngine;
using System.Collections;
using Param.Common;

/// <summary>
/// 戦闘シーン:オーダーセレクト.
/// </summary>
public class BattleState_OrderSelect : StateBase
{
	/// <summary>
	/// アクション.
	/// </summary>
	private enum eAct
	{
		Idle	,	///アイドル.
		Select	,	///行動を選ぶ.
		MAX		,
	}

	/// <summary>
	/// アクション開始.
	/// </summary>
	/// <returns>コルーチン用.</returns>
	protected override IEnumerator stateAction()
	{
		yield return null;
		
		//どっちが選べるのか抽選
		Random.seed = BattleManager.BattleSetupParam.seed;
		// Random.Range(0, 100) gives 0 to 99, so the host picks when the draw is 51 or more;
		// is_your_select is true when the player's host status matches, e.g. a guest picks on a
		// draw of 30.
		bool is_host_select = (Random.Range(0, 100) > 50);
		bool is_your_select = (BattleManager.BattleSetupParam.is_your_host == is_host_select);

		//レイド戦の場合は先に抽選処理を行っているので、とりあえず合わせておく
		if(BattleManager.isRaid()) {
			is_host_select = true;
			is_your_select = true;
		}

		//チュートリアルの場合も先に抽選済。選択不要
		if(BattleManager.getTutorialSubStep() > 0) {	//正しくはStepだが、ステップだと数字選択引きがあるので、敵によるデフォルトフラグを0にするSubStepで見る
			is_host_select = true;
			is_your_select = true;
		}

		//デバッグで先攻・後攻を決めておきたい場合
		if(!BattleManager.isPvP()) {
			switch(GP.Debug_AttackOrder) {
			case BattleManager.eOrder.First:
				is_host_select = true;
				break;
			case BattleManager.eOrder.Later:
				is_host_select = false;
				break;
			}
		}

		//オーダーセレクト効果音
		Sound.Instance.playSE(Sound.eSERoot.SE010);

		BattleManager.BattleSetupParam.is_your_select_order = is_your_select;

		//--------------------------------------------
		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.OrderSelect, true);	//3local

		//イフェクト
		GameObject fxOrder = Instantiate(Resources.Load("Prefabs/Effects/3D/FX_coin_3D")) as GameObject;
		// The coin effect is attached to the menu root so the order-select menu can use it, and it
		// is destroyed once the production ends.
		SceneBase.bindMenuRoot(fxOrder);

		Singleton<BattleManager>.Instance.Menu_OrderSelect.setup(fxOrder);
		// The side that picks goes first: player_order becomes First when the player picks,
		// otherwise Later, set once the production finishes.
		if(is_your_select) {
			//プレイヤー先攻パターン
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_OrderSelect.playProd_Player());
			BattleManager.BattleSetupParam.player_order = BattleManager.eOrder.First;
		}
		else {
			//敵先攻パターン
			yield return StartCoroutine(Singleton<BattleManager>.Instance.Menu_OrderSelect.playProd_Enemy());
			BattleManager.BattleSetupParam.player_order = BattleManager.eOrder.Later;
		}

		//終了
		Destroy(fxOrder);

		//通信中表示
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
		// The overlay stays up across PvP sync, controller creation and skill-effect loading and
		// is hidden only after all of them finish.
		FadeSystem.Instance.setFadeConnectingText(1200000);	//戦闘の準備間にあって再通信している時のメッセージID

		//PvPの時は同期を図る
		if(BattleManager.isPvP()) {
			//相手にデータを送って、接続
			yield return StartCoroutine(Singleton<BattleManager>.Instance.syncroBattleStartPacket());
		}

		//コントローラー作成
		Singleton<BattleManager>.Instance.createCtrls();

		//スキルエフェクトロード
		yield return StartCoroutine(Singleton<BattleManager>.Instance.loadSkillEffects());

		//非表示
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		// The order-select panel stays active behind the overlay until preparation is done.
		Singleton<BattleManager>.Instance.setActivePanel((int)BattleManager.ePanel.OrderSelect, false);	//3local

		//ナンバーセレクトへ
		Singleton<BattleManager>.Instance.changeState(BattleManager.BattleState.NumberSelect);
	}

	/// <summary>
	/// アクション終了.
	/// </summary>
	protected override void endAction()
	{
	}

	/// <summary>
	/// メッセージ受け取り.
	/// </summary>
	/// <param name="msg">メッセージ.</param>
	public override void onRecvMessage(StateMessage msg)
	{
	}
}
