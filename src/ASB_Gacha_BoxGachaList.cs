/*
 * Shows a box gacha's cards one page at a time, along with a tap that opens a gacha's detail
 * screen and cost or open-time readouts. ASB_Gacha_BoxGachaList finds its numbered card slots once
 * in Awake and loads the card list through the inherited GachaID. Button and swipe input go
 * through movePage, which wraps the page index, and then setPage, which rebuilds the slots. The
 * other two parts read the Data and GachaID that GachaPartsBase.Awake sets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/**
 * クラス
 **/
[AddComponentMenu("Game/ASB/ASB Gacha BoxGachaList")]
public class ASB_Gacha_BoxGachaList : GachaPartsBase {
	/**
	 * 型
	 **/
	enum eBtn{
		R,
		L,
		MAX,
	}
	/// <summary>
	/// One slot in the page grid: the transform a shown card is parented to, its face-down
	/// placeholder, its zero-based position, and the card spawned there for the current page, if
	/// any.
	/// </summary>
	class CardLocator{
		public Transform root;
		public GameObject closedcard;
		public int idx;
		public BasicCard card;
	}

	/**
	 * 変数
	 **/
	Param.Gacha.GachaBoxCard[] cards_;
	CardLocator[] card_locators_;
	UIButton[] buttons_;

	int now_page_;
	UILabel label_now_page_;
	UILabel label_max_page_;

	/**
	 * 処理
	 **/
	protected override void Awake()
	{
		// Must run first, because the base Awake sets GachaID, and updateGachaList at the end of
		// this method reads it.
		base.Awake();
		// 各オブジェクト登録
		Transform pc = transform.FindChild("locator");
		Transform id = pc.FindChild("card_locator");
		Transform p = pc.FindChild("page_num");
		
		List<CardLocator> card_locators = new List<CardLocator>();
		int i = 1;
		// Slots are looked up by name as locator_001, locator_002 and so on. The scan stops at the
		// first missing number, so a gap in the numbering leaves out every slot after it.
		while(true){
			// 各ロケーター
			Transform t = id.FindChild("locator_"+i.ToString("000"));
			if(t==null)break;
			CardLocator c = new CardLocator();
			c.root = t;
			c.closedcard = Libs.getChildGameObject(t, "closedcard");
			c.idx = i-1;
			card_locators.Add(c);
			++i;
		}
		card_locators_ = card_locators.ToArray();

		// 戻るボタン
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.L] = Libs.getChildComponent<UIButton>(pc,"BTN_back_page");
		buttons_[(int)eBtn.R] = Libs.getChildComponent<UIButton>(pc,"BTN_next_page");
		NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClickButton", UIButtonMessage.Trigger.OnClick);

		UIForwardEvents fe = Libs.attachComponent<UIForwardEvents>(gameObject);
		fe.onSwipe = true;

		// ページ
		label_now_page_ = Libs.getChildComponent<UILabel>(p,"now_page");
		label_max_page_ = Libs.getChildComponent<UILabel>(p,"max_page");
		// Called last because setPage writes both page labels, which must already be found.
		updateGachaList();
	}

	void OnSwipe(Vector2 dir)
	{
		// A swipe with negative x goes back a page; any other swipe, including one with x exactly
		// 0, goes forward.
		if(dir.x<0)
		{
			movePage(-1);
		}
		else
		{
			movePage( 1);
		}
	}

	void movePage(int move)
	{
		int page = now_page_ + move;
		int c = card_locators_.Length;
		int ca = cards_.Length;
		// The page count rounds up, and the page wraps at both ends. With 4 slots and 10 cards
		// there are 3 pages: going back from page 0 gives -1, which becomes 2, and going forward
		// from page 2 gives 3, which becomes 0.
		int max_page = Mathf.CeilToInt((float)ca / (float)c);
		if(page<0)page=max_page-1;
		if(page>=max_page)page=0;

		setPage(page);
	}

	void updateGachaList()
	{
		// カードリスト取得完
		Param.Gacha.GachaMst data = null;
		GP.Instance.getGachaData(GachaID, out data);
		cards_ = data.box_gacha_data;
		setPage(0);
	}

	// 指定したページのカードを表示する
	public void setPage(int page)
	{
		int c = card_locators_.Length;
		// カードクリア
		for(int i=0; i<c; ++i)
		{
			if(card_locators_[i].card!=null)
			{
				GameObject.Destroy(card_locators_[i].card.gameObject);
			}
		}

		// 各カードロケーター
		int l_maxlocator = c;
		// 全カード
		int l_cards = cards_.Length;

		// 表示開始カード
		int l_start_idx = l_maxlocator * page;
		// The slice starts at page × slots and is clipped to the card count. With 4 slots, 10
		// cards and page 2, it holds cards 8 and 9, which go into slots 0 and 1.
		int l_end_idx = System.Math.Min( l_start_idx + l_maxlocator, l_cards );
		int l_locator_idx = 0;

		// 各カード表示
		for( int i = l_start_idx; i < l_end_idx ; ++l_locator_idx, ++i )
		{
			CardLocator l_locator = card_locators_[ l_locator_idx ];

			// カード生成
			int is_acquisition = cards_[i].is_acquisition;
			// A card with is_acquisition 1 is spawned small in its slot, with its collider off and
			// the placeholder hidden. Any other value shows only the placeholder.
			if(is_acquisition==1)
			{
				l_locator.card = Card.create<BasicCard>(cards_[i].card_id, l_locator.root, ResourcesPath.eCardTexType.Small, null);
				l_locator.card.collider.enabled = false;
				Libs.SetActive(l_locator.closedcard, false);
			}
			else
			{
				Libs.SetActive(l_locator.closedcard, true);
			}
		}

		// 足りない分を拾う
		int l_remainder = l_cards - ( l_start_idx + l_maxlocator );
		// On a short last page, the slots past the final card have their placeholder hidden and
		// stay empty. In the example above, 10 - (8 + 4) = -2, so the placeholders in slots 2 and
		// 3 are hidden.
		if( l_remainder < 0 )
		{
			l_remainder = -l_remainder;
			for( int i = 0; i < l_remainder ; ++i )
			{
				CardLocator l_locator = card_locators_[ l_locator_idx ];
				Libs.SetActive(l_locator.closedcard, false);
				++l_locator_idx;
			}
		}

		now_page_ = page;
		label_now_page_.text = (now_page_+1).ToString();
		label_max_page_.text = Mathf.CeilToInt((float)l_cards / (float)c).ToString();
	}
	// ボタンの有効無効チェック
	void checkButtonEnable()
	{
		int c = card_locators_.Length;
		int cs = cards_.Length;
		bool enable = c>=cs;
		buttons_[(int)eBtn.L].isEnabled = enable;
		buttons_[(int)eBtn.R].isEnabled = enable;
	}
	/**
	 * ページ切り替えボタン
	 */
	void onClickButton( GameObject obj )
	{
		if(buttons_[(int)eBtn.L].gameObject == obj)
		{
			movePage(-1);
		}
		if(buttons_[(int)eBtn.R].gameObject == obj)
		{
			movePage( 1);
		}
	}

	//　箱商品のリセット
	IEnumerator reset()
	{
		yield return StartCoroutine (
			Singleton<StaticUI>.Instance.openCommonDialog (
				StaticUI.eCommonDialogType.Choice,
				GP.getMsg (308), GP.getMsg (1810002),
				GP.getMsg (300), GP.getMsg (301)
				)
			);
		
		switch (Singleton<StaticUI>.Instance.DialogResult)
		{
			case StaticUI.eDialogResultType.OK:
			{
				// The connecting overlay covers the reset request; the list and the summon buttons
				// are then redrawn from game data.
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);
				// The reset uses the SummonsManager's last gacha ID, not this component's GachaID.
				yield return StartCoroutine(NetworkUtility.sendResetBoxGacha(Singleton<SummonsManager>.Instance.LastGachaID));
				FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

				updateGachaList();
				Singleton<SummonsManager>.Instance.Menu_SummonButtons.setup(GP.Instance.PlayerData, Singleton<SummonsManager>.Instance.LastGachaID);
				
				yield return StartCoroutine (
					Singleton<StaticUI>.Instance.openCommonDialog (
						StaticUI.eCommonDialogType.Check,
						GP.getMsg (308),GP.getMsg (1810003),
						GP.getMsg (300), GP.getMsg (301)
						)
					);
			}
			break;
			
			case StaticUI.eDialogResultType.NG: yield break;
		}
	}
}

[AddComponentMenu("Game/ASB/ASB Gacha OpenGachaDetail")]
public class ASB_Gacha_OpenGachaDetail : GachaPartsBase
{
	void onClick( GameObject obj)
	{
		// is_transit lets the tap act only once, so a second tap during the fade does nothing.
		if (is_transit == false)
		{
			// In main tutorial phase 5, only a PayBox gacha opens. Any other gacha, or a missing
			// Data, is ignored, and the tutorial menu is cleared before leaving.
			if (Tutorial.TutorialManager.getNowMainPhase() == Tutorial.eMainPhase.Phase5)
			{
				// 交換所チュートリアルだったらガチャ画面へは遷移させない
				if (Data == null || Data.gacha_type != (int)Param.Common.eGachaType.PayBox) return;
				Tutorial.TutorialManager.clearTutorialMenu();
			}
			
			StartCoroutine(transit());
			is_transit = true;
		}
	}

	IEnumerator transit()
	{
		yield return StartCoroutine(Singleton<SummonsManager>.Instance.fadeOut());
		// Set after the fade-out finishes and before the switch to the Gacha state.
		Singleton<SummonsManager>.Instance.LastGachaID = GachaID;
		Singleton<SummonsManager>.Instance.changeState((int)SummonsManager.eState.Gacha);
	}

	bool is_transit = false;
}

[AddComponentMenu("Game/ASB/ASB Gacha Param")]
public class ASB_Gacha_Param : GachaPartsBase {
	public enum eType{
		CostNum,
		OpenTime,
	}
	public eType Type;
	SpriteNum TargetSpr;
	UILabel TargetLab;

	protected override void Awake()
	{
		base.Awake();
		TargetSpr = GetComponent<SpriteNum>();
		TargetLab = GetComponent<UILabel>();
		setParam(Type);

	}

	void Update()
	{
		if (Data != null)
		{
			if( Type == eType.OpenTime && TargetLab != null )
			{
				TargetLab.text = GP.Instance.createOpenTimeString(Data.start_time, Data.end_time);
			}
		}
	}

	void setParam(eType type)
	{
		if(Data == null) return ;
		string text = string.Empty;
		// -65535 means no number was chosen, and an empty text means no text was chosen. Only the
		// chosen kind is written.
		int num = -65535;
		switch(type)
		{
			case eType.OpenTime: text = GP.Instance.createOpenTimeString(Data.start_time, Data.end_time); break;
			case eType.CostNum: num = Data.consume; break;
		}

		// A cost goes to both a SpriteNum and a label when each is present; for example, consume
		// 300 shows as 300.
		if(num != -65535)
		{
			if(TargetSpr != null) TargetSpr.setNum(num);

			if (TargetLab != null) TargetLab.text = num.ToString();
		}
		if(text != string.Empty)
		{
			if (TargetLab != null) TargetLab.text = text;
		}
	}

}
