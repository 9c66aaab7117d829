/*
 * Static helpers over two stores of game progress. Area, point and quest records and the user
 * record live in the keyed blocks of GP.AC; an area's key is the AREA key offset plus its area id,
 * and the user record is read at key 0. The setters change the fetched blocks in place and do not
 * save anything themselves. Battle resume data, product-area ids and raidboss ids live in
 * GP.Instance.localSaveData, and the methods that write these fields call localSave right after
 * writing. parce fills an ACSaveData from a JSON reply by decoding, decompressing and loading each
 * entry. calcHash and calcNowHash turn a block into an MD5 string of its serialized bytes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections.Generic;


/**
 * ACSaveData操作用ユーティリティクラス
 */
public class ACSaveDataUtil
{
	/** ACsaveデータ暗号化に使う文字列 */
	public const string AC_SAVE_DATA_PASS = "YOUR_AC_SAVE_DATA_PASS";


	/**
	 * セットアップ
	 */
	public static void setup()
	{
	}



	public static void saveHeader()
	{
	}


	/**
	 * 最後にプレイしたエリアを保存
	 * 
	 * @param	area_id	 		エリアID
	 */
	public static void savePlayArea( int area_id, string bg_name )
	{
		// The user record is fetched at key 0 and both fields are set on it in place. Unlike the
		// local-save methods further down, nothing is written out here.
		ACSaveData.User data = GP.AC.getData<ACSaveData.User>( 0 );
		data.last_play_area_id = area_id;
		data.area_bg_name = bg_name;
	}

	/**
	 * 最後にプレイしたエリアを取得
	 * 
	 * @return 最後にプレイしたエリアID
	 */
	public static int getLastPlayArea()
	{
		return GP.AC.getData<ACSaveData.User>( 0 ).last_play_area_id;
	}

	/**
	 * エリアの背景を取得
	 * @return エリアの背景名
	 */
	public static string getLastPlayBGName()
	{
		return GP.AC.getData<ACSaveData.User>( 0 ).area_bg_name;
	}
		
	/**
	 * 製品版で開いたエリアか
	 */
	public static bool isAlreadyOpenProductArea( int area_id )
	{
		// A null list means no area was ever opened, so this answers false instead of calling
		// Contains on null.
		if( GP.Instance.localSaveData.open_product_areas == null ){
			return false;
		}

		return GP.Instance.localSaveData.open_product_areas.Contains( area_id );
	}

	/**
	 * 製品版で開いたエリアを追加
	 */
	public static void addOpenProductArea( int area_id )
	{
		// The list is created lazily, so the first add works even when the loaded data has no
		// list.
		if( GP.Instance.localSaveData.open_product_areas == null ){
			GP.Instance.localSaveData.open_product_areas = new List<int>();
		}

		// This check keeps the list free of duplicates, so adding the same area twice stores it
		// once.
		if( isAlreadyOpenProductArea( area_id ) == false ){
			GP.Instance.localSaveData.open_product_areas.Add( area_id );
		}
	}

	/**
	 * 製品版で開いたエリアを削除
	 */
	public static void removeOpenProductArea( int area_id )
	{
		// With no list there is nothing to remove, so this does nothing.
		if( GP.Instance.localSaveData.open_product_areas == null ){
			return;
		}
		GP.Instance.localSaveData.open_product_areas.Remove( area_id );
	}


	// バトルのセーブ系------------------------------

	/**
	 * バトルデータが存在しているか
	 * @return					存在していたらtrue
	 */
	public static bool isExistsQuestSaveData()
	{
		// Saved battle data counts as usable only when the master data it points at can still be
		// found. Each mode checks different data.
		if( GP.Instance.localSaveData.quest_save != null ){
			int quest_id = GP.Instance.localSaveData.quest_save.quest_id;
			BattleManager.eMode mode = (BattleManager.eMode)GP.Instance.localSaveData.quest_save.mode;

			switch ( mode )
			{
				// A normal quest needs both its quest data and its NPC data to exist under the
				// saved quest id.
				case BattleManager.eMode.VS_Quest:
					Param.Quest.QuestData quest_data = null;
					Param.Quest.QuestNPC quest_npc = null;
					if( GP.Instance.getQuestData(quest_id, out quest_data) == true ){
						if( GP.Instance.getQuestNPC(quest_id, out quest_npc) == true ){
							return true;
						}
					}
					break;

				// A raidboss quest looks up the raidboss data and the quest NPC with the same
				// saved id.
				case BattleManager.eMode.Raidboss_Quest:
					Param.RaidBoss.RaidBossData raidBossData = null;
					if( GP.Instance.getRaidBossData( quest_id, out raidBossData ) == true ){
						if( GP.Instance.getQuestNPC(quest_id, out quest_npc) == true ){
							return true;
						}
					}
					break;

				// Versus and ghost modes need no master data lookup; only a saved enemy is
				// required.
				case BattleManager.eMode.FreeBattlePvP:
				case BattleManager.eMode.FreeBattleGhost:
				case BattleManager.eMode.ColiseumPvP:
				case BattleManager.eMode.ColiseumGhost:
					if( GP.Instance.localSaveData.quest_save.enemy != null ){
						return true;
					}
					break;
			}
			// This is reached by any mode not listed above, or when a lookup fails. The mode is
			// logged and the save is treated as absent.
			Debug.Log( "!!! ---> " + mode );

			return false;
		}
		return false;
	}

	/**
	 * バトルデータをセーブ
	 * @param		save			バトルデータ
	 */
	public static void saveQuest( BattleManager.QuestSaveData save )
	{
		GP.Instance.localSaveData.quest_save = save;
		// Writing the field alone does not persist it; localSave stores the whole local save data.
		GP.Instance.localSave();
	}

	/**
	 * バトルデータ(最初から所持してるカードだけのデータをセーブ
	 * @param		save			バトルデータ
	 */
	public static void saveStartQuest( BattleManager.QuestFirstSaveData save = null )
	{
		// Calling this without an argument stores null, which removes the first-battle save.
		GP.Instance.localSaveData.first_quest_save = save;
		GP.Instance.localSave();
	}

	/**
	 * バトルデータのロード
	 */
	public static BattleManager.QuestSaveData getQuestSaveData()
	{
		return GP.Instance.localSaveData.quest_save;
	}


	// ここからACで使うセーブデータ---------------------

	/// 保存エリアIDを指定してエリアセーブデータを削除
	public static void clearArea( int area_id )
	{
		// Area keys are the AREA offset plus the area id. For example, area 5 maps to offset + 5,
		// so each area has its own block.
		long save_key = (long)ACSaveData.eKeyOffset.AREA + (long)area_id;
		GP.AC.clearData( save_key );
	}

	/**
	 * エリアの状態を更新
	 * @param area_id    エリアID
	 * @param state      状態(ACSaveData.Area.eAreaState)
	 */
	public static void setAreaState( int area_id, ACSaveData.Area.eAreaState state )
	{
		// UNKNOWN is not stored as a state. The whole area block is cleared instead.
		if( state == ACSaveData.Area.eAreaState.UNKNOWN ){
			clearArea( area_id );
		}else{
			long save_key = (long)ACSaveData.eKeyOffset.AREA + (long)area_id;
			ACSaveData.Area data = GP.AC.getData<ACSaveData.Area>( save_key );
			data.area_state = (int)state;
		}
	}


	/// エリアをクリアしているか
	public static bool isClearArea( int area_id )
	{
		ACSaveData.Area area = getArea( area_id );
		// An area counts as cleared only when its state is UNLOCK_HIDDEN. Any other stored state
		// returns false.
		return area.area_state == (int)ACSaveData.Area.eAreaState.UNLOCK_HIDDEN;
	}
	/**
	 * エリアのセーブデータが存在しているか
	 * @param	area_id		エリアID
	 * @return				存在していたらtrue
	 */
	public static bool isExistsArea( int area_id )
	{
		return GP.AC.isExistsData( (long)ACSaveData.eKeyOffset.AREA + area_id );
	}

	/**
	 * 指定したエリアのセーブデータを取得
	 * @param	area_id		エリアID
	 * @return				エリアセーブデータ
	 */
	public static ACSaveData.Area getArea( int area_id )
	{
		return GP.AC.getData<ACSaveData.Area>( (long)ACSaveData.eKeyOffset.AREA + area_id );
	}

	/**
	 * 全てのエリアセーブデータを取得
	 * @return			全てのエリアセーブデータ
	 */
	public static List<ACSaveData.Area> getAreas()
	{
		List<ACSaveData.Area> area_list = new List<ACSaveData.Area>();

		ACSaveData acSaveData = GP.AC;
		foreach ( ACSaveData.DataBlockBase dat in acSaveData.Datas.Values )
		{
			// Only keys from 10000 to 30000, both ends included, are considered. The type check
			// below also drops any block in that range that is not an Area.
			if( dat.key < 10000L || dat.key > 30000L ){
				continue;	// エリアではないので何もしない
			}

			ACSaveData.Area area = dat as ACSaveData.Area;
			if( area != null ){
				area_list.Add( area );
			}
		}
		return area_list;
	}

	/**
	 * ポイントの状態を更新
	 * @param area_id    エリアID
	 * @param point_id   ポイントID
	 * @param state      状態(ACSaveData.Area.ePointState)
	 */
	public static void setPointState( int area_id, int point_id, ACSaveData.Area.ePointState state )
	{
		ACSaveData.Area area = getArea( area_id );

		// A point that was never recorded is added first, so setting a state always has a record
		// to write to.
		ACSaveData.Area.Point point = area.getPoint( point_id );
		if( point == null ){
			point = area.addPoint( point_id );
		}
		point.state = (int)state;
	}

	/**
	 * ポイントセーブデータを取得
	 * @param area_id    	エリアID
	 * @param point_id   	ポイントID
	 */
	public static ACSaveData.Area.Point getQuestPoint( int area_id, int point_id )
	{
		ACSaveData.Area area = getArea( area_id );
		ACSaveData.Area.Point point = area.getPoint( point_id );

		return point;
	}

	/**
	 * 指定したポイントの、ポイントが解放されているか
	 * @param area_id    エリアID
	 * @param point_id   ポイントID
	 * @return true:解放されている
	 */
	public static bool isClearPoint( int area_id, int point_id )
	{
		ACSaveData.Area.Point point = getQuestPoint( area_id, point_id );
		if( point == null ){
			return false;
		}
		return point.state == (int)ACSaveData.Area.ePointState.CLEAR;
	}

	/**
	 * 指定したエリアの、ポイントが全て解放されているか
	 * @param area_id    エリアID
	 * @return true:解放されている
	 */
	public static bool isClearPointAll( int area_id )
	{
		List<int> point_list = GP.Instance.getAreaPointAll( area_id );
		// The ids of every point in the area come from GP.Instance and are checked by the overload
		// below.
		return isClearPointAll( area_id, point_list.ToArray() );
	}

	/**
	 * 指定したエリアの、指定したポイントが全て解放されているか
	 * @param area_id    エリアID
	 * @param point_ids  ポイントリスト
	 * @return true:解放されている
	 */
	public static bool isClearPointAll( int area_id, int[] point_ids )
	{
		ACSaveData.Area area = getArea( area_id );

		// Each point must exist and be CLEAR. An empty id array returns true without checking
		// anything.
		foreach( var point_id in point_ids ){
			
			ACSaveData.Area.Point point = area.getPoint( point_id );
			if( point == null ){
				return false;
			}
			if( point.state != (int)ACSaveData.Area.ePointState.CLEAR ){
				return false;
			}
		}
		return true;
	}

	/**
	 * クエストの状態を更新
	 * @param area_id    エリアID
	 * @param quest_id   クエストID
	 * @param state      状態(ACSaveData.Area.eQuestState)
	 */
	public static void setQuestState( int area_id, int quest_id, ACSaveData.Area.eQuestState state )
	{
		ACSaveData.Area area = getArea( area_id );

		ACSaveData.Area.Quest quest = area.getQuest( quest_id );
		if( quest == null ){
			quest = area.addQuest( quest_id );
		}
		quest.state = (int)state;
	}

	/**
	 * クエストを挑戦したことをマークする
	 * @param area_id    エリアID
	 * @param point_id   ポイントID
	 * @param quest_id   クエストID
	 */
	public static void setQuest( int area_id, int point_id, int quest_id )
	{
		ACSaveData.Area area = getArea( area_id );

		// 最後に挑戦したクエストが何かを記録しておく
		ACSaveData.Area.Point point = area.getPoint( point_id );
		if( point == null ){
			point = area.addPoint( point_id );
		}
		// The last challenged quest is stored on the point, which is created if missing.
		point.last_quest_id = quest_id;

		// チェックする!
		ACSaveData.Area.Quest quest = area.getQuest( quest_id );
		if( quest == null ){
			quest = area.addQuest( quest_id );
		}
		// Only an unseen quest is promoted to READ. CLEAR or any other state is left untouched.
		if( quest.state == (int)ACSaveData.Area.eQuestState.UNKNWON ){
			// 未確認なら既読にしておく
			quest.state = (int)ACSaveData.Area.eQuestState.READ;
		}
	}

	/**
	 * クエストの状態を取得
	 * @param area_id    エリアID
	 * @param quest_id    クエストID
	 */
	public static ACSaveData.Area.Quest getQuest( int area_id, int quest_id )
	{
		ACSaveData.Area area = getArea( area_id );

		// A missing quest record is created here, so reading a quest's state also adds it to the
		// area.
		ACSaveData.Area.Quest quest = area.getQuest( quest_id );
		if( quest == null ){
			quest = area.addQuest( quest_id );
		}

		return quest;
	}

	/**
	 * 指定したクエストのクエストクリアしているか
	 * @param area_id    エリアID
	 * @param quest_id   クエストID
	 * @return true:クリア
	 */
	public static bool isClearQuest( int area_id, int quest_id )
	{
		ACSaveData.Area.Quest quest = getQuest( area_id, quest_id );
		if( quest == null ){
			return false;
		}
		return quest.state == (int)ACSaveData.Area.eQuestState.CLEAR;
	}


	/**
	 * データブロックのハッシュ値を計算
	 * @param dat データブロック
	 */
	public static string calcHash( ACSaveData.DataBlockBase dat )
	{
		// An empty string stands for "no hash" when there is no block or no bytes.
		if( dat == null ){
			return "";
		}
		byte[] bytes = toByte( (object)dat );
		if( bytes == null ){
			return "";
		}
		return WWWManager.md5( bytes );
	}
	/// キー指定で現在のデータのハッシュ値を計算
	public static string calcNowHash( long key )
	{
		// An empty block yields an empty string instead of a hash of its bytes.
		if( isEmpty( key ) ){
			return "";
		}
		byte[] bytes = toByte( key );
		if( bytes == null ){
			return "";
		}
		return WWWManager.md5( bytes );
	}

	/// 空か？
	public static bool isEmpty( long key )
	{
		ACSaveData.DataBlockBase dat = GP.AC.getData( key );
		return dat.isEmpty();
	}

	/// データをバイト列へ変換
	public static byte[] toByte( long key )
	{
		object data = GP.AC.getData( key );
		return toByte( data );
	}
	/// dataバージョン
	private static byte[] toByte( object data )
	{
		if( data == null ){
			return null;
		}
		return MemoryUtil.ToByte( data );
	}

	/// バイト列からデータを作成
	private static bool load( ref ACSaveData acSaveData, long key, byte[] bytes )
	{
		ACSaveData.DataBlockBase dat = null;
		// The block type is chosen by key. The USER key gives a User, and keys strictly between
		// 10000 and 30000 give an Area. Any other key is logged and skipped.
		if( key == (long)ACSaveData.eKeyOffset.USER ){
			dat = MemoryUtil.ToData<ACSaveData.User>( bytes ) as ACSaveData.User;
		}else
		if( key > 10000L && key < 30000L ){
			dat = MemoryUtil.ToData<ACSaveData.Area>( bytes ) as ACSaveData.Area;
		}
		if( dat == null ){
			Debug.LogWarning( "[ACSaveDataError]unknown key : key = " + key );
			return false;
		}

		// The hash of the raw decompressed bytes is compared with the stored previous hash. The
		// block is replaced only when they differ, and it is stored together with that hash.
		string hash = WWWManager.md5( bytes );
		if( acSaveData.getPrevHash( key ) != hash ){
			acSaveData.setData( dat, key, hash );
		}

		return false;
	}

	public static bool parce( ref ACSaveData outData, string jsonText )
	{
		// Null or empty text is rejected before outData is touched, so the caller's object is left
		// as it was.
		if( string.IsNullOrEmpty( jsonText ) ){
			return false;
		}

		if( outData == null ){
			outData = new ACSaveData();
		}
		
		JsonDic json = new JsonDic( jsonText );
		JsonDic userSaveData = json.getJsonDic( "user_save_data" );
		if( userSaveData != null ){
			int numResults = userSaveData.getInt( "num_results" );
			JsonList entryList = userSaveData.getJsonList( "entry" );
			// An entry list that is missing, or a count of zero or less, means there is no binary
			// save data.
			if( entryList == null || numResults <= 0 ){
				Debug.LogWarning( "not found binary savedata" );
				return false;
			}
			// The loop runs to num_results as reported in the JSON. Null entries and entries
			// without binary data are skipped.
			for( int index = 0; index < numResults; index++ ){
				JsonDic entry = entryList.getJsonDic( index );
				if( entry != null ){
					byte[] rawData = entry.getBase64URLBytes( "binary_data" );
					int saveIndex = entry.getInt( "save_index" );
					if( rawData == null ){
						continue;
					}
					// Each entry is base64url-decoded, then gunzipped, then loaded under its
					// save_index as the block key.
					byte[] ba = GZip.decompress( rawData );
					load( ref outData, saveIndex, ba );
				}
			}
			return true;
		}
		return false;
	}

	public static int getAlreadyStartRaidbossArea()
	{
		return GP.Instance.localSaveData.start_raidboss_id;
	}

	// レイドボス出現開始
	public static void SaveRaidbossStart( int raidboss_id )
	{
		GP.Instance.localSaveData.start_raidboss_id = raidboss_id;
		GP.Instance.localSave();
	}

	public static bool isAlreadyShowRaidboss()
	{
		// Returns true when no raidboss id is stored, meaning a value of zero or below, including
		// the -1 written by hiddenRaidboss.
		return GP.Instance.localSaveData.now_raidboss_id <= 0;
	}

	public static void showRaidboss( int raidboss_id )
	{
		GP.Instance.localSaveData.now_raidboss_id = raidboss_id;
		GP.Instance.localSave();
	}

	public static void hiddenRaidboss()
	{
		// -1 marks that no raidboss is showing, and isAlreadyShowRaidboss reads it as such.
		GP.Instance.localSaveData.now_raidboss_id = -1;
		GP.Instance.localSave();
	}

	public static int getLastProductRaidbossID()
	{
		return GP.Instance.localSaveData.now_raidboss_id;
	}
}
