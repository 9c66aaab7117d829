/*
 * Shows a deck preview for switching decks during a quest. Awake gathers the card locators in
 * sorted order, the attack and HP labels, the Enter and Close buttons and five deck tabs. setup
 * places the selected deck's leader and cards on those locators and shows the stats from
 * GP.calcDeckParam. It then enables only the tabs whose deck is complete, plays the group-0 tweens
 * and waits for them. Every button click goes to OnClick with that button's eBtn index.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using CardMenu;
using static ResourcesPath;
using Param.User;

/// <summary>
/// クエスト状態メニュー
/// </summary>
public class Menu_QuestChangeDeck : MonoBehaviour
{
	public enum eBtn
	{
		Enter,
		Close,
		Tab1,
		Tab2,
		Tab3,
		Tab4,
		Tab5,
		MAX,
	}

	private enum eLabel
	{
		atk,
		hp,
		MAX,
	}

	public Libs.SelectCB OnClick;

	Transform[] cards_;					// カード位置一覧
	Transform leader_card_;				// リーダーカード

	UIButton[] buttons_;				// ボタン
	UILabel[] labels_;					// レベル

	/// <summary>
	/// 初期化処理
	/// </summary>
	private void Awake()
	{
		var t = this.transform;
		var deck = t.FindChild("deck");
		var card = deck.FindChild("cards");
		var tab = deck.FindChild("tab");

		this.buttons_ = new UIButton[(int)eBtn.MAX];
		this.labels_ = new UILabel[(int)eLabel.MAX];
	
		this.leader_card_ = deck.FindChild("leader_card");

		// The search also returns the "cards" transform itself, which the loop below removes so
		// that only child locators remain.
		this.cards_ = card.GetComponentsInChildren<Transform>(true);

		// デッキロケータソート
		List<Transform> temp = new List<Transform>();
		foreach(var itr in this.cards_){
			if(itr == card){
				continue;
			}
			temp.Add(itr);
		}
		// The sorted order decides placement, because setup puts deck card i on cards_[i].
		temp.Sort(Menu_CardCtrlBase.sortDeckLocater);
		this.cards_ = temp.ToArray();

		this.labels_[(int)eLabel.atk] = Libs.getChildComponent<UILabel>(deck, "atk");
		this.labels_[(int)eLabel.hp] = Libs.getChildComponent<UILabel>(deck, "hp");

		this.buttons_[(int)eBtn.Enter] = Libs.getChildComponent<UIButton>(deck, "BTN_Enter");
		this.buttons_[(int)eBtn.Close] = Libs.getChildComponent<UIButton>(deck, "BTN_Close");

		this.buttons_[(int)eBtn.Tab1] = Libs.getChildComponent<UIButton>(tab, "tab_1");
		this.buttons_[(int)eBtn.Tab2] = Libs.getChildComponent<UIButton>(tab, "tab_2");
		this.buttons_[(int)eBtn.Tab3] = Libs.getChildComponent<UIButton>(tab, "tab_3");
		this.buttons_[(int)eBtn.Tab4] = Libs.getChildComponent<UIButton>(tab, "tab_4");
		this.buttons_[(int)eBtn.Tab5] = Libs.getChildComponent<UIButton>(tab, "tab_5");

		NGUILibs.registerButtonAllMsgNGUI(this.buttons_, this.gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
	}
	
	/// <summary>
	/// カードロケータのソート用のコールバック
	/// </summary>
	private int sortDeckLocater(Transform a, Transform b){
		float x = (a.localPosition.x - b.localPosition.x)*10f;
		float n = (b.localPosition.y - a.localPosition.y)*100.0f;
		return Mathf.FloorToInt(x+n);
	}

	public IEnumerator setup(User user, int select_deck)
	{
		var _deck  = user.getDeck(select_deck);
		
		// If there is no deck at that index, nothing is built and the labels and tabs keep their
		// previous state.
		if (null == _deck) {
			yield break;
		}
		
		//カード情報が必要
		{
			var cards = new List<BasicCard>();

			// リーダー
			cards.Add( Card.create<BasicCard>(user.getCard(_deck.user_deck_leader_card_id).card_id, this.leader_card_, eCardTexType.Small) );

			// 通常台
			for(int i = 0;i < _deck.user_deck_card.Length;i++) {
				// There must be at least as many locators as the deck has cards, since cards_ is
				// indexed by each card's position in the deck.
				cards.Add( Card.create<BasicCard>(user.getCard(_deck.user_deck_card[i]).card_id , this.cards_[i], eCardTexType.Small)  );
			}
		}

		// 能力値計算
		{
			int max_hp = 0;		//最大HP
			int atk    = 0;		//攻撃力
			GP.Instance.calcDeckParam(user, select_deck, ref max_hp, ref  atk, GP.Instance.ComplateRateFactions);

			this.labels_[(int)eLabel.atk].text = atk.ToString();
			this.labels_[(int)eLabel.hp].text = max_hp.ToString();
		}
		// タブボタン制御
		{
			// Tab1 to Tab5 map to user_deck indexes 0 to 4; for example, Tab3 checks user_deck[2].
			for(int i = (int)eBtn.Tab1;i <= (int)eBtn.Tab5;i++){
				int idx = (i - (int)eBtn.Tab1);
				this.buttons_[(int)i].isEnabled = isTabActive(user, idx);
			}
		}

		// トゥイーン再生
		UITweener[] tween = this.GetComponents<UITweener>();
		foreach(var itr in tween){
			// Only tween group 0 is reset and played forward.
			if(itr.tweenGroup == 0){
				itr.Reset();
				itr.enabled = true;
				itr.Play(true);
			}
		}

		// 全てのUIPanelで更新
		NGUILibs.updateAllWidgetNGUI(this.transform );

		// The wait covers every UITweener on this object, not just group 0, and for each one it
		// loops until that tween's enabled flag turns false.
		foreach(var itr in tween){
			while(itr.enabled == true){
				yield return null;
			}
		}

		yield return null;
	}

	private bool isTabActive(User user, int idx)
	{
		// 通常のチェック
		if(null == user){
			return false;
		}
		// デッキが無効になっていたら
		if(null == user.user_deck){
			return false;
		}
		// ロケータからあふれた
		if(user.user_deck.Length <= idx){
			return false;
		}
		// タブがnull
		if(null == user.user_deck[idx]){
			return false;
		}
		// 入れられるカード数足りなかったら
		if(user.user_deck[idx].user_deck_card.Length < AppliConstants.DECK_CARD_NUM){
			return false;
		}
		return true;
	}

	/// <summary>
	/// 完了時に発火
	/// </summary>
	private void onClick(GameObject obj)
	{
		if(null == this.OnClick){
			return;
		}
		for(int i = 0;i < this.buttons_.Length; ++i)
		{
			if(null == this.buttons_[i])
			{
				continue;
			}
			if(this.buttons_[i].transform.gameObject == obj)
			{
				// The index follows eBtn: Enter is 0, Close is 1, and Tab1 to Tab5 are 2 to 6.
				this.OnClick.Invoke(i);
				break;
			}
		}
	}
}
