/*
 * Runs the mission screen, which has a "challenging" tab and an "achieved" tab, each paged 20 rows
 * at a time into a ScrollList. Awake wires the tab checkboxes, the page arrows, the labels and the
 * row prefab. Setup must then be called, and it relies on those fields. SetupMissionBase sorts the
 * missions, counts them and splits them into per-tab arrays. changeState, setPage and
 * UpdateMissionList redraw the current tab's page from those arrays, with nowPage and maxPage
 * shared between them. Reward button presses on challenge rows are reported through OnClickItemCB
 * with the mission id.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param;
using Mission = Param.Mission;

public class Menu_Mission_Top : MonoBehaviour 
{
	public enum eState
	{
		Challenge = 0,
		Achieve,

		//--------------
		MAX
	}

	public enum eBtn
	{
		Challenge = 0,
		Achieve,
		Left,
		Right,
		
		MAX,
	}

	//-------------------------------------------------------------
	// 一ページに表示するミッション数
	private const int MISSION_ONE_PAGE_NUM = 20;
	
	//-------------------------------------------------------------
	/// ミッション一覧
	private ScrollList list_;
	/// <summary>
	/// Row controllers for the page currently shown only; each redraw replaces the list, and
	/// onClickItem searches it.
	/// </summary>
	private List<Menu_MissionListItem> items_;
	
	//-------------------------------------------------
	private UICheckbox challengeBtn;
	/// <summary>
	/// The active tab's collider is disabled so it cannot be pressed again, and the other tab's
	/// collider is re-enabled.
	/// </summary>
	private BoxCollider challengeBtnCol;
	private UICheckbox achieveBtn;
	private BoxCollider achieveBtnCol;

	//-------------------------------------------------------------
	/// ミッション数
	private int missionCnt;
	/// 挑戦中
	private int challengeCnt;
	/// 達成済
	private int achieveCnt;
	
	//-------------------------------------------------------------
	/// ボタン配列
	private UIButton[] buttons_;
	/// ステート
	private eState state;
	/// 現在のページ NUM
	private int nowPage;
	/// 最大のページ MAX-1
	private int maxPage;

	// ラベル
	private UILabel nowPageLabel;
	private UILabel maxPageLabel;
	
	/// <summary>
	/// Filled by SetupMissionBase from the sorted input. Entries with the same index in the mission
	/// and user arrays belong to the same mission.
	/// </summary>
	private Mission.MissionData[] challengeMissionData;
	private Mission.MissionData[] achieveMissionData;
	
	private Mission.UserMissionData[] challengeUserMissionData;
	private Mission.UserMissionData[] achieveUserMissionData;
	
	private Mission.UserRecord userRecord;
	
	/// <summary>
	/// Receives the mission_id of the row whose reward button was pressed.
	/// </summary>
	public Libs.SelectCB OnClickItemCB;
	
	
	//-------------------------------------------------------------
	/// 初期化
	void Awake()
	{
		Transform trans = transform;
		
		UILabel captionLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans,"mission_reach/caption"));
		if ( captionLabel != null ) { captionLabel.text = GP.getMsg(2501004); }
		
		// Sets the "/" text on the label reached from mission_reach by the "." path. FindChild
		// returning null here would throw, since the result is used directly.
		Transform mission_trans = (transform.FindChild("mission_reach")).gameObject.transform;
		UILabel numLabelAve = Libs.attachComponent<UILabel>(Libs.getChildGameObject(mission_trans,"."));
		if ( numLabelAve != null ) { numLabelAve.text = "/"; }
		
		// 挑戦中
		UICheckbox challengeBtn_work = Libs.getChildComponent<UICheckbox>(trans,"BTN_challenge");
		if ( challengeBtn_work != null ) 
		{
			// The challenge tab starts checked with its collider off, matching Setup's first
			// changeState to Challenge.
			challengeBtn_work.isChecked = true; //デフォで table2を開くので
			challengeBtn = challengeBtn_work;
			challengeBtn.eventReceiver = this.gameObject;
			challengeBtn.functionName = "OnActivateChallenge";		// コールバックを設定
			challengeBtnCol = Libs.getChildComponent<BoxCollider>(trans,"BTN_challenge");
			if ( challengeBtnCol != null ) { challengeBtnCol.enabled=false; }
		}
		
		UILabel challengeLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans,"BTN_challenge/Label"));
		if ( challengeLabel != null ) { challengeLabel.text = GP.getMsg(2501002); }

		// 完了
		UICheckbox achieveBtn_work  = Libs.getChildComponent<UICheckbox>(trans,"BTN_achieve");
		if ( achieveBtn_work != null ) 
		{
			achieveBtn = achieveBtn_work;
			achieveBtn.eventReceiver = this.gameObject;
			achieveBtn.functionName = "OnActivateAchieve";		// コールバックを設定
			achieveBtnCol = Libs.getChildComponent<BoxCollider>(trans,"BTN_achieve");
		}
		
		UILabel achieveLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans,"BTN_achieve/Label"));
		if ( achieveLabel != null ) { achieveLabel.text = GP.getMsg(2501003); }

		nowPageLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans, "page/page_num/now"));
		maxPageLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans, "page/page_num/max"));

		// Indexed by eBtn, so the order of the eBtn values must match these assignments; onClick
		// maps a pressed object back through the same indexes.
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Challenge]      = Libs.getChildComponent<UIButton>( trans, "BTN_challenge" );
		buttons_[(int)eBtn.Achieve]      = Libs.getChildComponent<UIButton>( trans, "BTN_achieve" );
		buttons_[(int)eBtn.Left]  = Libs.getChildComponent<UIButton>( trans, "page/BTN_l");
		buttons_[(int)eBtn.Right] = Libs.getChildComponent<UIButton>( trans, "page/BTN_r" );

		NGUILibs.registerButtonAllMsgNGUI( buttons_, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick );

		// Found by a scene-wide name lookup. The single prefab goes in slot 0, which is the
		// category every list_.Add(0) call uses.
		list_ = Libs.attachComponent<ScrollList>(GameObject.Find("missionselect").gameObject);
		list_.initialize("missionselect");
		
		list_.ItemPrefab = new GameObject[1];
		GameObject go = Resources.Load("Prefabs/NGUI/Item/Mission/mission_list_item") as GameObject;
		list_.ItemPrefab[0] = go;
		
	}
	
	//-------------------------------------------------------------
	void Start()
	{
	}

	void Update()
	{
	}
	
	/// セットアップ
	public void Setup( Mission.MissionData[] mission_data 
	, Mission.UserMissionData[] user_mission_data
	, Mission.UserRecord user_record
	)
	{
		// Sorting and splitting must come first so the per-tab counts and arrays exist before the
		// first page is drawn.
		SetupMissionBase( mission_data, user_mission_data, user_record );
		changeState( eState.Challenge );
	}

	/// 更新
	public void ParamUpdate(
		Mission.MissionData[] mission_data,
		Mission.UserMissionData[] user_mission_data
	)
	{
		// Reuses the record stored by the last Setup, and unlike Setup it keeps the current tab
		// and page.
		SetupMissionBase( mission_data, user_mission_data, userRecord );
		UpdateMissionList();
	}

	/// リストの更新
	private void UpdateMissionList()
	{
		switch( state )
		{
		case eState.Challenge :
			maxPage = getMaxPage( challengeCnt );
			// Clamps the page when the tab shrank. For example, on page 2 with 41 missions,
			// dropping to 40 makes maxPage 1 and moves back to page 1.
			if ( nowPage >= maxPage ){ nowPage = maxPage; }
			setNowPageToChallenge();
			break;
			
		case eState.Achieve:
			maxPage = getMaxPage( achieveCnt );
			if ( nowPage >= maxPage ){ nowPage = maxPage; }
			setNowPageToAchieve();
			break;
		}
	}
	
	// ソート
	private int sortMission( SortData a, SortData b )
	{
		// Orders higher mission_clear_state first, then ascending mission_id. For example, state 2
		// against state 0 contributes -2,000,000, which puts the achieved one first. The state
		// weight only dominates while id differences stay under a million in magnitude.
		int ret = (b.user.mission_clear_state - a.user.mission_clear_state)*1000*1000 ;
		ret += (a.mission.mission_id - b.mission.mission_id) ;
		return ret;
	}
	
	class SortData
	{
		public Mission.MissionData mission;
		public Mission.UserMissionData user;
	}
	
	/// ミッションの情報を構成しなおす
	private void SetupMissionBase(
		Mission.MissionData[] mission_data,
		Mission.UserMissionData[] user_mission_data,
		Mission.UserRecord user_record
	)
	{
		// ソート
		List<SortData> data = new List<SortData>();
		// Pairs each mission with the user entry at the same index, so user_mission_data must be
		// at least as long as mission_data. The sorted order is written back into the caller's own
		// arrays.
		int mission_max = mission_data.Length;
		for ( int i = 0; i < mission_max; i++ )
		{
			SortData sortData = new SortData();
			sortData.mission = mission_data[i];
			sortData.user = user_mission_data[i];
			data.Add( sortData );
		}
		data.Sort( sortMission );
		for ( int i = 0; i < mission_max; i++ )
		{
			mission_data[i] = data[i].mission;
			user_mission_data[i] = data[i].user;
		}
		
		userRecord = user_record;
		Transform trans = transform;
		missionCnt = mission_data.Length;
		achieveCnt = 0;
		for( int i=0; i<missionCnt; ++i )
		{
			// A clear state of 2 counts as achieved, and every other state counts as still being
			// challenged.
			if ( user_mission_data[i].mission_clear_state == 2 ) // 達成済み数
			{
				achieveCnt++;
			}
		}
		challengeCnt = missionCnt - achieveCnt; //挑戦中残り
		
		UILabel max = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans,"mission_reach/max"));
		if ( max != null ) { max.text = missionCnt.ToString(); }
		
		UILabel now = Libs.attachComponent<UILabel>(Libs.getChildGameObject(trans,"mission_reach/now"));
		if ( now != null ) { now.text = achieveCnt.ToString(); }
		
		int index_challenge = 0;
		int index_achieve = 0;
		
		challengeMissionData = new Mission.MissionData[challengeCnt];
		achieveMissionData   = new Mission.MissionData[achieveCnt];
		
		challengeUserMissionData = new Mission.UserMissionData[challengeCnt];
		achieveUserMissionData   = new Mission.UserMissionData[achieveCnt];
		
		// A second pass copies into the per-tab arrays in sorted order, so each tab keeps the sort
		// order.
		for ( int i = 0; i < missionCnt; i++ )
		{
			if( user_mission_data[i].mission_clear_state == 2 )
			{
				achieveMissionData[index_achieve] = mission_data[i];
				achieveUserMissionData[index_achieve] = user_mission_data[i];
				index_achieve++;
			}
			else
			{
				challengeMissionData[index_challenge] = mission_data[i];
				challengeUserMissionData[index_challenge] = user_mission_data[i];
				index_challenge++;
			}
		}
	}
	
	/// 3桁の数値をStringに直す
	private string getNumTripleDigitsStr( int num )
	{
		// Pads to three digits the same way as the mission row number: 5 gives "005", 42 gives
		// "042", and 100 or more is used as-is.
		string tripleDigitsStr = "abc";
		string numStr = num.ToString();

		if( num >= 100 )
		{
			tripleDigitsStr = tripleDigitsStr.Replace( "abc", numStr );
		}
		else if( num >= 10 )
		{
			tripleDigitsStr = tripleDigitsStr.Replace( "a", "0" );
			tripleDigitsStr = tripleDigitsStr.Replace( "bc", numStr );			
		}
		else
		{
			tripleDigitsStr = tripleDigitsStr.Replace( "ab", "00" );
			tripleDigitsStr = tripleDigitsStr.Replace(  "c", numStr );
		}
		return tripleDigitsStr;
	}
	
	/// Stateセットアップボタン押下処理
	private IEnumerator setupChallenge()
	{
		// Everything up to yield break runs during the StartCoroutine call in changeState, so the
		// state switch happens immediately.
		state = eState.Challenge;
		nowPage = 0;
		maxPage = getMaxPage( challengeCnt );
		setNowPageToChallenge();

		if ( achieveBtn != null ) { achieveBtn.isChecked = false; }
		yield break;
	}

	/// 指定されたインデックスがチャレンジ中のミッションリストのNowPageのミッションリストになるようにセット
	private void setNowPageToChallenge()
	{
		
		// ページのラベルを更新
		updatePageLabel();
		
		// 一度スクロールリストをクリア
		list_.Clear();
		
		items_ = new List<Menu_MissionListItem>();

		// 挑戦中
		int start = ( nowPage * MISSION_ONE_PAGE_NUM ) ;
		int max = MISSION_ONE_PAGE_NUM;
		if ( (start + MISSION_ONE_PAGE_NUM) > challengeCnt )
		{
			max = challengeCnt - start;
		}
		
		for ( int i = 0; i < max; i++ )
		{
			GameObject item_obj = list_.Add(0/*カテゴリ*/);
			Menu_MissionListItem item = new Menu_MissionListItem();
			item.setup( item_obj, challengeMissionData[start+i], challengeUserMissionData[start+i], userRecord );
			items_.Add(item);
			// Only challenge rows get their reward button routed to onClickItem; achieved rows are
			// drawn without it.
			UIButton soushin_button = Libs.getChildComponent<UIButton>(item_obj.transform,"BNT_remuneration");
			
			// ボタンマネージャー登録
			NGUILibs.registerButtonMsgNGUI( soushin_button.gameObject, this.gameObject, "onClickItem" );
		}
		
		// ポジションリセット
		if ( list_.Panel != null ) { list_.Panel.ResetPosition(); }
		
		list_.Reposition();
	}

	/// Stateセットアップボタン押下処理
	private IEnumerator setupAchieve()
	{
		state = eState.Achieve;
		nowPage = 0;
		maxPage = getMaxPage( achieveCnt );
		setNowPageToAchieve();
		
		if ( challengeBtn != null ) { challengeBtn.isChecked = false; }
		yield break;
	}

	/// 指定されたインデックスが達成したミッションリストのNowPageのミッションリストになるようにセット
	private void setNowPageToAchieve()
	{
		// ページのラベルを更新
		updatePageLabel();
		
		// 一度スクロールリストをクリア
		list_.Clear();
		
		items_ = new List<Menu_MissionListItem>();
		
		// 達成済み
		int start = ( nowPage * MISSION_ONE_PAGE_NUM ) ;
		int max = MISSION_ONE_PAGE_NUM;
		
		if ( (start + MISSION_ONE_PAGE_NUM) > achieveCnt )
		{
			max = achieveCnt - start;
		}
		
		for ( int i = 0; i < max; i++ )
		{
			GameObject item_obj = list_.Add(0/*カテゴリ*/);
			Menu_MissionListItem item = new Menu_MissionListItem();
			item.setup( item_obj, achieveMissionData[start+i], achieveUserMissionData[start+i], userRecord );
			items_.Add(item);
		}
		
		// ポジションリセット
		if ( list_.Panel != null ) { list_.Panel.ResetPosition(); }

		list_.Reposition();
	}
	
	private void onClick( GameObject obj )
	{
		if ( buttons_ == null ){ return; }
		
		// Compares the pressed object with each registered button and stops at the first match.
		for ( int i = 0; i < (int)eBtn.MAX; i++ )
		{
			if ( buttons_[i] == null ){ continue; }
			
			if ( buttons_[i].gameObject == obj )
			{
				switch ( (eBtn)i )
				{
					case eBtn.Challenge: changeState(eState.Challenge); break;
					case eBtn.Achieve: changeState(eState.Achieve); break;
					case eBtn.Left:  movePage( -1 ); break;
					case eBtn.Right: movePage( 1 ); break;
					default: break;
				}
				return;
			}
		}		
	}
	
	// 挑戦中ボタンコールバック
	void OnActivateChallenge( bool bCheck )
	{
		// A checked tab disables its own collider, and turning off does nothing more. Turning on
		// re-enables the other tab's collider and switches to the new state.
		if ( challengeBtnCol != null ) { challengeBtnCol.enabled = !bCheck; }
		if ( !bCheck ) { return; } // Offになったときはなにもしない
		
		if ( achieveBtnCol != null ) { achieveBtnCol.enabled = bCheck; }
		
		changeState(eState.Challenge);
	}

	// 達成済みボタンコールバック
	void OnActivateAchieve( bool bCheck )
	{
		if ( achieveBtnCol != null ) { achieveBtnCol.enabled = !bCheck; }
		if ( !bCheck ) { return; } // Offになったときはなにもしない
		
		if ( challengeBtnCol != null ) { challengeBtnCol.enabled = bCheck; }
		changeState(eState.Achieve);
	}
	
	// 各アイテムを押したときの処理
	private void onClickItem( GameObject obj )
	{
		if( OnClickItemCB == null ){ return; }
		// Only rows of the current page are searched; a press that matches none of them is
		// ignored.
		foreach( Menu_MissionListItem item in items_ )
		{
			UIButton remuneration = Libs.getChildComponent<UIButton>(item.Root,"BNT_remuneration");
			if( obj == remuneration.gameObject )
			{
				OnClickItemCB(item.MissionData.mission_id);
				return;
			}
		}
	}
		
	/// 状態切り替え
	private void changeState( eState state )
	{
		switch ( state )
		{
			case eState.Challenge: StartCoroutine(setupChallenge()); break;
			case eState.Achieve:   StartCoroutine(setupAchieve()); break;
		}
	}

	/// ページのナンバーを動かす
	private void movePage( int offset )
	{
		//効果音
		Sound.Instance.playSE(Sound.eSERoot.SE008);
		
		int nextPage = nowPage + offset;
		
		// Wraps around at both ends. For example, pressing left on page 0 goes to maxPage, and
		// pressing right on the last page goes to page 0.
		if ( nextPage < 0 ) { nextPage = maxPage; }
		if ( nextPage > maxPage ) { nextPage = 0; }
		
		setPage( nextPage );
	}

	/// 	ページのセット
	private void setPage( int page )
	{
		nowPage = page;
		switch( state )
		{
			case eState.Challenge:setNowPageToChallenge(); break;
			case eState.Achieve: setNowPageToAchieve(); break;
		}
	}
	
	/// ページのラベル更新
	private void updatePageLabel()
	{
		// Shows one-based page numbers, and hides both arrows when there is only one page. The
		// arrow entries in buttons_ are used without null checks.
		if ( nowPageLabel != null ) { nowPageLabel.text = (nowPage+1).ToString(); }
		if ( maxPageLabel != null ) { maxPageLabel.text = (maxPage+1).ToString(); }
		
		// 最大最小は消す
		if( nowPage == 0 && maxPage == 0 )
		{
			buttons_[(int)eBtn.Left].gameObject.SetActive(false);
			buttons_[(int)eBtn.Right].gameObject.SetActive(false);
		}
		else
		{
			buttons_[(int)eBtn.Left].gameObject.SetActive(true);
			buttons_[(int)eBtn.Right].gameObject.SetActive(true);
		}
	}
	
	private int getMaxPage( int contents_num )
	{
		// Returns the last zero-based page index for a count. For example, 45 gives 2, 40 gives 2
		// − 1 = 1, and 0 gives −1 before the check below resets it to 0.
		int new_max_page = (contents_num/MISSION_ONE_PAGE_NUM);
		
		//ページ最大値がyyy個だと二端数が「0」になってしまうので個数がyyyで割り切れたら
		// ページ最大値から「1」引いておく
		if ( (contents_num%MISSION_ONE_PAGE_NUM) == 0 )
		{
			--new_max_page;
		}
		if ( contents_num == 0 )
		{
			new_max_page = 0;
		}
		
		return new_max_page;
	}
}
