/*
 * Drives the friend screen: a top list of friends plus search and follower views, each shown in
 * one of four root panels. Awake caches the three top tab buttons, the count labels and the roots.
 * setMode clears the rows and activates a root through setupRoot, which rebinds the scroll list,
 * search buttons and text input to that root; it then sets which buttons are enabled. setup fills
 * the active list with one row per non-null friend record, so it must follow setMode. Button, row
 * and input events come back as indexes through OnClickCB, OnSelectFriendCB and OnSelectUser, and
 * submitted text is kept in LastInputString.
 */
using UnityEngine;
using System.Collections.Generic;

// MenuState_Friend_Top
public class Menu_FriendTop : MonoBehaviour
{
	/// <summary>
	/// Screen states passed to setMode. BaseTop, Search_Top and Follower_Top are top modes that
	/// setMode records in FriendManager.RootMode; the Search_ sub modes leave RootMode as it was.
	/// </summary>
	public enum eMode
	{
		BaseTop,
		Search_Top,
		Search_Pick,
		Search_LV,
		Search_Name,
		Follower_Top
	}
	
	/// <summary>
	/// Indexes into buttons_ and the int values OnClickCB receives. The first three are top tabs
	/// bound once in Awake; lv, name, pick and run_search are rebound from the active root on every
	/// setupRoot. MAX sizes the array.
	/// </summary>
	public enum eBtn
	{
		base_top,
		search_top,
		follower_top,
		lv,
		name,
		pick,
		run_search,
		
		MAX
	}
	
	/// <summary>
	/// Indexes into roots_. Search_Top and Follower_Top both show the FriendSearch_Pick root; only
	/// the tab states and the start label tell them apart.
	/// </summary>
	private enum eRoot
	{
		FriendList,
		FriendSearch_LV,
		FriendSearch_Name,
		FriendSearch_Pick,
		
		MAX
	}
	
	private enum eLabel
	{
		now_num,
		max_num,

		MAX
	}
	
	public string LastInputString { get; private set; }
	
	/// <summary>
	/// Wraps one clickable object with its optional checkbox and button. A null root leaves every
	/// field null, so setEnable and checkOnly then do nothing.
	/// </summary>
	private class Button
	{
		public UICheckbox check;
		public GameObject root;		// ボタンのROOTになるObj
		public UIButton button;
		
		public Button(GameObject root)
		{
			if(root != null)
			{
				this.root = root;
				this.check = root.GetComponent< UICheckbox >();
				this.button = root.GetComponent<UIButton>();
			}
		}
		
		/// <summary>
		/// The checkbox is the inverse of is_enable: a disabled entry shows as checked, which is
		/// how the current tab or search type is marked, while the button widgets and root collider
		/// stop taking clicks.
		/// </summary>
		public void setEnable(bool is_enable)
		{
			if(this.check != null)
			{
				this.check.isChecked = !is_enable;
			}
			
			if(this.button != null)
			{
				NGUILibs.setButtonEnableAll(this.button.gameObject, is_enable);
			}
			if(this.root != null)
			{
				this.root.collider.enabled = is_enable;
			}
		}
		
		/**
		 * チェックオンのみで、Enableには影響を与えないもの
		 */
		public void checkOnly()
		{
			if(this.check != null)
			{
				this.check.isChecked = true;
			}
		}
	}
	
	/// <summary>
	/// One row of the friend scroll list; its two buttons are what the click callbacks match back
	/// to a row.
	/// </summary>
	private class Friend
	{
		public GameObject obj;
		public int idx;
		public UIButton friend_btn;
		public UIButton detail_btn;
		public bool is_friend;
		private GameObject[] followIcons_;

		/**
		 */
		public void setup(Param.User.UserFriend friend, GameObject obj, GameObject cb_target, int idx)
		{
			// Fills the row: picks the battle or friend button, wires click messages to cb_target,
			// sets the follow icon, computes deck stats and creates the leader card as a small
			// texture under cardlocator.
			this.obj = obj;
			this.idx = idx;

			Transform obj_trans = obj.transform;
			Transform status = obj_trans.FindChild("status");
			
			// 対象がフレンドだったら、ここでフォロー・フォロワーは作らなくていい
			is_friend = friend.isFriend();
			
			// 相互・フレンド申請・承認の３種類ボタンの表示切替
			UIButton button_friend = Libs.getChildComponent< UIButton >(obj_trans, "BTN_friend");
			UIButton button_battle = Libs.getChildComponent< UIButton >(obj_trans, "BTN_battle");
			// Friends get the battle button and others the friend button; the other is hidden, and
			// the chosen one becomes friend_btn, which onClickFriendBtn matches by object.
			if(is_friend)
			{
				this.friend_btn = button_battle;
				Libs.SetActive(button_friend.gameObject, false);
			}
			else
			{
				this.friend_btn = button_friend;
				Libs.SetActive(button_battle.gameObject, false);
			}
			
			Libs.SetActive(this.friend_btn.gameObject, true);
			NGUILibs.registerButtonMsgNGUI(this.friend_btn.gameObject, cb_target, "onClickFriendBtn", UIButtonMessage.Trigger.OnClick);

			this.detail_btn = Libs.getChildComponent< UIButton >(obj_trans, "BTN_detail");
			NGUILibs.registerButtonMsgNGUI(this.detail_btn.gameObject, cb_target, "onClickUserSelect", UIButtonMessage.Trigger.OnClick);
			
			// バディのフォローアイコン設定
			followIcons_ = new GameObject[4];
			// ゲーム内アイコンは, 相互, フレンド申請, 承認
			followIcons_[3] = Libs.getChildGameObject(status, "00_friendmark/both");
			followIcons_[1] = Libs.getChildGameObject(status, "00_friendmark/oneside");
			followIcons_[2] = Libs.getChildGameObject(status, "00_friendmark/oneside2");
			this.setupFollowIcon((Param.Common.eFriendStatus)friend.status);
			
			// 各パラメータ
			int atk = 0;
			int hp = 0;
			int sp = 0;
			int cost = 0;
			Param.User.User user_data = friend.convertUser();
			int[] complete_rates = GP.createCompleteRateFactions(
				friend.complete_card_red,
				friend.complete_card_green,
				friend.complete_card_blue );
			// hp and atk are filled through ref from the converted user and the faction completion
			// rates; cost and sp come from separate calls with the same arguments.
			GP.Instance.calcDeckParam(user_data, 4, ref hp, ref atk, complete_rates);
			cost = GP.Instance.getSumDeckCost(user_data, 4);
			sp = GP.Instance.getDeckSP(user_data, 4);
			
			// 各パラメータ設定
			UILabel label_name = Libs.getChildComponent<UILabel>(status, "01_name/Label");
			label_name.text = friend.user_name;
			UILabel label_hp = Libs.getChildComponent<UILabel>(status, "02_hp/Label");
			label_hp.text = hp.ToString();
			UILabel label_atk = Libs.getChildComponent<UILabel>(status, "03_atk/Label");
			label_atk.text = atk.ToString();
			UILabel label_sp = Libs.getChildComponent<UILabel>(status, "04_sp/Label");
			label_sp.text = sp.ToString();
			UILabel label_cost = Libs.getChildComponent<UILabel>(status, "05_cost/Label");
			label_cost.text = cost.ToString();
			
			int card_id = friend.getLeaderCard().card_id;
			Card.create<BasicCard>(card_id, obj_trans.FindChild("cardlocator"), ResourcesPath.eCardTexType.Small, null);

		}
		
		/**
		 * フレンド状態に対応したアイコンをセットアップ
		 */
		private void setupFollowIcon(Param.Common.eFriendStatus status)
		{
			// Hides every icon first, so at most one is visible after each call.
			foreach (var friend in this.followIcons_)
			{
				if (friend != null)
				{
					friend.SetActive(false);
				}
			}
			if (followIcons_[(int)status] != null)
			{
				this.followIcons_[(int)status].SetActive(true);
			}
		}
	}

	/// <summary>
	/// Activates only the chosen root and rebinds list_, the four search buttons and input_ to
	/// objects under it; clear and setup then act on this root.
	/// </summary>
	void setupRoot(eRoot now_root)
	{
		for(int i = 0; i < (int)eRoot.MAX; ++i)
		{
			Libs.SetActive(roots_[i].gameObject, false);
		}
		
		GameObject target = roots_[(int)now_root].gameObject;
		
		Libs.SetActive(target, true);
		
		Transform trans = target.transform;
		Transform buttons = trans.FindChild("buttons");
		
		this.list_ = Libs.getChildComponent<ScrollList>(trans, "friendselect");
		
		// When a child lookup yields null, the slot still gets a Button with null fields, so later
		// setEnable calls on it have no effect.
		this.buttons_[(int)eBtn.lv] = new Button(Libs.getChildGameObject(buttons, "BTN_lv"));
		this.buttons_[(int)eBtn.name] = new Button(Libs.getChildGameObject(buttons, "BTN_name"));
		this.buttons_[(int)eBtn.pick] = new Button(Libs.getChildGameObject(buttons, "BTN_pick"));
		this.buttons_[(int)eBtn.run_search] = new Button(Libs.getChildGameObject(buttons, "BTN_search"));
		
		// Every bound button, including the three top tabs, routes clicks to onClick and starts
		// unchecked; setMode then checks the ones it disables.
		for(int i = 0; i < (int)eBtn.MAX; ++i)
		{
			if(this.buttons_[i] != null)
			{
				NGUILibs.registerButtonMsgNGUI(this.buttons_[i].root, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
				if(this.buttons_[i].check != null)
				{
					this.buttons_[i].check.isChecked = false;
				}
			}
		}
		
		// input_ is reset first so a field from the previous root is not kept; the name field is
		// preferred over the level field.
		this.input_ = null;
		if (this.input_ == null)
		{
			this.input_ = Libs.getChildComponent<UIInput>(buttons, "Input_name");
		}
		if (this.input_ == null)
		{
			this.input_ = Libs.getChildComponent<UIInput>(buttons, "Input_lv");
		}
		
		if (this.input_ != null)
		{
			this.input_.onSubmit = this.onSubmitUIInput;
		}
	}
	
	/**
	 */
	void Awake()
	{
		Transform trans = this.transform;
		// friend_num holds the now and max count labels that setup fills.
		Transform menu_base = trans.FindChild("friend_num");
		this.buttons_ = new Button[(int)eBtn.MAX];
		this.buttons_[(int)eBtn.base_top] = new Button(Libs.getChildGameObject(trans, "BTN_list"));
		this.buttons_[(int)eBtn.search_top] = new Button(Libs.getChildGameObject(trans, "BTN_search"));
		this.buttons_[(int)eBtn.follower_top] = new Button(Libs.getChildGameObject(trans, "BTN_follower"));
		
		this.labels_ = new UILabel[(int)eLabel.MAX];
		this.labels_[(int)eLabel.now_num] = Libs.getChildComponent< UILabel >(menu_base, "now");
		this.labels_[(int)eLabel.max_num] = Libs.getChildComponent< UILabel >(menu_base, "max");
		
		
		// 各状態ごとにRootと使うボタンの組み合わせが違う
		this.roots_ = new Transform[(int)eRoot.MAX];
		this.roots_[(int)eRoot.FriendList] = trans.FindChild("friendlist");
		this.roots_[(int)eRoot.FriendSearch_LV] = trans.FindChild("friendsearch_lv");
		this.roots_[(int)eRoot.FriendSearch_Name] = trans.FindChild("friendsearch_name");
		this.roots_[(int)eRoot.FriendSearch_Pick] = trans.FindChild("friendsearch_pick");
		
		this.start_label_ = Libs.getChildGameObject(trans, "start_label");
		this.none_friend_ = Libs.getChildGameObject(trans, "none_friend");
	}

	/**
	 * ユーザータイプ指定
	 */
	public void setMode(eMode mode)
	{
		// 状態切替の際は一度削除する.
		this.clear();
		
		// is_start is set only for Search_Top and Follower_Top and shows start_label_; temp_start
		// is set only for BaseTop and drives the tab override after the switch.
		bool is_start = false;
		//是否是最初
		bool temp_start = false;
		
		// 非表示は常に必要な情報を取得してから行う.
		Libs.SetActive(this.none_friend_, false);
		
		switch(mode) {
			case eMode.BaseTop:
				this.setupRoot( eRoot.FriendList );
				
				this.buttons_[(int)eBtn.base_top].setEnable(true);
				this.buttons_[(int)eBtn.search_top].setEnable(false);		// TOPへ戻っていいよ。
				this.buttons_[(int)eBtn.follower_top].setEnable(false);		// TOPへ戻っていいよ。
				temp_start = true;
				Singleton<FriendManager>.Instance.RootMode = mode;
				break;
			case eMode.Search_LV:
				this.setupRoot( eRoot.FriendSearch_LV );
				this.buttons_[(int)eBtn.lv].setEnable(false);				// サーチ方法は当然変更不可(承認でLVになったら直接飛ばせ)
				this.buttons_[(int)eBtn.pick].setEnable(true);				// ピックアップは戻れるようにしないといけない
				this.buttons_[(int)eBtn.name].setEnable(true);				// バディやめた場合はねーむに戻れないとね.
				break;
			case eMode.Search_Name:
				this.setupRoot( eRoot.FriendSearch_Name );
				this.buttons_[(int)eBtn.lv].setEnable(true);				// 名前からＬｖに変更.
				this.buttons_[(int)eBtn.pick].setEnable(true);				// ピックアップは共に戻れるようにしないとね.
				this.buttons_[(int)eBtn.name].setEnable(false);				// 自分がここの状態.
				break;
			case eMode.Search_Pick:
				this.setupRoot( eRoot.FriendSearch_Pick );
				this.buttons_[(int)eBtn.lv].setEnable(true);				// ピックアップから,Ｌｖへリセットされることを表示する.
				this.buttons_[(int)eBtn.pick].setEnable(true);				// ピックアップは共に戻れるようにしないとね.
				this.buttons_[(int)eBtn.name].setEnable(true);				// ピックアップは戻れるようにしないとね.
				// Pick stays enabled but is shown checked, since checkOnly touches only the
				// checkbox.
				this.buttons_[(int)eBtn.pick].checkOnly();
				break;
			case eMode.Search_Top:
				this.setupRoot( eRoot.FriendSearch_Pick );					// 友達追加へ。友達追加は名前以外は被らない設定、名前の時はLVに合わせるよ。
				this.buttons_[(int)eBtn.base_top].setEnable(false);
				this.buttons_[(int)eBtn.search_top].setEnable(true);
				this.buttons_[(int)eBtn.follower_top].setEnable(false);
				is_start = true;
				Singleton<FriendManager>.Instance.RootMode = mode;
				break;
			case eMode.Follower_Top:
				this.setupRoot( eRoot.FriendSearch_Pick );					// 友達追加へ。友達追加は名前以外は被らない設定、名前の時はLVに合わせるよ。
				this.buttons_[(int)eBtn.base_top].setEnable(false);
				this.buttons_[(int)eBtn.search_top].setEnable(false);
				this.buttons_[(int)eBtn.follower_top].setEnable(true);
				is_start = true;
				Singleton<FriendManager>.Instance.RootMode = mode;
				break;
		}
		
		Libs.SetActive(this.start_label_, is_start);

		// top以上でのフレンドBOXはボタン位置が異なる.
		this.buttons_[(int)eBtn.base_top].setEnable(!temp_start);
		this.buttons_[(int)eBtn.search_top].setEnable(temp_start || Singleton<FriendManager>.Instance.RootMode == eMode.Follower_Top);
		this.buttons_[(int)eBtn.follower_top].setEnable(temp_start || Singleton<FriendManager>.Instance.RootMode == eMode.Search_Top);

		// The search button stays off until onSubmitUIInput receives non-empty text.
		this.buttons_[(int)eBtn.run_search].setEnable(false);
		this.LastInputString = string.Empty;
		
		if (this.input_ != null)
		{
			this.input_.text = string.Empty;
		}
		
		// setup reads NowMode to decide whether the empty-list label may show.
		this.NowMode = mode;
		
		// NGUIを全て更新
		NGUILibs.updateAllWidgetNGUI(this.transform);
	}
	
	public eMode NowMode { get; private set; }

	/// <summary>
	/// Runs at the start of both setMode and setup, dropping the row records and the active list's
	/// items.
	/// </summary>
	public void clear()
	{
		if (this.friends_ != null)
		{
			this.friends_.Clear();
		}
		
		if (this.list_ != null)
		{
			this.list_.Clear();
		}
	}

	public void setPlayerData(Param.User.User user)
	{
	}

	/**
	 */
	public void setup( Param.User.UserFriend[] friends, int now_user_friend_num )
	{
		this.clear();		// ここでいらないフレンドは消えてます.
		
		if (this.list_.Panel != null)
		{
			this.list_.Panel.ResetPosition();
		}
		this.list_.Reposition ();
		

		int friend_num = now_user_friend_num ;
		// Below the cap, non-friend rows keep their request button usable; at or above it they are
		// disabled. With a cap of 50, a count of 49 enables and 50 disables.
		bool is_se_enabled = AppliConstants.FRIEND_NUM_MAX > friend_num;
		this.friends_ = new List<Friend> ();
		
		if (friends != null)
		{
			for (int i = 0; i < friends.Length; i++) 
			{
				// Null records are skipped while i still advances, so row positions and source
				// indexes differ after the first null.
				if(friends[i] == null)
				{
					continue;
				}
				
				GameObject obj = this.list_.Add(0);
				
				Friend friend_data = new Friend();
				friend_data.setup(friends[i], obj, this.gameObject, i);
				if(!friend_data.is_friend)
				{
					// 友達登録確認は上限数
					friend_data.friend_btn.isEnabled = is_se_enabled;
				}
				this.friends_.Add(friend_data);
			}
		}
		
		if (this.list_.Panel != null)
		{
			this.list_.Panel.ResetPosition();
		}
		this.list_.Reposition ();
		
		// TOP表示の時のｰみ非表示
		if(this.NowMode == eMode.BaseTop)
		{
			// On the top list, a null array with a positive count shows the fixed message;
			// otherwise the label shows only when the count is zero or less. Other modes always
			// hide it.
			if(friends == null && now_user_friend_num > 0)
			{
				Libs.SetActive(this.none_friend_, true);
				
				UILabel none_friend_label = this.none_friend_.GetComponent<UILabel>();
				if(none_friend_label != null)
				{
					none_friend_label.text = GP.getMsg(2900016);
				}
			}
			else
			{
				Libs.SetActive(this.none_friend_, friend_num <= 0);
			}
		}
		else
		{
			Libs.SetActive(this.none_friend_, false);
		}
		// Shows the count passed in, not the number of rows added.
		this.labels_[(int)eLabel.now_num].text = friend_num.ToString();
		this.labels_[(int)eLabel.max_num].text = AppliConstants.FRIEND_NUM_MAX.ToString();
	}

	/// ============================================================
	// コールバック
	/// ============================================================
	void onClickFriendBtn(GameObject obj)
	{
		// The index reported is the row's position in friends_, equal to the source array index
		// only when no null record was skipped.
		if(this.OnSelectFriendCB == null)
		{
			return;
		}
		
		for(int i = 0; i < this.friends_.Count; ++i)
		{
			if(this.friends_[i].friend_btn.gameObject == obj)
			{
				this.OnSelectFriendCB(i);
				return;
			}
		}
	}
	
	void onClick(GameObject obj)
	{
		if(this.OnClickCB == null)
		{
			return;
		}
		
		// Reports the eBtn value of the first button whose root is the clicked object.
		for(int i = 0; i < (int)eBtn.MAX; ++i)
		{
			if(this.buttons_[i] == null)
			{
				continue;
			}
			
			if(this.buttons_[i].root == obj)
			{
				this.OnClickCB(i);
				return;
			}
		}
	}
	
	void onClickUserSelect(GameObject obj)
	{
		if(this.OnSelectUser == null)
		{
			return;
		}
		
		for(int i = 0; i < this.friends_.Count; ++i)
		{
			if(this.friends_[i].detail_btn.gameObject == obj)
			{
				this.OnSelectUser(i);
				return;
			}
		}
	}
	
	/// <summary>
	/// Normalises the text by mode, stores it, writes it back into the field and enables the search
	/// button only when it is non-empty.
	/// </summary>
	void onSubmitUIInput(string text)
	{
		int input_num = 0;
		
		switch(this.NowMode)
		{
			case eMode.Search_LV:
				// Level search keeps only text int.TryParse reads as a number: "12" stays "12",
				// "ab" becomes empty. The parsed value is not used.
				if (!int.TryParse(text, out input_num))
				{
					 text = string.Empty;
				}
				break;
			case eMode.Search_Name:
				if (text != string.Empty)
				{
					// Name search filters the text through stringToBadLanguage, shows it, reads it
					// back from the label through LeftWidth with 256, and drops one trailing '|'.
					this.input_.text = GP.Instance.stringToBadLanguage(text);
					text = NGUILibs.LeftWidth(this.input_.label, 256);
					
					if (text.EndsWith("|"))
					{
						text = text.Substring(0, text.Length - 1);
					}
				}
				break;
		}
		
		this.LastInputString = text;
		
		if (this.input_ != null)
		{
			this.input_.text = text;
		}
		this.buttons_[(int)eBtn.run_search].setEnable(this.LastInputString != string.Empty);
	}
	
	// フレンド選択イベント
	public Libs.SelectCB OnSelectFriendCB;
	// バディ選択イベント
	public Libs.SelectCB OnSelectUser;
	// クリックコールバック
	public Libs.SelectCB OnClickCB;
	/// <summary>
	/// Indexed by eBtn; the last four slots are replaced on every setupRoot.
	/// </summary>
	private Button[] buttons_;		// BTN_
	private UILabel[] labels_;
	private ScrollList list_;
	private List< Friend > friends_;

	private GameObject start_label_;
	private GameObject none_friend_;
	private Transform[] roots_;
	private UIInput input_;
}
