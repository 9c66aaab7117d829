/*
 * A debug scene for starting a quest battle. load collects quest NPCs for ids TEST_QUEST_OFFSET to
 * TEST_QUEST_OFFSET+9, and OnGUI lists them as buttons inside a scroll view. A button press sets
 * act_ to OK and records the NPC's quest id. execute waits for that choice, fills
 * BattleManager.BattleSetupParam for a VS_Quest battle, clears local save data and starts the
 * Battle scene.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

//=========================================================================================
//===
//=== Scene_BattleTest(バトルテスト用シーンスクリプト) 
//===
//=========================================================================================
public class Scene_BattleTest : SceneBase
{
	/// <summary>
	/// Ids 10000000 through 10000009 are tried; ids with no NPC are skipped.
	/// </summary>
	private	const	int				TEST_QUEST_OFFSET	= 10000000;
	/// <summary>
	/// Buttons are 40 px tall and spaced 45 px apart, which leaves a 5 px gap between them.
	/// </summary>
	private	const	float			BUTTON_SIZE			= 40.0f;
	private	const	float			BUTTON_OFFSET		= 45.0f;
	
	private	int						last_select_quest_	= 0;
	
	// 選択肢
	private enum eAct
	{
		Idle = 0,
		OK,
		NG,
	}
	private	eAct					act_				= eAct.Idle;
	
	// デバッグメニュー
	private	List<Param.Quest.QuestNPC>	npcs_			= null;
	private	Vector2					scroll_pos_			= Vector2.zero;
	
	/// <summary>
	/// ロード
	/// </summary>
	protected override System.Collections.IEnumerator load()
	{
		act_ = eAct.Idle;
		
		// メモリの確保
		npcs_ = new List<Param.Quest.QuestNPC>();	// デバッグメニュー
		
		// 対戦相手取得
		for( int i=Scene_BattleTest.TEST_QUEST_OFFSET; i<Scene_BattleTest.TEST_QUEST_OFFSET+10; i++ )
		{
			Param.Quest.QuestNPC npc = null;
			if( GP.Instance.getQuestNPC( i, out npc ) )
			{
				// デバッグメニュー
				npcs_.Add( npc );
			}
		}

		// 初期化
		scroll_pos_ = Vector2.zero;
		
		yield break;
	}
	
	/// <summary>
	/// 終了.
	/// </summary>
	protected override System.Collections.IEnumerator end()
	{
		yield break;
	}
	
	/// <summary>
	/// 初期化.
	/// </summary>
	protected override void start()
	{
	}
	
	private void OnGUI()
	{
		// The menu is drawn only while idle, so it disappears once a choice is made.
		if( act_ == eAct.Idle )
		{
			// デバッグメニュー
			if( npcs_ == null )
			{
				return;
			}
			// Trace: y starts at 30, the labels sit at 40 and 50, and the buttons sit at 95, 140
			// and so on.
			Rect rc = new Rect( 5.0f, 30.0f, 500.0f, 1000.0f );
			scroll_pos_ = GUI.BeginScrollView( rc, scroll_pos_, new Rect( 0.0f, 0.0f, 2000.0f, 2000.0f ), GUIStyle.none, GUIStyle.none );

			rc.y += 10.0f;
			GUI.Label( rc, "■バトルテスト■" );
			
			rc.y += 10.0f;
			GUI.Label( rc, "対戦相手の選択" );
			
			rc.height	= Scene_BattleTest.BUTTON_SIZE;
			rc.width	= 500.0f;
			for( int i=0; i<npcs_.Count; i++ )
			{
				Param.Quest.QuestNPC npc = npcs_[ i ];
				
				rc.y += Scene_BattleTest.BUTTON_OFFSET;
				if( GUI.Button( rc, MessageSystem.Instance.getMessage( npc.chara_name_id ).drawMsgData ) )
				{
					act_				= eAct.OK;
					last_select_quest_	= npc.quest_id;
					// Breaking out skips the rest of the buttons for this frame, but EndScrollView
					// is still reached.
					break;
				}
			}
			
			GUI.EndScrollView();
		}
	}

	/// <summary>
	/// 実行.
	/// </summary>
	protected override IEnumerator execute()
	{
		// 次シーンに遷移
		while( act_ == eAct.Idle )
		{
			yield return null;
		}
		
		switch( act_ )
		{
			case eAct.OK:
				// バトルセットアップパラメータの生成
				BattleManager.BattleSetupParam.loadQuestData( last_select_quest_, -1 );
				// After loadQuestData, quest_data is replaced by a new QuestData that carries only
				// the selected quest id.
				BattleManager.BattleSetupParam.quest_data = new Param.Quest.QuestData();
				BattleManager.BattleSetupParam.quest_data.quest_id = last_select_quest_;
				BattleManager.BattleSetupParam.mode = BattleManager.eMode.VS_Quest;
				// A quest battle is fought with the quest deck, as QuestManager sets it.
				BattleManager.BattleSetupParam.user_deck_type = 1;
				// The battle background is area map texture 1.
				BattleManager.BattleSetupParam.BG = ResourceManager.loadTexture( ResourcesPath.Textures.AreaMapTex( 1 ) );
				// ローカルセーブデータをクリア
				GP.Instance.clearLocalSaveData();
				GP.Instance.localSave();
				// バトル呼び出し
				SceneBase.startNextScene( SceneBase.eScene.Battle, SceneBase.eFadeType.All );
				break;
			
			case eAct.NG:
				SceneBase.startNextScene( SceneBase.eScene.Title, SceneBase.eFadeType.All );
				break;
		}
		
		yield break;
	}
}
