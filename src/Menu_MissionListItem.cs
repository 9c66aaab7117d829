/*
 * Fills one mission row of the mission list from a mission's master data, the player's state for
 * it and the player's record counters. The caller creates the row object and then calls setup
 * once, which finds each labelled child under the root and writes its text. Several texts come
 * from GP.getMsg right after UserCtrlCodeStore slots 0–2 are written. Those writes therefore stay
 * paired with the lookup that follows them. A later lookup can otherwise pick up slot values left
 * from an earlier step. The counters shown are clamped to the mission target, or recomputed from
 * cleared area points for area missions.
 */
using System;
using UnityEngine;
using Param;
using Mission = Param.Mission;
using Common = Param.Common;

public class Menu_MissionListItem
{
	public Transform Root;
	public Mission.MissionData  MissionData ;
	public Mission.UserMissionData  UserMissionData ;
	public Mission.UserRecord  UserRecord ;
	/// <summary>
	/// Progress shown in the state label: the record counter chosen by mission type, capped at
	/// MissionDrawTarget.
	/// </summary>
	public int MissionDrawValues;
	/// <summary>
	/// The mission's mission_value. It is the goal count for counter missions and the area id
	/// passed to getAreaData for area missions.
	/// </summary>
	public int MissionDrawTarget;
	
	public Menu_MissionListItem() : base()
	{
	}
	
	void Start()
	{
	}

	void Update()
	{
	}
	
	/// <summary>
	/// Returns with nothing assigned when root is null. Each child label is optional, and missing
	/// ones are skipped. MissionData, UserMissionData and UserRecord are read without null checks,
	/// so all three must be set.
	/// </summary>
	public void setup( GameObject root, Mission.MissionData mission_data, Mission.UserMissionData user_mission_data, Mission.UserRecord user_record )
	{
		if ( root == null ) { return; } 
		Root = root.transform;
		MissionData = mission_data;
		UserMissionData = user_mission_data;
		UserRecord = user_record;
		MissionDrawValues = MissionData.mission_value;
		// The target must be in place before getContentMsg runs below, because that method reads
		// MissionDrawTarget. The progress value starts at 0 until the counter is read.
		MissionDrawTarget = MissionDrawValues;
		MissionDrawValues = 0;

		// ミッション番号
		UILabel num_label = Libs.getChildComponent<UILabel>(Root,"text/num");
		if ( num_label != null )
		{
			// Zero-pads the draw id to three digits by replacing placeholder letters. For example,
			// 7 gives "00c" and then "007", 42 gives "0bc" and then "042", and 123 replaces all of
			// "abc".
			string val = "abc";
			string num = MissionData.mission_draw_id.ToString();
			if( MissionData.mission_draw_id >= 100 )
			{
				val = val.Replace( "abc", num );
			}
			else if( MissionData.mission_draw_id >= 10 )
			{
				val = val.Replace( "a", "0" );
				val = val.Replace( "bc", num );			
			}
			else
			{
				val = val.Replace( "ab", "00" );
				val = val.Replace(  "c", num );
			}
			num_label.text = GP.getMsg(2501008) + val;
		}

		// 説明文（詳細）
		UILabel content_label = Libs.getChildComponent<UILabel>(Root,"text/content");
		if ( content_label != null )
		{
			content_label.text = getContentMsg();
		}

		// 報酬
		UILabel remuneration_label = Libs.getChildComponent<UILabel>(Root,"text/housyu");
		if ( remuneration_label != null )
		{
			remuneration_label.text = GP.getMsg(2501006);
		}
		
		// 達成
		UILabel tassei_label = Libs.getChildComponent<UILabel>(Root,"text/tassei");
		if ( tassei_label != null )
		{
			tassei_label.text = GP.getMsg(2501007);
		}
		
		// 現在の進行状態
		UILabel state_label = Libs.getChildComponent<UILabel>(Root,"text/state");
		if ( state_label != null )
		{
			int data_count = 0;
			
			// Picks the record counter for the mission type. AreaPointRelease only logs a warning
			// here, and AreaPointClear has no case, so both leave data_count at 0; the next switch
			// fills in their values. Any type not listed also stays 0.
			switch ( (Param.Common.eMissionType)MissionData.mission_type )
			{
				case Common.eMissionType.TutorialEnd :                 data_count = UserRecord.is_tutorial_clear; break; // チュートリアルクリア
				case Common.eMissionType.QuestBattlePlay :             data_count = UserRecord.quest_count; break; // クエストバトル回数
				case Common.eMissionType.ColiseumBattlePlay :          data_count = UserRecord.coliseum_count; break; // コロシアムバトル回数
				case Common.eMissionType.SpecialAndEventColiseumPlay : data_count = UserRecord.coliseum_special_count; break; // スペシャルバトル回数
				case Common.eMissionType.FreeBattlePlay :              data_count = UserRecord.free_battle_count; break; // フリーバトル回数
				case Common.eMissionType.FriendAIBattlePlay :          data_count = UserRecord.friend_battle_count; break; // フレンドAIバトル回数
				case Common.eMissionType.FriendBattlePlay :            data_count = UserRecord.friend_battle_count2; break; // フレンド間バトル回数
				case Common.eMissionType.SumonCount :                  data_count = UserRecord.gacha_count; break; // 召喚回数
				case Common.eMissionType.PowerUpCardCount :            data_count = UserRecord.grow_user_card_max_count; break; // パワーアップしたカードのMAX回数
				case Common.eMissionType.PowerUpMaxCardCount :         data_count = UserRecord.grow_user_card_max_limit_level_count; break; // パワーアップしたカードが限界突破MAX回数			
				case Common.eMissionType.LimitMaxCardCount :           data_count = UserRecord.level_over_limit_user_card_max_count; break; // 限界突破したカードがMAX回数
				case Common.eMissionType.ReturnCardCount :             data_count = UserRecord.sell_count; break; // カードを返却した回数
				case Common.eMissionType.SkillInitiationCount :        data_count = UserRecord.skill_succession_count; break; // スキル継承回数
				case Common.eMissionType.CardListCompleteCount :       data_count = UserRecord.collect_card_cnt; break; // カード図鑑コンプリート個数
				case Common.eMissionType.AreaPointRelease :			   Debug.LogWarning("エリア解放ミッションは存在しません"); break;
			}
			MissionDrawValues = data_count;
			// For example, a quest_count of 15 against a target of 10 shows 10, so progress never
			// reads past the goal.
			if ( MissionDrawValues > MissionDrawTarget )
	        {
	        	// 進捗回数が達成回数を越えている場合は達成回数までとしておく
	        	MissionDrawValues = MissionDrawTarget;
	        }			
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, MissionDrawValues );
			UserCtrlCodeStore.Instance.setUserCtrlCode( 1, MissionDrawTarget );
			
			switch ( (Param.Common.eMissionType)MissionData.mission_type )
			{
			// For the tutorial mission the goal slot is forced to 1, whatever mission_value holds.
			case Common.eMissionType.TutorialEnd :                 
				UserCtrlCodeStore.Instance.setUserCtrlCode( 1, 1 ); 
				break;
				
			case Common.eMissionType.AreaPointRelease :
			case Common.eMissionType.AreaPointClear :
				int areaPointRelease_max = 1;
				int areaPointRelease_progress = 0;
				Param.Quest.AreaData areaData = null;
				// When the area is found, progress is the number of its points that ACSaveDataUtil
				// reports as cleared and the goal is the point count. For example, 3 cleared
				// points out of 8 gives slots 0 and 1 the values 3 and 8. When it is not found,
				// the area name slot gets "AreaNone" plus the id and progress reads 0 of 1.
				GP.Instance.getAreaData( MissionDrawTarget, out areaData );
				if( areaData != null )
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode( 2, GP.getMsg(areaData.area_name_id) );
					System.Collections.Generic.List<int> areaPointAll = GP.Instance.getAreaPointAll( areaData.area_id );
					
					// エリア内の全ポイントをチェック
					areaPointRelease_max = areaPointAll.Count;
					foreach( int areaPointId in areaPointAll )
					{
						bool isClear = ACSaveDataUtil.isClearPoint( areaData.area_id, areaPointId );
						if( isClear != false )
						{
							// ポイントをクリアしていいたら解放ミッション進捗+1
							areaPointRelease_progress++;
						}
					}
				}
				else
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode( 2, "AreaNone"+MissionDrawTarget );
				}
				
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, areaPointRelease_progress ); 
				UserCtrlCodeStore.Instance.setUserCtrlCode( 1, areaPointRelease_max ); 
				break;
			}
			
			int state_label_id = 2501999;
			// The state message id is 2501999 plus the raw mission type, so each type selects its
			// own text.
			state_label.text = GP.getMsg(state_label_id + MissionData.mission_type);
		}

		// ボタン
		UILabel button_label = Libs.getChildComponent<UILabel>(Root,"BNT_remuneration/Label");
		if ( button_label != null )
		{
			// Rewrites slots 0 and 1 before the button text lookup. Both get the same number,
			// since MissionDrawTarget was copied from mission_value.
			UserCtrlCodeStore.Instance.setUserCtrlCode( 0, MissionData.mission_value);
			UserCtrlCodeStore.Instance.setUserCtrlCode( 1, MissionDrawTarget);
			button_label.text = GP.getMsg(2501005);
		}
		
		// 状態によって表示を変更
		switch ( UserMissionData.mission_clear_state )
		{
			case 2:
				UIButton buttonNL = Libs.getChildComponent<UIButton>(Root,"BNT_remuneration");
				if ( buttonNL != null )
				{
					buttonNL.isEnabled = false;
				}
				break;
				
			case 1:
				break;
				
			case 0:
				UISprite finish = Libs.getChildComponent<UISprite>(Root,"icon_finished");
				if ( finish != null ) { finish.enabled = false; }
				UIButton buttonD = Libs.getChildComponent<UIButton>(Root,"BNT_remuneration");
				if ( buttonD != null ) { buttonD.isEnabled = false; }
				break;
		}
		
		// 報酬アイテム
		string item_name = string.Empty;
		foreach( Mission.MissionBonusData bonus_data in mission_data.mission_bonus )
		{
			// A present_type of 1 is a card and is named from card data; a bonus whose card is not
			// found adds nothing. Other types name the resource kind from 2401000 plus the item
			// type. They then put present_value in slot 0 before the 2410000-based lookup.
			if ( bonus_data.present_type == 1 )
			{
				Param.Card.CardData card;
				GP.Instance.getCardData( bonus_data.present_value, out card );
				if ( card != null )
				{
					item_name += " " + GP.getMsg(card.name_msg_id);
				}
			}
			else
			{
				Present_Item.eResourceType item_type = Present_Item.ItemBase.calcItemType( bonus_data.present_type, bonus_data.present_value );
				item_name += " " + GP.getMsg(2401000 + (int)item_type);
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, bonus_data.present_value);
				item_name += " " + GP.getMsg(2410000+(int)item_type);
			}
		}
		// Removes the leading space that every appended name starts with. This needs at least one
		// name to have been appended, because Remove(0,1) on an empty string throws.
		item_name = item_name.Remove(0,1);
		
		UILabel item = Libs.getChildComponent<UILabel>(Root,"text/item");
		if ( item != null )
		{
			item.text = item_name;
		}
	}
	
	/// 説明文（詳細）
	private string getContentMsg()
	{
		// Builds the detail text whose message id is 2499999 plus the mission type. Slot 0 is set
		// first: to the area name, or "AreaNone" plus the id, for area missions; to the target for
		// counter missions and unknown types. Tutorial missions set no slot.
		string msg;
		
		int msg_index = 2499999;
		int msg_id = msg_index + MissionData.mission_type;
		switch ( (Param.Common.eMissionType)MissionData.mission_type )
		{
			case Common.eMissionType.TutorialEnd :
				break;
			
			case Common.eMissionType.AreaPointRelease :
			case Common.eMissionType.AreaPointClear :
				Param.Quest.AreaData areaData = null;
				GP.Instance.getAreaData( MissionDrawTarget, out areaData );
				if( areaData != null )
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, GP.getMsg(areaData.area_name_id) );
				}
				else
				{
					UserCtrlCodeStore.Instance.setUserCtrlCode( 0, "AreaNone"+MissionDrawTarget );
				}
				break;
				
			case Common.eMissionType.QuestBattlePlay :             
			case Common.eMissionType.ColiseumBattlePlay :          
			case Common.eMissionType.SpecialAndEventColiseumPlay : 
			case Common.eMissionType.FreeBattlePlay :              
			case Common.eMissionType.FriendAIBattlePlay :          
			case Common.eMissionType.FriendBattlePlay :            
			case Common.eMissionType.SumonCount :                  
			case Common.eMissionType.PowerUpCardCount :            
			case Common.eMissionType.PowerUpMaxCardCount :         
			case Common.eMissionType.LimitMaxCardCount :           
			case Common.eMissionType.ReturnCardCount :             
			case Common.eMissionType.SkillInitiationCount :        
			case Common.eMissionType.CardListCompleteCount :       
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, MissionDrawTarget ); 
				break;
				
			default:
				Debug.LogWarning("MissionType Unknown:"+MissionData.mission_type);
				UserCtrlCodeStore.Instance.setUserCtrlCode( 0, MissionDrawTarget ); 
				break;
		}
		
		// Types of 17 or more fall back to message id 0. For example, type 17 gives 2500016, which
		// is at least 2499999 + 17, so it becomes 0.
		if( msg_id >= (msg_index+17) )
		{
			msg_id = 0;
		}
		
		msg = GP.getMsg( msg_id );
		return msg;
	}
}
