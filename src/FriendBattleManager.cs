/*
 * Sets up and tears down the friend-battle scene. Awake sizes the base for the panel and state
 * counts and registers FriendBattleState_Matching as the only state. setup creates the
 * MatchingSystem singleton and then enters Matching. end runs the base teardown and then destroys
 * MatchingSystem. Callers fill the static NowSetupParam before the scene starts, and the static
 * setupNPCFriendBattle fills BattleManager.BattleSetupParam without touching this scene.
 */
using UnityEngine;
using System.Collections;

// フレンドバトル用シーンマネージャ
public class FriendBattleManager : SceneManagerBase<FriendBattleManager>
{
	// ステート
	public enum eState
	{
		Matching = 0,	// 受付

		MAX,
	};

	// 対戦の種類
	public enum eMode
	{
		VS_NPC = 0,		// フレンドＮＰＣ戦
		VS_PvP,			// フレンドＰｖＰ戦
	};

	// パネル種類
	public enum ePanel
	{
		Matching = 0,	// 戦闘開始
		Back,			// 背景

		MAX,
	}

	// セットアップ用パラメータ
	public class SetupParam
	{
		public Param.User.UserFriend	friend;			// フレンド情報
		public eMode					Mode;			// 対戦の種類
	}
	/// <summary>
	/// Static, so it outlives scene changes; FriendState_Top assigns it before starting a friend
	/// battle.
	/// </summary>
	public static SetupParam NowSetupParam = null;




	// メニュー取得系-----------------------
	public Menu_Matching_Connecting Menu_Matching { get; private set; }







	// ↓Unity関数呼び出し----------------------------------------------------
	void Awake()
	{
		// 親のセットアップを呼ぶ
		setupBase( (int)ePanel.MAX, (int)eState.MAX );

		// ステート登録
		setStateType( (int)eState.Matching,	typeof(FriendBattleState_Matching) );
	}


	// 破棄
	public override void end()
	{
		base.end();

		// マッチングシステムを破棄しておく
		Singleton<MatchingSystem>.destroyInstance();
	}
	// ↑ここまでUnity関数呼び出し--------------------------------------------





	// ↓ウェイト系------------------------------------------------------------
	// セットアップ
	public IEnumerator setup()
	{
		// マッチングシステム作成
		Singleton<MatchingSystem>.createInstance();

		// MatchingSystem is created before this call, so it exists when the Matching state begins.
		changeState( (int)(eState.Matching) );
		yield break;
	}
	// ↑ここまでウェイト系----------------------------------------------------







	// パネルにコンポーネント追加
	protected override void attachPanelComponent( int panel, bool isActive, GameObject panelObj )
	{
		switch( panel )
		{
		// 汎用メニュー
		case (int)ePanel.Matching:
			// Only the Matching panel gets a component; Back and other panels fall through with
			// nothing attached.
			Menu_Matching = Libs.attachComponent<Menu_Matching_Connecting>(panelObj);
			break;
		}
	}




	public static void setupNPCFriendBattle(Param.User.UserFriend friend)
	{
		// ＮＰＣ戦をセットアップ
		BattleManager.BattleSetupParam = new BattleManager.SetupParam();
		BattleManager.BattleSetupParam.mode	= BattleManager.eMode.FriendBattleGhost;
		BattleManager.BattleSetupParam.player = GP.Instance.PlayerData;
		BattleManager.BattleSetupParam.enemy_user =
				friend.convertUser();
		// Indexing [0] requires the converted user to have at least one deck.
		BattleManager.BattleSetupParam.enemy_user.user_deck[0].user_deck_id = 0;
		// プレイヤーデッキは相手を見て参照先を変える
		BattleManager.BattleSetupParam.user_deck_type = 4;
		// 相手のステータスで相互かそうで無いかをチェックし、
		// 相互だった場合は、他箇所で２つの山のうちの１つを使うようにする
		bool is_mutual = (friend.status == (int)(Param.Common.eFriendStatus.Mutual));
		// A mutual friend gives false here, and any other status gives true.
		BattleManager.BattleSetupParam.is_last_friend_battle_oneside = ( is_mutual == false );
	}
}
