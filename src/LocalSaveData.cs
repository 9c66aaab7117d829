/*
 * Holds device-local settings and progress kept apart from the keyed ACSaveData blocks: battle
 * resume data, product-area ids, one-shot tutorial flags, sort and filter choices per card screen,
 * coliseum middle-prize ids, raidboss ids, volumes and per-feature last-connect times. The
 * constructor allocates the lists and arrays and then runs Clear, which drops battle data and two
 * id lists and resets the sort and filter arrays to zeros. Sort and filter accessors fill their
 * defaults only when those arrays are null. ACSaveDataUtil reads and writes several of these
 * fields directly and then calls localSave.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Ionic.Zlib;
using System.Security.Cryptography;
using System.Linq;
using CardMenu;



/// <summary>
/// ローカルセーブデータ
/// </summary>
public class LocalSaveData
{
	public const int DATA_VERSION = 3;

	public int version;
	public string app_version;
	public BattleManager.QuestSaveData		quest_save;			///< バトル中のみ存在-2016/08/04(THU)
	public int[]							showMiddlePrizeIds;	// コロシアム中間報酬表示済みID
	public List<int>						get_card_id;		//ゲット済みカードIDリスト
	public List<int>						open_product_areas;	///< 製品版で開いた事があるエリアID
	public List<int>						played_navichara_event_id;	///< 再生済みのナビキャラのEvent.csvのID
	public List<int>						played_area_in_event_id;	///< 再生済みの周回系の会話イベントのID
	public int								prev_resource_version;		///< 前回のリソースのバージョン
	public List<int>						already_oneshot_tutorials_;	///< 一回だけのチュートリアル
	public BattleManager.QuestFirstSaveData first_quest_save;	///< バトル中のみ存在、初回用
	public List<CheckConnect>				check_connect;		//時間を置いた接続と最終接続時間の保存-2017/07/20(THU) 

	public float se_volume = 1f;
	public float bgm_volume = 1f;

	//共通の項目なので新しいものはここに追加

	public enum eHave_SortFilterScene{
		PowerUP = 0,
		Combine,
		Sale,
		Instructor,
		DeckEdit,
		LeaderEdit,
		/// <summary>
		/// MAX is the number of screens and sizes both the sort and filter arrays, with one slot
		/// per screen above it.
		/// </summary>
		MAX,
	}

	public enum eConnect{
		LoginBonus,//ログインボーナス用-2017/07/20(THU)
		EventBanner,//周年バナー用-2018/02/22(THU)
		DayEffect,//曜日演出用-2018/08/01(WED)ここからしばらく前
		RaidEvent,
		Coliseum,
		Summon,
	};

	public class CheckConnect{
		public eConnect ConnectType;
		public string Date;
	};
	public int[]							have_sorts_;		//保持ソートの状態
	public int[]							have_filters_;		//保持フィルターの状態

	public int								start_raidboss_id;		//出現演出開始済みのレイドボスIDを保存
	public int								now_raidboss_id;		//出現しているレイドボスIDを保存

	public List<int>						get_raidboss_bonus_ids;		//達成済みのレイドボス第7種目ボーナスID
	public List<int>						raid_rescue_boss_ids;		//救援バトルボスIDリスト

	/// コンストラクタ
	public LocalSaveData()
	{
		// There are five slots, one per coliseum type, so a coliseum_type outside 0 to 4 throws in
		// the middle-prize methods.
		showMiddlePrizeIds = new int[5];
		open_product_areas = new List<int>();
		already_oneshot_tutorials_ = new List<int>();
		check_connect = new List<CheckConnect>();
		have_sorts_ = new int[(int)eHave_SortFilterScene.MAX];
		have_filters_ = new int[(int)eHave_SortFilterScene.MAX];
		// Clear replaces the two sort and filter arrays allocated above with fresh zero arrays. It
		// also nulls quest_save, get_card_id and played_navichara_event_id.
		Clear();
	}
	public void addOneShotTutorial( int tutorial_code )
	{
		// The code is added without a duplicate check. resetOneShotTutorial removes only the first
		// matching entry.
		already_oneshot_tutorials_.Add( tutorial_code );
	}

	public void resetOneShotTutorial( int tutorial_code )
	{
		already_oneshot_tutorials_.Remove( tutorial_code );
	}

	public bool isAlreadyOneShotTutorial( int tutorial_code )
	{
		return already_oneshot_tutorials_.Contains( tutorial_code );
	}

	// SE音量を保存
	public void saveSEVolume( float se_volume )
	{
		this.se_volume = se_volume;
	}

	// BGM音量を保存
	public void saveBGMVolume( float bgm_volume )
	{
		this.bgm_volume = bgm_volume;
	}
	
	public void addProductArea( int area_id )
	{
		if( open_product_areas.Contains( area_id ) == false ){
			open_product_areas.Add( area_id );
		}
	}

	/// バトル中のデータをクリア
	public void Clear()
	{
		quest_save = null;
		get_card_id = null;
		played_navichara_event_id = null;
		// The arrays are reset to zeros, not to the defaults. Because they are not null,
		// initHaveSortFilterIDs leaves them as they are.
		have_sorts_ = new int[(int)eHave_SortFilterScene.MAX];
		have_filters_ = new int[(int)eHave_SortFilterScene.MAX];

	}

	/// <summary>
	/// Defaults are written only into an array that is null: Rarelity sort and Sale filter for the
	/// sale screen, and Lvup sort with No_Filter for every other screen.
	/// </summary>
	private void initHaveSortFilterIDs()
	{
		if (have_sorts_ == null) 
		{
			have_sorts_ = new int[(int)eHave_SortFilterScene.MAX];
            have_sorts_[(int)eHave_SortFilterScene.PowerUP] = ( int )CardData.eSort.Lvup;
            have_sorts_[(int)eHave_SortFilterScene.Combine] = (int)CardData.eSort.Lvup;
            have_sorts_[(int)eHave_SortFilterScene.Sale] = (int)CardData.eSort.Rarelity;
            have_sorts_[(int)eHave_SortFilterScene.Instructor] = (int)CardData.eSort.Lvup;
            have_sorts_[(int)eHave_SortFilterScene.DeckEdit] = (int)CardData.eSort.Lvup;
            have_sorts_[(int)eHave_SortFilterScene.LeaderEdit] = (int)CardData.eSort.Lvup;
		}
		if (have_filters_ == null) 
		{
			have_filters_ = new int[(int)eHave_SortFilterScene.MAX];
            have_filters_[(int)eHave_SortFilterScene.PowerUP] = ( int )CardData.eFilter.No_Filter;
            have_filters_[(int)eHave_SortFilterScene.Combine] = ( int )CardData.eFilter.No_Filter;
            have_filters_[(int)eHave_SortFilterScene.Sale] = ( int )CardData.eFilter.Sale;
            have_filters_[(int)eHave_SortFilterScene.Instructor] = ( int )CardData.eFilter.No_Filter;
            have_filters_[(int)eHave_SortFilterScene.DeckEdit] = ( int )CardData.eFilter.No_Filter;
            have_filters_[(int)eHave_SortFilterScene.LeaderEdit] = ( int )CardData.eFilter.No_Filter;
		}

	}

	public int getHaveSortID( eHave_SortFilterScene type )
	{
		// Every accessor runs the default fill first, so indexing never hits a null array.
		initHaveSortFilterIDs ();
		return have_sorts_ [(int)type];
	}
	public void setHaveSortID( eHave_SortFilterScene type, int id )
	{
		initHaveSortFilterIDs ();
		have_sorts_ [(int)type] = id;
	}
	public int getHaveFilterID( eHave_SortFilterScene type )
	{
		initHaveSortFilterIDs ();
		return have_filters_[(int)type];
	}
	public void setHaveFilterID( eHave_SortFilterScene type, int id )
	{
		initHaveSortFilterIDs ();
		have_filters_ [(int)type] = id;
	}

	// 途中結果発表の表示状態
	public void saveShowMiddlePrize( int coliseum_id, int coliseum_type )
	{
		// Each coliseum type remembers one coliseum id. Saving a new id replaces the old one, and
		// isShowMiddlePrize matches only that latest id.
		showMiddlePrizeIds[coliseum_type] = coliseum_id;
	}
	public bool isShowMiddlePrize( int coliseum_id, int coliseum_type )
	{
		if( showMiddlePrizeIds[coliseum_type] == coliseum_id )
		{
			return true;
		}
		return false;
	}

	public void saveLocalReceiptLimit( int limit )
	{
		local_receipt_limit = limit;
	}
	public void clearLocalReceiptLimit()
	{
		// -1 is the value this field starts with, and clearing returns it to that value.
		local_receipt_limit = -1;
	}
	public int local_receipt_limit = -1;
	

	//同じ時間内に接続したかを確認-2017/07/20(THU)

	//保存
	public void saveCheckConnectDate( eConnect type )
	{
		// An entry is created per connection type on first save and later overwritten, so each
		// type keeps a single time.
		if( check_connect == null )
		{
			check_connect = new List<CheckConnect>();
		}

		CheckConnect connect_data = getCheckConnectData( type );
		if( connect_data == null )
		{
			connect_data = new CheckConnect();
			connect_data.ConnectType = type;
			// The time is stored as text from DateTime.ToString and read back with DateTime.Parse
			// in isCheckConnect.
			connect_data.Date = DateTime.Now.ToString();
			check_connect.Add( connect_data );
		}
		else
		{
			connect_data.Date = DateTime.Now.ToString();
		}
	}

	//確認
	public bool isCheckConnect( eConnect type , int minutes )
	{
		if( check_connect == null )
		{
			// Without any stored time the check passes, so the first connection of a type always
			// counts.
			return true;
		}

		CheckConnect connect_data = getCheckConnectData( type );
		if( connect_data == null )
		{
			return true;
		}

		//現在時間と保存した時間の差を調べる-2017/07/20(THU)
		TimeSpan date_span = DateTime.Now - DateTime.Parse(connect_data.Date);
		// Elapsed minutes are truncated toward zero. For example, 45.9 minutes becomes 45.
		int date_span_int = (int)date_span.TotalMinutes;

		// The check passes once at least `minutes` have passed, or when the stored time lies that
		// far in the future. With minutes = 30, elapsed 45 gives true, 10 gives false and -40
		// gives true.
		if( date_span_int >= minutes || date_span_int <= -minutes )
		{
			return true;
		}
		return false;
	}

	private CheckConnect getCheckConnectData( eConnect type )
	{
		if( check_connect == null )
		{
			return null;
		}

		foreach( CheckConnect check in check_connect )
		{
			if( type == check.ConnectType )
			{
				// The first entry with a matching type is returned, and null is returned when none
				// matches.
				return check;
			}
		}

		return null;
	}
}
