/*
 * Lets the player flip through their decks before a free battle. setup picks a starting deck and
 * shows it. The Left and Right buttons step the index through user_.getNextDeckIdx, and each step
 * swaps the displayed card for a freshly built one. NowSelectDeckID turns the current index into
 * that deck's user_deck_id, so it can only be used after setup has set user_.
 */
using static Libs;
using Param;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Menu_FreeBattleMain : MonoBehaviour
{
	public enum eBtn{
		Left,
		Right,

		MAX
	}
	
	public Libs.SelectCB OnClickCB;
	
	private UIButton[] buttons_;
	
	//デッキ選択
	private Menu_CardDeckListItem now_deck_item_;
	private Transform deck_locator_;
	private UnityEngine.Object deck_item_prefab_;
	/// <summary>
	/// Index into the user's deck list, not a deck ID; setDeckIdx keeps it in step with the card
	/// shown.
	/// </summary>
	private int now_deck_idx_;
	private Param.User.User user_;
	public int NowSelectDeckID
	{
		get
		{
			return user_.getDeckOfIndex(now_deck_idx_).user_deck_id;
		}
	}
	
	void Awake()
	{
		Transform tranObj = transform;
		
		//デッキ選択
		Transform player = tranObj.FindChild("deck02_player");
		Transform deckButtons = player.FindChild("Buttons");
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Left] = deckButtons.getChildComponent<UIButton>("BTN_Left");
		buttons_[(int)eBtn.Right] = deckButtons.getChildComponent<UIButton>("BTN_Right");
		NGUILibs.registerButtonAllMsgNGUI (buttons_, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);
		deck_locator_ = tranObj.getChildComponent<Transform> ("deck02_locator_player");
	}
	
	public void setup (Param.User.User user)
	{
		user_ = user;
		// The starting index comes from getNextDeckIdx(true, 0), not from 0 itself.
		now_deck_idx_ = user_.getNextDeckIdx (true, 0);
		deck_item_prefab_ = Resources.Load("Prefabs/NGUI/Item/Card/CardEdit_Deck_Item_Player");
		
		StartCoroutine(setDeckIdx(now_deck_idx_));
		
		//デッキが1つしかない時はボタンは消す
		bool is_behind = user.getDeckNum () > 1;
		Libs.SetActive (buttons_ [(int)eBtn.Right].gameObject, is_behind);
		Libs.SetActive (buttons_ [(int)eBtn.Left].gameObject, is_behind);
	}
	
	private void moveDeckIdx (bool is_right)
	{
		int next_idx = user_.getNextDeckIdx (is_right, now_deck_idx_);
		StartCoroutine(setDeckIdx(next_idx));
	}
	
	/// <summary>
	/// Despite its name, deck_id is a deck index. The new card is built and bound before the old
	/// one is destroyed, and only then are now_deck_item_ and now_deck_idx_ updated. There is no
	/// yield before yield break, so the whole swap runs within StartCoroutine's first step.
	/// </summary>
	private IEnumerator setDeckIdx (int deck_id)
	{
		GameObject deck_item = GameObject.Instantiate (deck_item_prefab_) as GameObject;
		deck_item.GetComponent<UIButton>().enabled = false;
		Libs.bindTransform (deck_locator_, deck_item.transform);
		Menu_CardDeckListItem item = deck_item.attachComponent<Menu_CardDeckListItem>();
		item.setup (user_, deck_id, item.gameObject, false, false);
		
		Menu_CardDeckListItem prev_item = now_deck_item_;
		
		if (prev_item != null) {
  			GameObject.Destroy (prev_item.gameObject);
		}
		now_deck_item_ = item;
		now_deck_idx_ = deck_id;
		
		yield break;
	}

	/// <summary>
	/// While OnClickCB is null, nothing happens, including for the arrows. Left and Right move the
	/// deck locally and never reach OnClickCB; only other indices would be forwarded.
	/// </summary>
	private void onClick(GameObject obj){
		if(OnClickCB == null){
			return;
		}
		Debug.Log(obj);
		for (int i = 0; i < (int)eBtn.MAX; i++)
		{
			if( buttons_[i] == null ){
				continue;
			}
			if( buttons_[i].gameObject == obj ){
				
				switch ((eBtn)i) {
				case eBtn.Left:
					moveDeckIdx(false);
					break;

				case eBtn.Right:
					moveDeckIdx(true);
					break;

				default:
					OnClickCB((int)i);
					break;
				}
			}
		}
	}
}
