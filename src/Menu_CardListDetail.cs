/*
 * Shows a popup with the details of one card from the catalog, identified by its card id. Awake
 * finds the window's five buttons and routes their NGUI clicks to onClick, which dispatches each
 * click to a public callback or to the arrow handler. Setup must be called next: it loads the
 * card's data, fills the labels, hides arrows that have no neighbour and starts the opening tween.
 * Update turns horizontal flicks into the same arrow moves, provided the matching arrow is shown.
 * Arrow moves are not handled here; they are passed to CardListManager's Menu_Top with the current
 * card id.
 */
using UnityEngine;
using System.Collections;

public class Menu_CardListDetail : MonoBehaviour {	
	private Param.Card.CardData card_data;
	
	public Libs.SelectCB OnClickExpansionCB;
	public Libs.SelectCB OnClickCloseCB;
	public Libs.SelectCB OnClickUnitWaitCB;
	
	private UIButton[] buttons_;
	private Input.eFlickDir dir;
	
	/// <summary>
	/// Setup sets these to false only when it finds and hides the matching arrow object. Update
	/// reads them to ignore flicks toward a card that has no arrow.
	/// </summary>
	private bool isDrawLeftBtn;
	private bool isDrawRightBtn;
	
	/// <summary>
	/// The values double as indices into buttons_, and onClick casts the index back to eBtn.
	/// Entries must therefore stay in the order in which Awake fills the array, and MAX gives the
	/// array length.
	/// </summary>
	public enum eBtn
	{
		Expansion = 0,
		UnitWait,
		Close,
		Left,
		Right,
		
		MAX,
	}
	
	private enum eLabel
	{
		MAX = 0
	}
	
	private UITweener[] twenner;
	
	private Transform window_;
	
	void Awake()
	{
		Transform Trans_root = transform;

		window_ = Trans_root.FindChild("window");
		
		buttons_ = new UIButton[(int) eBtn.MAX];
		
		buttons_[(int) eBtn.Expansion] = Libs.getChildComponent<UIButton>(window_, "BTN_carddetail");
		buttons_[(int) eBtn.UnitWait] = Libs.getChildComponent<UIButton>(window_, "pocket/BTN_pocket");
		buttons_[(int) eBtn.Close] = Libs.getChildComponent<UIButton>(window_, "BTN_close");
		buttons_[(int) eBtn.Left] = Libs.getChildComponent<UIButton>(window_, "Button_l");
		buttons_[(int) eBtn.Right] = Libs.getChildComponent<UIButton>(window_, "Button_r");
		
		// Clicks reach this object's onClick by method name, so renaming onClick disconnects every
		// button.
		NGUILibs.registerButtonAllMsgNGUI(buttons_, this.gameObject, "onClick");
	}
	
	void Update()
	{
		dir = Input.GetFlickDir();
		
		if(dir != Input.eFlickDir.None)
		{
			// A left flick moves to the right-hand neighbour and a right flick to the left-hand
			// one, as with a swipe. A flick toward a hidden arrow does nothing.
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
	/// Input.enable stays false while the window's tweens play and is set back to true only after
	/// NGUILibs.playTween has finished. The tweener list is looked up on the first call and kept
	/// for later ones.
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
	/// Returns true while at least one Once-style tweener is still enabled, so a finished play-once
	/// animation gives false. Tweeners of other styles are skipped, and the result is false before
	/// any tween has started because the list is still null.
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
		// Both arrows start as shown on every call, and the isArrowDraw checks further down may
		// clear them.
		isDrawLeftBtn = true;
		isDrawRightBtn = true;
		
		GP.Instance.getCardData(card_id , out card_data);
		
		var cardid = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/00_cardid/Label"));
		if(cardid != null)
		{			
			// The id string goes into slot 0 of UserCtrlCodeStore right before message 2700025 is
			// fetched. Later labels reuse the slots, so each set-then-fetch pair must stay
			// together.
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
			// The level label gets 1 in slot 0 and the rarity's limit_level in slot 1, so a rarity
			// with limit_level 50 gives 1 and "50".
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, 1); // LV
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, rarity_data.limit_level.ToString()); // Max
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
		
		// カード詳細ポップアップ表示用に固定値をセットする
		Param.User.UserCard user_card = GP.Instance.createDefaultUserCard(card_data.card_id);
		
		// Skill names come from the default UserCard built above for this card id, not from a card
		// the player owns.
		var leaderskill = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/06_leaderskill/Label"));
		if(leaderskill != null)
		{
			leaderskill.text = GP.Instance.getLeaderSkillNameOfDrawLv(user_card);
		}
		var actionskill = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/07_actionskill/Label"));
		if(actionskill != null)
		{
			actionskill.text = GP.Instance.getActionSkillNameOfDrawLv(user_card);
		}
		var cost = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/cardinfo/08_cost/Label"));
		if(cost != null)
		{
			cost.text = card_data.cost.ToString();
		}
		var titel = Libs.attachComponent<UILabel>(Libs.getChildGameObject(transform, "window/Label"));
		if(titel != null)
		{
			titel.text = GP.getMsg(2700016);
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
		// The info-change button stays visible only for cards found in card_pocket_data_.
		if(!Singleton<CardListManager>.Instance.card_pocket_data_.ContainsKey(card_id))
		{
			var childObj = Libs.getChildGameObject(transform, "window/BTN_infochange");
			if(childObj)
			{
				childObj.SetActive(false);
			}
		}		
		
		// An arrow is hidden when Menu_Top reports no card in that direction. Its flag changes
		// only if the child object exists.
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
		
		// Builds the small card image under window/card and loads its texture. The collider on the
		// created Card_s(Clone) is then turned off so the image does not take NGUI input.
		Card.create<BasicCard>( card_id, cardwindow.transform, ResourcesPath.eCardTexType.Small, null );
		
		GP.Instance.loadCardTexture(ResourcesPath.eCardTexType.Small, card_id);
		
		var boxCollider = Libs.getChildComponent<BoxCollider>( cardwindow.transform, "Card_s(Clone)" );
			
		if ( boxCollider != null )
		{
			boxCollider.enabled = false;
		}
		
		// Setup returns at once, while the opening tween runs on CoroutinePlayer.
		CoroutinePlayer.Instance.StartCoroutine( detailPlayTween(anim) ); 
	}
	
	/// <summary>
	/// Matches the clicked object against buttons_ by index and skips slots whose child was not
	/// found. It stops at the first match, and clicks from other objects change nothing.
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
				case eBtn.UnitWait:
					onClickUnitWait();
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
	private void onClickUnitWait()
	{
		if(OnClickUnitWaitCB == null) return;
		OnClickUnitWaitCB((int)card_data.card_id);
	}
	private void onClickClose()
	{
		if(OnClickCloseCB == null) return;
		// Close carries no card, so its callback gets 0.
		OnClickCloseCB(0);
	}
	private void onClickArrow( CardListManager.eDetailPopupBtn select_arrow )
	{
		Singleton<CardListManager>.Instance.Menu_Top.detailPopupClickArrow( card_data.card_id, select_arrow );
	}
}
