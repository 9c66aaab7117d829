/*
 * Shows the user's present box as a filtered list split into pages of ten rows. setup records how
 * many seconds old each present is. setFilter then filters the presents into now_presents_, sorts
 * them, works out the zero-based max_page_ and calls setPage, which rebuilds the visible rows as
 * ItemBase objects kept in items_. The left and right buttons change pages through movePage; the
 * filter and receive-all buttons and each row's remuneration button are only passed on to
 * OnClickCB and OnClickItemCB. The id and count queries read now_presents_, so they reflect the
 * last filter and need setup to have run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using static ResourcesPath;
using Param.Common;
using Param.User;
using Present_Item;
using CardMenu;

/// <summary>
/// プレゼントボックスリスト
/// </summary>
public class Menu_Present_Top : MonoBehaviour
{
	public enum eBtn
	{
		Filter,
		All,
		Left,
		Right,
		MAX,
	}

	public enum ePresentFilter{
		All,
		MP,
		Card,
		Ether,
		Jewel,
		Medal,
		MAX,
	}

	/// <summary>
	/// Rows per page: setFilter's page count and setPage's slice bounds both use it.
	/// </summary>
	private const int ONE_PAGE_NUM = 10;
	public Libs.SelectCB OnClickCB = null;
	public Libs.SelectCB OnClickItemCB = null;

	/// <summary>
	/// Set while a page change runs, so onClick ignores more left or right presses until movePage
	/// finishes.
	/// </summary>
	private bool IsMoving = false;

	// フィルター結果が0件だった
	private GameObject no_filter_ = null;
	// アイテムが一つもなかった
	private GameObject no_item_ = null;

	// リスト
	ScrollList list_ = null;

	// ボタン
	UIButton[] buttons_ = null;

	/// <summary>
	/// The array passed to setup, kept unfiltered so setFilter can filter it again from the full
	/// set.
	/// </summary>
	private Param.User.UserPresent[] org_presents_ = null;
	/// <summary>
	/// The filtered, sorted subset that paging and the id queries read; it is null until setup
	/// reaches setFilter.
	/// </summary>
	private List<Param.User.UserPresent> now_presents_ = null;
	/// <summary>
	/// Rows of the current page only, rebuilt by each setPage; onClickItem searches it to map a
	/// button back to its present.
	/// </summary>
	List<ItemBase> items_ = null;

	// 最大ページ
	int max_page_ = 0;
    // 現在のページ
    int now_page_ = 0;
    // 現在のページ（ラベル）
    UILabel now_page_label_ = null;
    // 最大ページ（ラベル）
    UILabel max_page_label_ = null;
    // フィルター文字表示用
    UILabel filter_text_ = null;
	
	/**
	 * 全プレゼントボックスIDを取得（フィルタｰ関係なし）
	 **/
	public List<int> getNowAllPresentBoxID(){
		// Collects present_id from every non-null entry of now_presents_, which holds only the
		// entries the current filter kept.
		List< int > list = new  List< int>();
		
		foreach(var x in now_presents_){
			if(null == x){
				continue;
			}
			list.Add( x.present_id );
		}
		return list;
	}

	/**
	 * 受け取れるだけのId配列をとってくる
	 **/
	public List<int> getNowAllGetPresentBoxID(){
		// Walks the same list as getNowAllPresentBoxID but skips MP-type presents, so it returns
		// the ids of every other type in the current filtered list.
		List< int > list = new  List< int>();
		
		foreach(var x in now_presents_){
			if(null == x){
				continue;
			}
			// 投げ銭はBoxへ行かないので飛ばす
			if (x.present_type == (int)ePresentPrizeType.MP) {
				continue;
			}
			list.Add( x.present_id );
		}
		return list;
	}

	/**
	 * MPアイテムの数を取得
	 **/
	public int getMPItemNum()
	{
		// Counts the MP-type entries in the current filtered list; while the MP filter is active
		// this equals the list's whole length.
		int count = 0;
		
		foreach(var x in now_presents_){
			if(null == x){
				continue;
			}
			if (x.present_type == (int)ePresentPrizeType.MP) {
				count++;
				continue;
			}
		}
		return count;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		var t = this.transform;
		// リストコンポーネント
		this.list_ = Libs.attachComponent<ScrollList>(Libs.getChildGameObject(t, "presentlist/presentselect"));

		// テキスト
		this.no_filter_ = Libs.getChildGameObject(t, "top/nofilter");
		this.no_item_ = Libs.getChildGameObject(t, "top/noitem");

		// ボタン
		this.buttons_ = new UIButton[(int)eBtn.MAX];
		// Slots are indexed by eBtn, so the order of the eBtn values decides the index that
		// onClick later passes to OnClickCB.
		this.buttons_[(int)eBtn.Left]   = Libs.getChildComponent<UIButton>(t, "page/BTN_l");
		this.buttons_[(int)eBtn.Right]  = Libs.getChildComponent<UIButton>(t, "page/BTN_r");
        this.buttons_[(int)eBtn.Filter] = Libs.getChildComponent<UIButton>(t, "top/BTN_filter");
        this.buttons_[(int)eBtn.All] = Libs.getChildComponent<UIButton>(t, "top/BTN_receipt");
		// Sends each button's click to onClick by message name; onClick finds the pressed slot by
		// comparing GameObjects.
		NGUILibs.registerButtonAllMsgNGUI(this.buttons_, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);

		// リストの設定
		this.list_.ItemPrefab = new GameObject[(int)Present_Item.eResourceType.MAX];
		// The prefab table is indexed by eResourceType, the same value that ItemBase.create stores
		// in ResType and that setPage passes to list_.Add. Card rows get their own prefab, and
		// every other listed type shares one.
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Card] = Resources.Load("Prefabs/NGUI/Item/present/present_list_item_card") as GameObject;
		var items = Resources.Load("Prefabs/NGUI/Item/present/present_list_item_items") as GameObject;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Crystal] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Ether] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.MP_1] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.MP_2] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.MP_3] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Jewel1] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Jewel2] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Jewel3] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Jewel4] = items;
		this.list_.ItemPrefab[(int)Present_Item.eResourceType.Jewel5] = items;

        // 現在ページのラベル
        this.now_page_label_ = Libs.getChildComponent<UILabel>(t, "page/page_num/now");
        // 最大ページのラベル
        this.max_page_label_ = Libs.getChildComponent<UILabel>(t, "page/page_num/max");

        this.filter_text_ = Libs.getChildComponent<UILabel>(t, "top/BTN_filter/Label");
	}

	/// <summary>
	/// 初期設定
	/// </summary>
	public void setup(Param.User.UserPresent[] presents, ePresentFilter filter)
	{
		this.org_presents_ = presents;

		System.DateTime now = System.DateTime.Now;
		if(null != presents){
			foreach(var itr in presents){
				// Elapsed seconds since the send time. The sort orders by this value, so a present
				// sent 30 seconds ago comes before one sent an hour ago.
				itr.total_second = (now - GP.Instance.parceSQLTimeStamp(itr.present_send_time)).TotalSeconds;
			}
		}

		this.list_.Clear();
		this.items_ = new List<ItemBase>();
		this.now_presents_ = null;

		// The filter button and the no-item text depend only on the unfiltered array. A null or
		// empty array disables the filter button and shows no_item_.
		bool active = (null != presents && presents.Length > 0);
		NGUILibs.setUIbuttonEnable( this.buttons_[(int)eBtn.Filter].gameObject, active );

		// フィルター
		this.setFilter(filter);
		
		// テキスト
		Libs.SetActive(this.no_item_, !active);
		// setFilter has just shown no_filter_ for the empty list; hiding it leaves only the
		// no-item message.
		if(!active){
			Libs.SetActive(this.no_filter_, false);
        }

		NGUILibs.updateAllWidgetNGUI(this.transform);
	}

	/// <summary>
	/// Counts what a filter would keep without touching the list or any field; null or empty input
	/// gives 0.
	/// </summary>
	public int getItemCount(Param.User.UserPresent[] presents, ePresentFilter filter){
		if(null == presents){
			return 0;
		}
		if(presents.Length <= 0){
			return 0;
		}
		var items = this.filtering(filter, presents);
		return (int)items.Count;
	}


	/// <summary>
	/// フィルター設定と設定時の各種ページング
	/// </summary>
	private void setFilter(ePresentFilter filter){
		// filtering never returns null, so reading Count is fine even when org_presents_ is null.
		this.now_presents_ = filtering(filter, this.org_presents_);
		if(this.now_presents_.Count <= 0){
			Libs.SetActive(this.no_filter_, true);
			setPage(0);
			// The receive-all button is disabled when the filter matches nothing. max_page_ keeps
			// its earlier value here.
			this.buttons_[(int)eBtn.All].isEnabled = false;
		}else{

			this.now_presents_.Sort(sort);

			Libs.SetActive(this.no_filter_, false);
			// ページ数再計算
			this.max_page_ = Mathf.CeilToInt((float)this.now_presents_.Count / (float)ONE_PAGE_NUM)  -1;
			setPage(0);
		}

		// The arrows show only when there is more than one page.
		Libs.SetActive(this.buttons_[(int)eBtn.Left].gameObject, this.max_page_ >= 1);
		Libs.SetActive(this.buttons_[(int)eBtn.Right].gameObject, this.max_page_ >= 1);

        this.now_page_label_.text = (now_page_ + 1).ToString();
        this.max_page_label_.text = (max_page_ + 1).ToString();

        if (null != filter_text_)
        {
            // The message id is offset by the filter's enum value, so Card (2) reads message
            // 2403002.
            this.filter_text_.text = GP.getMsg(2403000 + (int)filter);
        }
	}

	/// <summary>
	/// ページを設定
	/// </summary>
	private void setPage(int page)
	{
		this.list_.Clear();
		this.items_ = new List<ItemBase>();

		// 現在のページを設定
		this.now_page_ = page;

		// ページの要素を作成
		int start = page * ONE_PAGE_NUM;
		// A slice of at most ONE_PAGE_NUM entries; for example, page 2 of 23 entries covers
		// indexes 20 to 22.
		for(int i = start, e = Mathf.Min(start + ONE_PAGE_NUM, this.now_presents_.Count);i < e;++i)
		{
			var data = this.now_presents_[i];
			var item = ItemBase.create(data.present_type, data.present_value);
			// Entries with no row object or no list object are skipped, so a page can show fewer
			// rows than its slice.
			if(null == item){
				continue;
			}
			var obj = this.list_.Add((int)(item.ResType));
			if(null == obj){
				continue;
			}
			item.setup(obj, data);
			// Each row's remuneration button is routed to onClickItem right after the row joins
			// items_.
			this.items_.Add(item);

			// 投げ銭ボタンの配置
			NGUILibs.registerButtonMsgNGUI(item.RemunerationBtn, this.gameObject, "onClickItem", UIButtonMessage.Trigger.OnClick );
		}
		
        // ページ設定Index更新
        this.now_page_label_.text = (now_page_ + 1).ToString();

		if(null != this.list_.Panel){
			this.list_.Panel.ResetPosition();
		}
		this.list_.Reposition();
	}

	/// <summary>
	/// 左右ボタン処理
	/// </summary>
	IEnumerator movePage(int offset)
	{
		this.IsMoving = true;
		Sound.Instance.playSE(Sound.eSERoot.SE008);

		// Wraps around: -1 from page 0 goes to max_page_, and +1 from max_page_ goes back to 0.
		var next = this.now_page_ + offset;
		if(next < 0){
			next = this.max_page_;
		}
		if(next > this.max_page_){
			next = 0;
		}

		this.setPage(next);
		// IsMoving is cleared only after the Libs.GC coroutine completes, so presses made during
		// it are ignored.
		yield return StartCoroutine(Libs.GC());

		this.IsMoving = false;
	}

	/// <summary>
	/// フィルタリング処理
	/// </summary>
	private List<Param.User.UserPresent> filtering(ePresentFilter filter, Param.User.UserPresent[] presents){
		var items = new List<Param.User.UserPresent>();
		if(null == presents){
			return items;
		}

		foreach(var present in presents)
		{
			// Set to true when the chosen filter rejects the present. Each filter_only_ helper
			// returns true for every type except its own.
			bool invalid = false;
			if(null == present){
				continue;
			}

			switch(filter)
			{
			// All keeps every non-null entry.
			case ePresentFilter.All:
				break;
			case ePresentFilter.MP:
				invalid |= this.filter_only_mp(present);
				break;
			case ePresentFilter.Card:
				invalid |= this.filter_only_card(present);
				break;
			case ePresentFilter.Ether:
				invalid |= this.filter_only_ether(present);
				break;
			case ePresentFilter.Jewel:
				invalid |= this.filter_only_jewel(present);
				break;
			case ePresentFilter.Medal:
				invalid |= this.filter_only_medal(present);
				break;
			}
			
			// 範囲外なら飛ばす
			if(invalid){
				continue;
			}
			items.Add(present);
		}
		return items;
	}

	// ***************************************
	// デリゲート
	// ***************************************
	
	/// <summary>
	/// ボタン
	/// </summary>
	private void onClick(GameObject obj)
	{
		if(null == this.buttons_){
			return;
		}
		// リストにキャストしてもらう
		for(int i = 0;i < (int)eBtn.MAX; i++)
		{
			if(null == this.buttons_[i]){
				continue;
			}
			if(this.buttons_[i].gameObject == obj)
			{
				// Left and Right change pages here. Filter and All go to OnClickCB with their eBtn
				// index, 0 and 1.
				switch((eBtn)i)
				{
				case Menu_Present_Top.eBtn.Left:
					if(false == this.IsMoving){
						base.StartCoroutine( this.movePage(-1));
					}
					break;
				case Menu_Present_Top.eBtn.Right:
					if(false == this.IsMoving){
						base.StartCoroutine( this.movePage(+1));
					}
					break;
				default:
					if(null != this.OnClickCB){
						this.OnClickCB.Invoke(i);
					}
					break;
				}
				// Stops at the first matching slot, so one click triggers at most one action.
				break;
			}
		}
	}

	/// <summary>
	/// 投げ銭ボタン
	/// </summary>
	private void onClickItem(GameObject obj)
	{
		// Only the current page's rows are searched, because items_ is rebuilt for each page.
		if(null == this.OnClickItemCB){
			return;
		}
		// リストにキャストしてもらう
		foreach (var itr in items_) {
			if (itr.RemunerationBtn.transform.gameObject == obj)
			{
				// Passes the present's id, not the row index.
				this.OnClickItemCB.Invoke(itr.Data.present_id);
				break;
			}
		}
	}


	// ***************************************
	// フィルタリング処理
	// ***************************************

	// カード以外のものをフィルタリング
	private bool  filter_only_card(Param.User.UserPresent present) {
		return !(present.present_type == (int)ePresentPrizeType.Card);
	}
	
	private bool  filter_only_mp(Param.User.UserPresent present) {
		return !(present.present_type == (int)ePresentPrizeType.MP);
	}

	private bool  filter_only_ether(Param.User.UserPresent present) {
		return !(present.present_type == (int)ePresentPrizeType.Ether);
	}

	private bool  filter_only_jewel(Param.User.UserPresent present) {
		return !(present.present_type == (int)ePresentPrizeType.Jewel);
	}

	private bool  filter_only_medal(Param.User.UserPresent present) {
		return !(present.present_type == (int)ePresentPrizeType.Medal);
	}

	// カード以外のものをフィルタリング
	private bool  filter_not_card(Param.User.UserPresent present) {
		return (present.present_type == (int)ePresentPrizeType.Card);
	}

	// カードとマジックポイント以外のものをフィルタリング
	private bool  filter_not_card_mp(Param.User.UserPresent present) {
		return (present.present_type == (int)ePresentPrizeType.Card || present.present_type == (int)ePresentPrizeType.MP);
	}

	// マジックポイント以外のものをフィルタリング
	private bool filter_not_mp(Param.User.UserPresent present) {
		return (present.present_type == (int)ePresentPrizeType.MP);
	}

	// ***************************************
	// ソートで使用するデリゲート
	// ***************************************
	/**
	 * プレゼントボックスのソートに使用するコールバック関数
	 **/
	private int sort(Param.User.UserPresent a, Param.User.UserPresent b){
		// Sorts by ascending age, newest first. The difference is truncated to int, so for example
		// ages 10.2 and 10.9 compare as equal (0), and this comparer does not fix their relative
		// order.
		return (int)(a.total_second - b.total_second);
	}
}
