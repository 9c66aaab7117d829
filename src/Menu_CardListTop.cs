/*
 * Shows a paged, filterable grid of cards with collection stats and opens a card's detail through
 * a callback. Setup must run first: it loads the row prefab, finds the labels and page buttons,
 * restores the filter checkboxes from CardListManager, and then builds the list. CardListSetup
 * rebuilds filter_card_id from card_data_ using the faction and rarity filters held by
 * CardListManager, computes maxPage, and lays out up to ten rows of five cards for nowPage. The
 * checkbox handlers, the page buttons and the detail arrows all change nowPage or the filters,
 * mirror nowPage into CardListManager.NowPage and then rebuild the visible rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CardSearch;
using Gacha;
using Param;

public class Menu_CardListTop : MonoBehaviour
{
	private const int CARD_LIST_ONE_PAGE_NUM = 50;		//カードリストの1ページあたりのカード表示の最大数
	private const int CARD_LIST_ONE_LINE_NUM = 5;		//カードリストの1行あたりのカード表示の最大数
	/// <summary>
	/// Ten rows of five make one page of fifty, so createCardListItem stops after this many rows.
	/// </summary>
	private const int CARD_LIST_ITEM_NUM = 10;			//1ページあたりに使用するitemの数(1スクロールあたりにスキップする数)

	/// <summary>
	/// FactRed through RareLR (0 to 8) index filterBtn and filterBtnCol and are the btn_id values
	/// passed to activeFactBtnAllOff and activeRereAllOff. Left and Right start again at 0 to index
	/// buttons_, so they share values with FactRed and FactBlue.
	/// </summary>
	public enum eBtn{
		FactRed = 0,
		FactBlue,
		FactGreen,
		RareN,
		RareHN,
		RareR,
		RareHR,
		RareSR,
		RareLR,
		MAX,

		/// <summary>
		/// The indices of the page buttons in buttons_, from 0 again.
		/// </summary>
		Left = 0,
		Right,

		BtnMax,
	}

	private ScrollList list_;	//!<スクロールリスト
	/// <summary>
	/// Holds only the rows of the current page, in display order; onClickCard walks them in this
	/// order to turn a button back into an index in filter_card_id.
	/// </summary>
	private List<Menu_CardListItem> items_;
	private int[] filter_card_id;		//フィルタリング後の対象のカードの配列
	/// <summary>
	/// Zero-based page index, copied into CardListManager.NowPage whenever it changes so that Setup
	/// can restore it later.
	/// </summary>
	private int nowPage;
	/// <summary>
	/// Zero-based index of the last page, derived from the filtered count in CardListSetup.
	/// </summary>
	private int maxPage;
	private UILabel nowPageLabel;	//!<現在のページ数*/
	private UILabel maxPageLabel;	//!<最大のページ数*/
	private UIButton[] buttons_;
	private UICheckbox[]	filterBtn;							//!<フィルターチェックボックス
	private BoxCollider[]	filterBtnCol;						//!<フィルターチェックボックス（コリジョン制御用）
	//カード情報の初期化*/
	private UILabel	getCardNumLabel;						//!<カードの取得数*/
	private UILabel	getCardPercentLabel;					//!<カードの取得率の表示*/
	private UILabel	getPocketNumLabel;						//!<ポケットインの取得数*/
	private UILabel	getPocketPercentLabel;					//!<ポケットインの取得率の表示*/

	/// <summary>
	/// Unfiltered card data passed to Setup; every rebuild filters it again rather than filtering
	/// the previous result.
	/// </summary>
	private Param.Card.CardData[] card_data_;

	private bool IsMovingPage;								//!<ページ移動フラグ

	public Libs.SelectCB OnClickCardCB;						//!<カードをクリックしたときのコールバック

	/// <summary>
	/// スクロールリストを作成.
	/// </summary>
	void Awake()
	{
		// The scroll list is attached to the scene object named drugpanel; ItemPrefab gets one
		// empty slot here that Setup fills with the row prefab.
		list_ = Libs.attachComponent<ScrollList>(GameObject.Find("drugpanel").gameObject);	//スクロールリストを作成
		list_.initialize("drugpanel");
		list_.ItemPrefab = new GameObject[1];
	}
	
	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Turns the pocket icon on for every slot showing card_id. Only rows of the current page are
	/// searched, so cards on other pages change only when their page is rebuilt.
	/// </summary>
	public void updatePocket(int card_id)
	{
		foreach(Menu_CardListItem item in items_)
		{
			int[] item_card_id = item.getItemCardID();
			for(int i = 0 ; i < item_card_id.Length ; i++)
			{
				if(item_card_id[i] == card_id)
				{
					item.setPocketIcon(i, true);
				}
			}
		}
	}

	/// <summary>
	/// Same search as updatePocket, but turns the pocket icon off.
	/// </summary>
	public void updateReSummon(int card_id)
	{
		foreach(Menu_CardListItem item in items_)
		{
			int[] item_card_id = item.getItemCardID();
			for(int i = 0 ; i < item_card_id.Length ; i++)
			{
				if(item_card_id[i] == card_id)
				{
					item.setPocketIcon(i, false);
				}
			}
		}
	}

	/// <summary>
	/// カードリスト画面の初期設定.
	/// </summary>
	/// <param name="card_data_array">Card data array.</param>
	/// <param name="card_id_array">Card identifier array.</param>
	public void Setup(Param.Card.CardData[] card_data_array, int[] card_id_array)
	{
		// Clears the move flag in case a page coroutine was stopped before it could reset it.
		IsMovingPage = false;
		// Resumes on the page last stored in CardListManager; CardListSetup below uses it as the
		// start page.
		nowPage = Singleton<CardListManager>.Instance.NowPage;

		card_data_ = card_data_array;

		GameObject buffObj = Resources.Load("Prefabs/NGUI/Item/user/user_cardlist_item") as GameObject;
		list_.ItemPrefab[0] = buffObj;

		buttons_ = new UIButton[(int)eBtn.BtnMax];
		buttons_[(int)eBtn.Left] = Libs.getChildComponent<UIButton>(this.transform, "page/BTN_l");
		buttons_[(int)eBtn.Right] = Libs.getChildComponent<UIButton>(this.transform, "page/BTN_r");
		// Both page buttons send onClick to this object; onClick tells them apart by comparing
		// GameObjects.
		NGUILibs.registerButtonAllMsgNGUI(buttons_, this.gameObject, "onClick");

		// Runs before the page labels are found because it only needs the info labels, which it
		// looks up itself.
		updateCardListInfo(card_id_array);
		
		// The page labels and buttons_ must be set before CardListSetup, because updatePageLabel
		// writes to them.
		nowPageLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(this.transform , "page/page_num/now")) as UILabel;
		maxPageLabel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(this.transform , "page/page_num/max")) as UILabel;
		
		// ボタンラベル文字列設定
		UILabel	buff = Libs.attachComponent<UILabel>(Libs.getChildGameObject(this.transform , "filter/BTN_factred/Label")) as UILabel;
		if (buff != null) 
			buff.text = GP.getMsg(2700000);
		buff = Libs.attachComponent<UILabel>(Libs.getChildGameObject(this.transform , "filter/BTN_factblue/Label")) as UILabel;
		if (buff != null) 
			buff.text = GP.getMsg(2700001);
		buff = Libs.attachComponent<UILabel>(Libs.getChildGameObject(this.transform , "filter/BTN_factgreen/Label")) as UILabel;
		if (buff != null) 
			buff.text = GP.getMsg(2700002);
		
		// チェックボックス系初期化
		initFilterBtn();
		initFilterBtnCol();

		// Builds the list last, once every label, button and checkbox is in place.
		CardListSetup();
	}

	//カードリストの情報の更新
	public void updateCardListInfo(int[] card_id_array)
	{
		if(getCardNumLabel == null){getCardNumLabel = Libs.getChildComponent<UILabel>(this.transform , "info/01_get_card/num");}
		if(getCardPercentLabel == null){getCardPercentLabel = Libs.getChildComponent<UILabel>(this.transform , "info/01_get_card/percent");}
		if(getPocketNumLabel == null){getPocketNumLabel = Libs.getChildComponent<UILabel>(this.transform , "info/02_pocketin/num");}
		if(getPocketPercentLabel == null){getPocketPercentLabel = Libs.getChildComponent<UILabel>(this.transform , "info/02_pocketin/percent");}
		
		// The total comes from the passed id array, while the number of acquired cards and its
		// rate come from GP.
		int maxCardNum = card_id_array.Length;
		int getCardNum = GP.Instance.ComplateGetCardNum;
	
		int collectPocketNum = 0;//pocketin用のカウントをtotalで求める
		// Counts how many of the given ids have an entry in CardListManager's pocket data.
		for(int i = 0 ; i < card_id_array.Length ; i++)
		{
			int card_id = card_id_array[i];
			if(Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_id))
			{
				collectPocketNum++;
			}
		}
		
		getCardNumLabel.text = getCardNum.ToString() + "/" + maxCardNum.ToString();
		getCardPercentLabel.text = GP.Instance.ComplateRate_ALL.ToString() + "%";
		getPocketNumLabel.text = collectPocketNum.ToString() + "/" + maxCardNum.ToString();
		// getPercentStr returns 0% when the array is empty instead of dividing by zero.
		getPocketPercentLabel.text = getPercentStr(collectPocketNum, maxCardNum);
	}

	/// <summary>
	/// カードリストの設定.
	/// </summary>
	void CardListSetup()
	{
		createFilterCardIDArray();
		// Integer division gives the last zero-based page. Example: 101 cards gives 100/50 = 2, so
		// three pages; 50 cards give 49/50 = 0, one page. With no cards, C# truncates -1/50 to 0,
		// so there is still one empty page.
		maxPage = (filter_card_id.Length - 1)/CARD_LIST_ONE_PAGE_NUM;//ページは0から始まる
		updatePageLabel();
		createCardListItem();

		StartCoroutine(Libs.GC());
	}

	/// <summary>
	/// 一行毎にカードリストのアイテムを作成.
	/// </summary>
	private void createCardListItem()
	{
		list_.Clear();	
		items_ = new List<Menu_CardListItem>();
		items_.Clear();

		//page_no毎に作成
		int total_card_no = nowPage*CARD_LIST_ONE_PAGE_NUM;
		int itemCount = 0;
		int tmpCount = 0;
		int[] tmpOneItem = new int[0];
		for(int j = total_card_no ; j < filter_card_id.Length ; j++)
		{
			//一行目*****************************************************************
			if(j+CARD_LIST_ONE_LINE_NUM < filter_card_id.Length && tmpCount == 0)
			{
				tmpOneItem = new int[CARD_LIST_ONE_LINE_NUM];
			}
			else if(tmpCount == 0)
			{
				int num = filter_card_id.Length - j;
				tmpOneItem = new int[num];
			}
			if(tmpCount < tmpOneItem.Length)
			{
				tmpOneItem[tmpCount] = filter_card_id[j];
				tmpCount++;
			}
			//一行うまった所でアイテム登録
			if((tmpCount >= tmpOneItem.Length) || (j == filter_card_id.Length-1))
			{
				GameObject item = list_.Add(0, false);
				Menu_CardListItem item_obj = new Menu_CardListItem();
				// The new flags are computed per row, in the same slot order as tmpOneItem.
				bool[] new_flg_array = getNewFlgArray(tmpOneItem);
				item_obj.setup(item, tmpOneItem, new_flg_array);

				items_.Add(item_obj);
				//ボタンにクリック時のメッセージを登録
				for(int k = 0 ; k < CARD_LIST_ONE_LINE_NUM ; k++)
				{
					UIButton btn = Libs.getChildComponent<UIButton>(item.transform, "card" + (k+1).ToString());
					if(btn != null)
					{
						NGUILibs.registerButtonMsgNGUI(btn.gameObject, this.gameObject, "onClickCard");
					}
				}
				tmpCount = 0;
				tmpOneItem = null;

				//**対象カード一行毎のループ
				itemCount++;
				// Ten rows of five fill one 50-card page, so the loop stops here instead of
				// running on into the next page.
				if(itemCount >= CARD_LIST_ITEM_NUM){break;}//CARD_LIST_ITEM_NUM行作ったら一旦終了
			}
		}
		// Scrolls back to the top after the rows are replaced.
		if(list_.Panel != null)
		{
			list_.Panel.ResetPosition();
		}
		list_.Reposition();
	}

	/// <summary>
	/// 1枚ずつ取得して、 new表示フラグの配列を作成
	/// </summary>
	/// <returns>The new flg array.</returns>
	/// <param name="card_id_array">Card identifier array.</param>
	private bool[] getNewFlgArray(int[] card_id_array)
	{
		int num = card_id_array.Length;
		bool[] flg_array = new bool[num];

		//一応Nullチェック
		if(GP.Instance.localSaveData.get_card_id == null)
		{
			//保存データが無い場合は取得済みのカードを全てnew扱いにする
			for(int i = 0 ; i < num ; i++)
			{
				int card_id = card_id_array[i];
				Param.CardList.CardListData data = null;
				if(Singleton<CardListManager>.Instance.card_list_data_.TryGetValue(card_id, out data))
				{
					if(data.is_get_card == 1)
					{
						flg_array[i] = true;
					}
					else
					{
						flg_array[i] = false;
					}
				}
				else
				{
					flg_array[i] = false;
				}
			}
			return flg_array;
		}
		
		// With a saved list, ids already saved are not new even if acquired.
		for(int i = 0 ; i < num ; i++)
		{
			if(!GP.Instance.localSaveData.get_card_id.Contains(card_id_array[i]))
			{
				int card_id = card_id_array[i];
				Param.CardList.CardListData data = null;
				if(Singleton<CardListManager>.Instance.card_list_data_.TryGetValue(card_id, out data))
				{
					if(data.is_get_card == 1)
					{
						flg_array[i] = true;
					}
					else
					{
						flg_array[i] = false;
					}
				}
				else
				{
					flg_array[i] = false;
				}
			}
			else
			{
				flg_array[i] = false;
			}
		}
		return flg_array;
	}
	
	//_____フィルタリングボタン関連_____**************************************************************************************************
	//チェックボックスの情報を初期化する
	private void initFilterBtn()
	{
		Transform pare = this.transform;
		// 9 equals eBtn.MAX, one slot for each faction and rarity button.
		filterBtn = new UICheckbox[9];
		UICheckbox buff = null;

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_factblue");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.FactBlue] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactBlue))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_factgreen");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.FactGreen] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactGreen))
			{
				buff.isChecked = true;
			}
		}
		
		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_factred");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.FactRed] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactRed))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare1");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.RareN] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareN))
			{
				buff.isChecked = true;
			}
		}
		
		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare2");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.RareHN] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareHN))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare3");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.RareR] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareR))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare4");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.RareHR] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareHR))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare5");
		if(buff != null)
		{
			//チェック状態の初期化
			filterBtn[(int)eBtn.RareSR] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareSR))
			{
				buff.isChecked = true;
			}
		}

		buff = Libs.getChildComponent<UICheckbox>(pare, "filter/BTN_rare6");
		if(buff != null)
		{
			//チェック状態の初期化
			buff.eventReceiver = this.gameObject;
			buff.functionName = null;
			filterBtn[(int)eBtn.RareLR] = buff;
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareLR))
			{
				buff.isChecked = true;
			}
		}
	}

	//BoxColliderの情報の初期化
	private void initFilterBtnCol()
	{
		Transform pare = this.transform;
		// Same 9-slot indexing by eBtn as filterBtn.
		filterBtnCol = new BoxCollider[9];
		BoxCollider buff = null;

		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_factblue");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactBlue))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.FactBlue] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_factgreen");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactGreen))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.FactGreen] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_factred");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.FactRed))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.FactRed] = buff;
		}

		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare1");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareN))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareN] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare2");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareHN))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareHN] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare3");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareR))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareR] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare4");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareHR))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareHR] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare5");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareSR))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareSR] = buff;
		}
		
		buff = Libs.getChildComponent<BoxCollider>(pare, "filter/BTN_rare6");
		if(buff != null)
		{
			//チェック状態の初期化
			if(Singleton<CardListManager>.Instance.getFilter(CardListManager.eFilter.RareLR))
			{
				buff.enabled = false;
			}
			filterBtnCol[(int)eBtn.RareLR] = buff;
		}
	}
	
	//カードリスト編集中だけ滅法点灯させる
	public void setCheckBoxCollBack(bool set_flg)
	{
		//color
		if(filterBtn[(int)eBtn.FactBlue] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.FactBlue].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.FactBlue].functionName = "OnActivateFactBlue";
			}
			else
			{
				filterBtn[(int)eBtn.FactBlue].eventReceiver = null;
				filterBtn[(int)eBtn.FactBlue].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.FactGreen] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.FactGreen].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.FactGreen].functionName = "OnActivateFactGreen";
			}
			else
			{
				filterBtn[(int)eBtn.FactGreen].eventReceiver = null;
				filterBtn[(int)eBtn.FactGreen].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.FactRed] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.FactRed].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.FactRed].functionName = "OnActivateFactRed";
			}
			else
			{
				filterBtn[(int)eBtn.FactRed].eventReceiver = null;
				filterBtn[(int)eBtn.FactRed].functionName = null;
			}
		}

		if(filterBtn[(int)eBtn.RareN] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareN].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareN].functionName = "OnActivateRareN";
			}
			else
			{
				filterBtn[(int)eBtn.RareN].eventReceiver = null;
				filterBtn[(int)eBtn.RareN].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.RareHN] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareHN].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareHN].functionName = "OnActivateRareHN";
			}
			else
			{
				filterBtn[(int)eBtn.RareHN].eventReceiver = null;
				filterBtn[(int)eBtn.RareHN].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.RareR] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareR].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareR].functionName = "OnActivateRareR";
			}
			else
			{
				filterBtn[(int)eBtn.RareR].eventReceiver = null;
				filterBtn[(int)eBtn.RareR].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.RareHR] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareHR].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareHR].functionName = "OnActivateRareHR";
			}
			else
			{
				filterBtn[(int)eBtn.RareHR].eventReceiver = null;
				filterBtn[(int)eBtn.RareHR].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.RareSR] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareSR].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareSR].functionName = "OnActivateRareSR";
			}
			else
			{
				filterBtn[(int)eBtn.RareSR].eventReceiver = null;
				filterBtn[(int)eBtn.RareSR].functionName = null;
			}
		}
		if(filterBtn[(int)eBtn.RareLR] != null)
		{
			if(set_flg)
			{
				filterBtn[(int)eBtn.RareLR].eventReceiver = this.gameObject;
				filterBtn[(int)eBtn.RareLR].functionName = "OnActivateRareLR";
			}
			else
			{
				filterBtn[(int)eBtn.RareLR].eventReceiver = null;
				filterBtn[(int)eBtn.RareLR].functionName = null;
			}
		}
	}

	/// <summary>
	/// フィルター(陣営)系のチェックボタンが押された時のハンドラ.
	/// </summary>
	/// <param name="isCheck">If set to <c>true</c> is check.</param>
	private void OnActivateFactBlue(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.FactBlue);

			filterBtnCol[(int)eBtn.FactBlue].enabled = false;
			// The coroutine has no yield before its loop, so StartCoroutine unchecks the other
			// boxes right away, before the list is rebuilt. The argument 1 must equal
			// eBtn.FactBlue so this box is skipped.
			StartCoroutine(activeFactBtnAllOff(1));
			// Page 0 is stored both locally and in CardListManager, because the old page may not
			// exist in the new filtered list.
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.FactBlue);
			filterBtnCol[(int)eBtn.FactBlue].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateFactBlue, for FactGreen (index 2).
	/// </summary>
	private void OnActivateFactGreen(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.FactGreen);

			filterBtnCol[(int)eBtn.FactGreen].enabled = false;
			StartCoroutine(activeFactBtnAllOff(2));
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.FactGreen);
			filterBtnCol[(int)eBtn.FactGreen].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateFactBlue, for FactRed (index 0).
	/// </summary>
	private void OnActivateFactRed(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.FactRed);

			filterBtnCol[(int)eBtn.FactRed].enabled = false;
			StartCoroutine(activeFactBtnAllOff(0));
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.FactRed);
			filterBtnCol[(int)eBtn.FactRed].enabled = true;
		}
	}
	
	/// <summary>
	/// フィルター(レアリティ）系のチェックボタンが押された時のハンドラ.
	/// </summary>
	/// <param name="isCheck">If set to <c>true</c> is check.</param>
	private void OnActivateRareN(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareN);

			filterBtnCol[(int)eBtn.RareN].enabled = false;
			activeRereAllOff(3);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareN);
			filterBtnCol[(int)eBtn.RareN].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateRareN, for index 4 (RareHN).
	/// </summary>
	private void OnActivateRareHN(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareHN);

			filterBtnCol[(int)eBtn.RareHN].enabled = false;
			activeRereAllOff(4);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareHN);
			filterBtnCol[(int)eBtn.RareHN].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateRareN, for index 5 (RareR).
	/// </summary>
	private void OnActivateRareR(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareR);

			filterBtnCol[(int)eBtn.RareR].enabled = false;
			activeRereAllOff(5);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareR);
			filterBtnCol[(int)eBtn.RareR].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateRareN, for index 6 (RareHR).
	/// </summary>
	private void OnActivateRareHR(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareHR);

			filterBtnCol[(int)eBtn.RareHR].enabled = false;
			activeRereAllOff(6);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareHR);
			filterBtnCol[(int)eBtn.RareHR].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateRareN, for index 7 (RareSR).
	/// </summary>
	private void OnActivateRareSR(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareSR);

			filterBtnCol[(int)eBtn.RareSR].enabled = false;
			activeRereAllOff(7);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareSR);
			filterBtnCol[(int)eBtn.RareSR].enabled = true;
		}
	}
	/// <summary>
	/// Same flow as OnActivateRareN, for index 8 (RareLR).
	/// </summary>
	private void OnActivateRareLR(bool isCheck)
	{
		if(isCheck)
		{
			Singleton<CardListManager>.Instance.setFilter(CardListManager.eFilter.RareLR);

			filterBtnCol[(int)eBtn.RareLR].enabled = false;
			activeRereAllOff(8);
			Singleton<CardListManager>.Instance.NowPage = nowPage = 0;
			CardListSetup();	//一旦リストを作りなおす
		}
		else
		{
			Singleton<CardListManager>.Instance.deleteFilter(CardListManager.eFilter.RareLR);
			filterBtnCol[(int)eBtn.RareLR].enabled = true;
		}
	}
	//______________

	/// <summary>
	/// Ons the click.
	/// </summary>
	/// <param name="obj">Object.</param>
	private void onClick(GameObject obj)
	{
		if(buttons_ == null){return;}

		//ページの左右移動
		for(int i = 0 ; i < (int)eBtn.BtnMax ; i++)
		{
			if(buttons_[i] == null){continue;}

			if(buttons_[i].gameObject == obj)
			{
				// Presses during a page move are ignored.
				switch(i)
				{
				// IsMovingPage stays true until movePage finishes its GC wait, so repeated taps
				// cannot stack page moves.
				case (int)eBtn.Left: if(!IsMovingPage){ StartCoroutine(movePage(-1)); }break;
				case (int)eBtn.Right: if(!IsMovingPage){ StartCoroutine(movePage(1)); }break;
				default:break;
				}
				return;
			}
		}
	}

	/// <summary>
	/// fact btn全消し.
	/// </summary>
	/// <param name="btn_id">Btn identifier.</param>
	IEnumerator activeFactBtnAllOff(int btn_id)
	{
		for(int i = 0 ; i < filterBtn.Length ; i++)
		{
			if(i == 0 || i == 1 || i == 2)
			{
				if(btn_id == i)
					continue;//自分自身は対象に含めない
				if(filterBtn[i] != null)
					filterBtn[i].isChecked = false;	//イベントハンドラを呼ばない
			}
		}
		yield break;
	}

	/// <summary>
	/// rere btn全消し.
	/// </summary>
	/// <param name="btn_id">Btn identifier.</param>
	void activeRereAllOff(int btn_id)
	{
		for(int i = 0 ; i < filterBtn.Length ; i++)//すべてのボタン情報
		{
			if(i == 3 || i == 4 || i == 5 || i == 6 || i == 7 || i == 8)
			{
				if(btn_id == i)
					continue;	//自分自身は対象に含めない
				if(filterBtn[i] != null)
					filterBtn[i].isChecked = false;	//イベントハンドラを呼ばない
			}
		}
	}
	
	/// <summary>
	/// フィルターで絞り込んだカードIDの配列を作成する
	/// </summary>
	private void createFilterCardIDArray()
	{
		//フィルタリングされた数の取得
		int filter_num = getFilterNum();
		filter_card_id = getFilterCardIDArray(filter_num);//フィルター対応表取得
	}

	/// <summary>
	/// Counts cards that pass both the faction test (mode 0) and the rarity test (mode 1), using
	/// the values CardListManager returns for its current filters.
	/// </summary>
	private int getFilterNum()
	{
		//フィルタリングされた数を取得
		int num = 0;
		for(int i = 0 ; i < card_data_.Length ; i++)
		{
			//Filter系算出と正当性確認
			CardListManager.eFilter filter_fact = Singleton<CardListManager>.Instance.getFilterFact();
			int fixFilterCommonFact = Singleton<CardListManager>.Instance.getFilterToParamCommonFaction();
			if(Singleton<CardListManager>.Instance.getCardMatchFilter(card_data_[i] , 0 , fixFilterCommonFact , filter_fact))
			{
				//Filter系算出と正当性確認
				CardListManager.eFilter filter_rare = Singleton<CardListManager>.Instance.getFilterRare();
				int fixMatchRare = Singleton<CardListManager>.Instance.getMatchRare();
				if(Singleton<CardListManager>.Instance.getCardMatchFilter(card_data_[i] , 1 , fixMatchRare , filter_rare))
				{
					num++;
				}
			}
		}
		return num;
	}

	/// <summary>
	/// カードリストの配列取得
	/// </summary>
	/// <returns>The filter index array.</returns>
	private int[] getFilterCardIDArray(int filter_num)
	{
		int[] filter_card_id_array = new int[filter_num];
		int filter_num_count = 0;
		for(int i = 0 ; i < card_data_.Length ; i++)
		{
			//Filter系算出と正当性確認
			CardListManager.eFilter filter_fact = Singleton<CardListManager>.Instance.getFilterFact();
			int fixFilterCommonFact = Singleton<CardListManager>.Instance.getFilterToParamCommonFaction();
			if(Singleton<CardListManager>.Instance.getCardMatchFilter(card_data_[i] , 0 , fixFilterCommonFact , filter_fact))
			{
				//Filter系算出と正当性確認
				CardListManager.eFilter filter_rare = Singleton<CardListManager>.Instance.getFilterRare();
				int fixMatchRare = Singleton<CardListManager>.Instance.getMatchRare();
				if(Singleton<CardListManager>.Instance.getCardMatchFilter(card_data_[i] , 1 , fixMatchRare , filter_rare))
				{
					filter_card_id_array[filter_num_count] = card_data_[i].card_id;
					filter_num_count++;
				}
			}
		}
		return filter_card_id_array;
	}

	//_____ページ関連_____
	private IEnumerator movePage(int offset)
	{
		IsMovingPage = true;

		Sound.Instance.playSE(Sound.eSERoot.SE008);

		int next = nowPage + offset;
		if(next < 0)
			next = maxPage;
		if(next > maxPage)
			next = 0;
		setPage(next);

		yield return StartCoroutine(Libs.GC());
		IsMovingPage = false;
	}

	/// <summary>
	/// Stores the page in CardListManager too, so Setup restores it, then refreshes the labels and
	/// rebuilds the rows.
	/// </summary>
	private void setPage(int page)
	{
		//現在のpaage更新
		nowPage = page;
		Singleton<CardListManager>.Instance.NowPage = nowPage;
		//ページ表示の更新
		updatePageLabel();

		//アイテムの再更新
		createCardListItem();
	}

	/// <summary>
	/// Labels are one-based. Example: maxPage 2 and nowPage 0 show 1 of 3. Both arrows are hidden
	/// when there is only one page.
	/// </summary>
	private void updatePageLabel()
	{
		maxPageLabel.text = (maxPage+1).ToString();
		nowPageLabel.text = (nowPage+1).ToString();
		if(nowPage == 0 && maxPage == 0){ 
			buttons_[(int)eBtn.Left].gameObject.SetActive(false);
			buttons_[(int)eBtn.Right].gameObject.SetActive(false);
		}
		else{ 
			buttons_[(int)eBtn.Left].gameObject.SetActive(true);
			buttons_[(int)eBtn.Right].gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Gets the percent string.
	/// </summary>
	/// <returns>The percent string.</returns>
	/// <param name="num">Number.</param>
	/// <param name="max">Max.</param>
	private string getPercentStr(int num , int max)
	{
		float answer = (float)num/(float)max;
		answer = answer*100.0f;
		// A float division by zero does not throw, so the zero case is overwritten here after the
		// division.
		if(max == 0){answer = 0.0f;}//max=0の場合は0%
		answer = MMath.Floor(answer, 1);	//少数点第一位で切り捨て
		string get_cardPer = answer.ToString() + "%";
		return get_cardPer;
	}

	/// <summary>
	/// Numes to string.
	/// </summary>
	/// <returns>The to string.</returns>
	/// <param name="num">Number.</param>
	private string numToString(int num){
		return num.ToString("0000");
	}
	//_____ ____

	// カードをクリックした時の処理
	private void onClickCard(GameObject obj)
	{
		if(OnClickCardCB == null){return;}

		int filter_card_array_index = nowPage*CARD_LIST_ONE_PAGE_NUM;
		foreach(Menu_CardListItem item in items_)
		{
			for(int i = 0 ; i < CARD_LIST_ONE_LINE_NUM ; i++)
			{
				UIButton btn = Libs.getChildComponent<UIButton>(item.Root, "card" + (i+1).ToString());
				if(obj == btn.gameObject)
				{
					int card_id = filter_card_id[filter_card_array_index];
					if((Singleton<CardListManager>.Instance.card_list_data_.ContainsKey(card_id))
						&& (Singleton<CardListManager>.Instance.card_list_data_[card_id].is_get_card == 1))
					{
						Singleton<CardListManager>.Instance.DetailOpenAnim = CardListManager.eTweenAnim.Open;//最初は全面開き

						OnClickCardCB(card_id);
					}
					return;
				}
				// Counts one per slot, so the count is correct only because every row before the
				// clicked one is full; only the last row of a page can be short.
				filter_card_array_index++;//配列の加算
			}
		}
	}

	//検索しているカードリストの配列に対してのindex(インデックス)を取得する
	private int getFilterCardArrayIndex(int card_id)
	{
		//フィルタリングの対象ではない場合は先頭配列として進むようにする
		int filter_card_array_index = -1;
		for(int i = 0 ; i < filter_card_id.Length ; i++)
		{
			if(filter_card_id[i] == card_id)
			{
				filter_card_array_index = i;
				break;
			}
		}
		if(filter_card_array_index == -1)
		{
			filter_card_array_index = 0;
			Debug.Log("Warning!!:フィルタリングされた中に指定されたカードIDが存在しません.");
		}
		return filter_card_array_index;
	}

	// カード詳細から矢印でめくる処理
	public void detailPopupClickArrow(int select_card_id, CardListManager.eDetailPopupBtn popup_btn)
	{
		if(OnClickCardCB == null){return;}

		int filter_card_array_index = getFilterCardArrayIndex(select_card_id);

		//取得済みのカードが見つかるまで進める
		bool search_complete = false;
		int card_id = 0;
		// The loop stops only at a card with is_get_card == 1. Because it wraps, it can come back
		// to the starting card.
		while(!search_complete)
		{
			if(popup_btn == CardListManager.eDetailPopupBtn.Left){
				filter_card_array_index--;
				if(filter_card_array_index < 0){
					filter_card_array_index = filter_card_id.Length-1;
				}
				Singleton<CardListManager>.Instance.DetailOpenAnim = CardListManager.eTweenAnim.MoveInLeft;
			}
			else if(popup_btn == CardListManager.eDetailPopupBtn.Right){
				filter_card_array_index++;
				if(filter_card_array_index >= filter_card_id.Length){
					filter_card_array_index = 0;
				}
				Singleton<CardListManager>.Instance.DetailOpenAnim = CardListManager.eTweenAnim.MoveInRight;
			}
			
			card_id = filter_card_id[filter_card_array_index];
			if((Singleton<CardListManager>.Instance.card_list_data_.ContainsKey(card_id))
			   && (Singleton<CardListManager>.Instance.card_list_data_[card_id].is_get_card == 1))
			{
				search_complete = true;
			}
		}
		
		// Keeps the list behind the popup on the same page as the card being shown.
		int page = getCardIDToPage(card_id);
		if(nowPage != page){
			nowPage = page;
			setPage(page);
		}
		
		OnClickCardCB(filter_card_id[filter_card_array_index]);
	}

	//指定Cardがフィルタリングされたカードリストのどのページに存在するか
	private int getCardIDToPage(int card_id)
	{
		int page = -1;
		for(int i = 0 ; i < filter_card_id.Length ; i++)
		{
			if(filter_card_id[i] == card_id)
			{
				page = i/CARD_LIST_ONE_PAGE_NUM;
				break;
			}
		}
		if(page == -1)
		{
			Debug.Log("Warning!!:フィルタリングされた中に指定されたカードIDが存在しません.");
			page = 0;
		}
		return page;
	}

	//左右の矢印を表示するか
	public bool isArrowDraw(int card_id, CardListManager.eDetailPopupBtn arrowDir)
	{
		int filter_card_array_index = getFilterCardArrayIndex(card_id);
		bool leftflg = true;
		bool rightflg = true;

		bool search_complete = false;
		int serch_card_id = 0;
		while(!search_complete)
		{
			if(arrowDir == CardListManager.eDetailPopupBtn.Left){
				filter_card_array_index--;
				if(filter_card_array_index < 0){
					search_complete = true;
					leftflg = false;
					// continue goes back to the loop test, which is now false, so the out-of-range
					// index is never read.
					continue;//配列外を参照させない
				}
			}
			else if(arrowDir == CardListManager.eDetailPopupBtn.Right){
				filter_card_array_index++;
				if(filter_card_array_index >= filter_card_id.Length){
					search_complete = true;
					rightflg = false;
					continue;
				}
			}

			serch_card_id = filter_card_id[filter_card_array_index];
			if((Singleton<CardListManager>.Instance.card_list_data_.ContainsKey(serch_card_id))
			   && (Singleton<CardListManager>.Instance.card_list_data_[serch_card_id].is_get_card == 1))
			{
				search_complete = true;
			}
		}
		bool flg = true;
		if(arrowDir == CardListManager.eDetailPopupBtn.Left){
			flg = leftflg;
		}
		else if(arrowDir == CardListManager.eDetailPopupBtn.Right){
			flg = rightflg;
		}
		return flg;
	}
}
