/*
 * Shows the detail popup for a card held in the pocket, with stats recalculated for its stored
 * level and a re-summon button priced from that level. Awake wires the five buttons to onClick.
 * Setup must run next: it builds a UserCard from the pocket data, computes the price and replaces
 * card_data with level-scaled values. It then fills the labels, disables re-summon when the
 * player's growth_point is too low, hides arrows with no neighbour and plays the opening tween.
 * Flicks and arrow buttons move to a neighbour through Menu_Top, and the getters expose the price
 * and card id from the last Setup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Menu_CardListDetailPocket : MonoBehaviour {	
	private Param.Card.CardData card_data;
	private Param.CardList.CardPocketData pocket_data;
	/// <summary>
	/// Setup builds this from the pocket data. It also carries the leader skill chosen there, which
	/// the skill-name lookups read.
	/// </summary>
	private Param.User.UserCard user_card;
		
	public Libs.SelectCB OnClickExpansionCB;
	public Libs.SelectCB OnClickCloseCB;
	public Libs.SelectCB OnClickReSummonCB;
	
	private UIButton[] buttons_;
	
	/// <summary>
	/// The growth points needed to re-summon, computed once in Setup. Setup compares it with the
	/// player's growth_point and shows it on the re-summon button.
	/// </summary>
	private int re_summon_price;
	
	private Input.eFlickDir dir;
	
	private bool isDrawLeftBtn;
	private bool isDrawRightBtn;
	
	/// <summary>
	/// The values index buttons_ and are cast back in onClick, so their order must match the
	/// assignments in Awake.
	/// </summary>
	public enum eBtn
	{
		Expansion = 0,
		ReSummon,
		Close,
		Left,
		Right,
		
		MAX,
	}
	
	private UITweener[] twenner;
	
	private Transform window_;
	
	void Awake()
	{
		Transform Trans_root = transform;

		window_ = Trans_root.FindChild("window");
		
		buttons_ = new UIButton[(int) eBtn.MAX];
		
		buttons_[(int) eBtn.Expansion] = Libs.getChildComponent<UIButton>(transform, "window/BTN_carddetail");
		buttons_[(int) eBtn.ReSummon] = Libs.getChildComponent<UIButton>(transform, "window/pocket/BTN_pocket");
		buttons_[(int) eBtn.Close] = Libs.getChildComponent<UIButton>(transform, "window/BTN_close");
		buttons_[(int) eBtn.Left] = Libs.getChildComponent<UIButton>(transform, "window/Button_l");
		buttons_[(int) eBtn.Right] = Libs.getChildComponent<UIButton>(transform, "window/Button_r");
		
		NGUILibs.registerButtonAllMsgNGUI(buttons_, this.gameObject, "onClick");
	}
	
	void Update()
	{
		dir = Input.GetFlickDir();
		
		if(dir != Input.eFlickDir.None)
		{
			// A left flick moves to the right-hand neighbour and a right flick to the left-hand
			// one, but only while that arrow is shown.
			if( dir == Input.eFlickDir.Left
				&& isDrawRightBtn)
			{
				onClickArrow( CardListManager.eDetailPopupBtn.Right );
			}
			else if( dir == Input.eFlickDir.Right
				&& isDrawLeftBtn)
			{
				onClickArrow( CardListManager.eDetailPopupBtn.Left );
			}
		}
	}

	/// <summary>
	/// Input is disabled for the length of the window's tweens and re-enabled after playTween
	/// completes. The tweener list is cached on the first call.
	/// </summary>
	public IEnumerator detailPlayTween( CardListManager.eTweenAnim anim )
	{
		Input.enable = false;
		if(twenner == null)
		{
			twenner = Libs.getChildComponents<UITweener>(transform,"window");
		}		
		yield return CoroutinePlayer.Instance.StartCoroutine(NGUILibs.playTween(twenner,(int)anim)); 
		Input.enable = true;
	}
	
	/// <summary>
	/// Returns true while any Once-style tweener is still enabled, and false before the first tween
	/// because the list is null then.
	/// </summary>
	public bool detailPlayTweenEnd()
	{
		bool ret = false;
		
		if(twenner != null)
		{
			foreach(var tweener in twenner)
			{
				if(tweener.style != UITweener.Style.Once)
				{
					continue;
				}
				
				if(tweener != null && tweener.enabled == true)
				{
					ret = true;
				}
			}
		}
		
		return ret;
	}
	
	public void setWindowScale(Vector3 scale)
	{
		window_.transform.localScale = scale;
	}
		
	public void Setup(int card_id, CardListManager.eTweenAnim anim)
	{
		isDrawLeftBtn = true;
		isDrawRightBtn = true;
		
		GP.Instance.getCardData(card_id , out card_data);
		pocket_data = Singleton<CardListManager>.Instance.getCardPocketData(card_id);
		
		// 表示用にカードを生成
		user_card = new Param.User.UserCard();
		// The level is derived from stored experience: limit_level and card_exp are copied, then
		// calcLV sets user_card.lv. The price, the scaled stats and the level label all read that
		// level, so calcLV must run before them.
		user_card.limit_level = pocket_data.limit_level;
		user_card.card_id = card_id;
		user_card.card_exp = pocket_data.card_exp;
		user_card.calcLV();
		
		List<Param.User.UserCard> user_card_list = new List<Param.User.UserCard>();
		// The price calculator takes a list, so the single card is wrapped in one.
		user_card_list.Add(user_card);
		// 復活に必要な石の数
		re_summon_price = GP.Instance.calcCardReSummonPrice(user_card_list);
		
		// レベル補正値を掛けた数値で再設定
		card_data = GP.Instance.calcCardParam(card_id, user_card.lv, GP.Instance.ComplateRateFactions);
		
		// From here on card_data holds the level-scaled parameters. Attack, HP and cost below
		// therefore show values for the pocket card's level, not base values.
		var cardid = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/00_cardid/Label"));
		if(cardid != null)
		{			
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, Singleton<CardListManager>.Instance.numToString(card_id));
			cardid.text = GP.getMsg(2700025);
		}
		var carden = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/01_cardname/Label"));
		if(carden != null)
		{
			carden.text = GP.getMsg(card_data.name_msg_id);
		}
		var rarity_text = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/02_rarity/Label"));
		if(rarity_text != null)
		{
			rarity_text.text = GP.Instance.getCardRarityText(card_id);			
		}
		var rarityicon = Libs.attachComponent<ArrangementObject>(Libs.getChildGameObject(transform, "window/cardinfo/02_rarity/rarityicon"));
		if(rarityicon != null)
		{
			rarityicon.clear();
			rarityicon.setObjectNum(card_data.rarity);
		}
		var lv_text = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/03_lv/Label"));
		if(lv_text != null)
		{
			Param.Common.RarityMst rarity_data;
			GP.Instance.getRarity(card_data.rarity, out rarity_data);
			// The level label shows the calculated level in slot 0 and the stored limit_level in
			// slot 1. For example, level 12 with limit 40 gives 12 and 40.
			int limit_level = user_card.limit_level;
			int card_lv = user_card.lv;
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, card_lv);
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, limit_level);
			lv_text.text = GP.getMsg(2700026);
		}
		var atk = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/05_atk/Label"));
		if(atk != null)
		{
			atk.text = card_data.atk.ToString();
		}
		var hp = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/04_hp/Label"));
		if(hp != null)
		{
			hp.text = card_data.hp.ToString();
		}
		var leaderskill = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/06_leaderskill/Label"));
		if(leaderskill != null)
		{
			int leader_skill_id = card_data.leader_skill;
			// When the card has an entry in card_pocket_data_, the leader skill recorded there
			// replaces the card's own. The choice is written into user_card before the name is
			// looked up, and the action-skill lookup below sees the same user_card.
			if(Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_data.card_id))
			{
				leader_skill_id = Singleton<CardListManager>.Instance.card_pocket_data_[card_data.card_id].leader_skill;
			}
			user_card.leader_skill = leader_skill_id;
			leaderskill.text = GP.Instance.getLeaderSkillName(user_card);
		}
		var actionskill = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/07_actionskill/Label"));
		if(actionskill != null)
		{
			actionskill.text = GP.Instance.getActionSkillName(user_card);
		}
		var cost = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/08_cost/Label"));
		if(cost != null)
		{
			cost.text = card_data.cost.ToString();
		}
		var titel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/Label"));
		if(titel != null)
		{
			titel.text = GP.getMsg(2700017);
		}
		var expansionout = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/BTN_carddetail/Label"));
		if(expansionout != null)
		{
			expansionout.text = GP.getMsg(2700015);
		}
		var changeinfo = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/BTN_infochange/Label"));
		if(changeinfo != null)
		{
			changeinfo.text = GP.getMsg(2700014);
		}
		var unit = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/pocket/BTN_pocket/Label"));
		if(unit != null)
		{
			unit.text = GP.getMsg(2700013);
		}
		var pocketout = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/pocket/BTN_pocket/pocketout"));
		if(pocketout != null)
		{
			pocketout.text = GP.getMsg(2700020);
		}
		var ether = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/pocket/ether/Label"));
		if(ether != null)
		{
			// Slot 0 now holds the player's growth_point for the ether label, replacing the card
			// id set earlier.
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, GP.Instance.PlayerData.growth_point);
			ether.text = GP.getMsg(2700011);
		}
		var use_point = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/pocket/BTN_pocket/use_point"));
		if(use_point != null)
		{
			// The last write to slot 0 in Setup: the re-summon price for the button's cost label.
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, re_summon_price);
			use_point.text = GP.getMsg(2700021);
		}
		if(!Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_id))
		{
			var childObj = Libs.getChildGameObject(transform, "window/BTN_infochange");
			if(childObj)
			{
				childObj.SetActive(false);
			}
		}

		// The button stays enabled when the price equals growth_point. For example, a price of 30
		// with 20 points disables it, while 30 with 30 leaves it clickable.
		if(re_summon_price > GP.Instance.PlayerData.growth_point)
		{
			var childObj = Libs.attachComponent<UIButton>(Libs.getChildGameObject(transform, "window/pocket/BTN_pocket"));
			if(childObj != null)
			{
				childObj.isEnabled = false;
			}
		}
		// An arrow and its flick direction are turned off only when Menu_Top reports no card that
		// way and the arrow object exists.
		if(!Singleton<CardListManager>.Instance.Menu_Top.isArrowDraw(card_id, CardListManager.eDetailPopupBtn.Left))
		{
			var childObj = Libs.getChildGameObject(transform, "window/Button_l");
			if(childObj)
			{
				isDrawLeftBtn = false;
				childObj.SetActive(isDrawLeftBtn);
			}
		}
		if(!Singleton<CardListManager>.Instance.Menu_Top.isArrowDraw(card_id, CardListManager.eDetailPopupBtn.Right))
		{
			var childObj = Libs.getChildGameObject(transform, "window/Button_r");
			if(childObj)
			{
				isDrawRightBtn = false;
				childObj.SetActive(isDrawRightBtn);
			}
		}
		
		GameObject cardwindow = Libs.getChildGameObject(transform, "window/card");
		
		Card.create<BasicCard>(card_id ,cardwindow.transform, ResourcesPath.eCardTexType.Small);
		
		GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, card_id);
		
		// Turns off the created card image's collider so the picture does not take NGUI input.
		var boxCollider = Libs.getChildComponent<BoxCollider>( cardwindow.transform, "Card_s(Clone)" );
		
		if ( boxCollider != null )
		{
			boxCollider.enabled = false;
		}
		
		CoroutinePlayer.Instance.StartCoroutine( detailPlayTween(anim) ); 
	}
	
	/// <summary>
	/// Puts the price back into slot 0, which Setup also uses for the card id and growth_point, so
	/// a message read after this sees the price.
	/// </summary>
	public void setResummonPoint()
	{
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, re_summon_price);
	}
	
	/// <summary>
	/// Returns the value from the last Setup, or 0 if Setup has not run.
	/// </summary>
	public int getResummonPoint()
	{
		return this.re_summon_price;
	}
	
	/// <summary>
	/// Returns the id of the card shown by the last Setup, read from the recalculated card_data.
	/// </summary>
	public int getSelectCardID()
	{
		return card_data.card_id;
	}
	
	/// <summary>
	/// Finds which button was clicked by comparing game objects index by index and dispatches on
	/// the matching eBtn. Null slots are skipped, and the loop ends at the first match.
	/// </summary>
	private void onClick(GameObject obj)
	{
		if(buttons_ == null)
		{
			return;
		}
		for(int i=0; i < (int) eBtn.MAX; i++)
		{
			if(buttons_[i] == null)
			{
				continue;
			}
			if(buttons_[i].gameObject == obj)
			{
				switch((eBtn)i)
				{
				case eBtn.Expansion:
					onClickExpansion();
					break;
				case eBtn.ReSummon:
					onClickReSummon();
					break;
				case eBtn.Close:
					onClickClose();
					break;
				case eBtn.Left:
					onClickArrow(CardListManager.eDetailPopupBtn.Left);
					break;
				case eBtn.Right:
					onClickArrow(CardListManager.eDetailPopupBtn.Right);
					break;
				default:
					break;
				}
				return; // ボタンが押されたらもう抜ける
			}
		}
	}
	
	private void onClickExpansion()
	{
		if(OnClickExpansionCB == null) return;
		
		OnClickExpansionCB((int)card_data.card_id);
	}
	/// <summary>
	/// Passes the card id to OnClickReSummonCB. Any price or point check is left to the callback's
	/// owner.
	/// </summary>
	private void onClickReSummon()
	{
		if(OnClickReSummonCB == null) return;
		
		OnClickReSummonCB((int)card_data.card_id);
	}
	private void onClickClose()
	{
		if(OnClickCloseCB == null) return;
		// Close sends 0 because no card is involved.
		OnClickCloseCB(0);
	}
	private void onClickArrow( CardListManager.eDetailPopupBtn select_arrow )
	{
		Singleton<CardListManager>.Instance.Menu_Top.detailPopupClickArrow( card_data.card_id , select_arrow );
	}
}
