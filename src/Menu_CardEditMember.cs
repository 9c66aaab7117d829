using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Member change of one deck: the members are shown in slots above the user's card list. A tap
/// on a listed card puts it in the first free slot, or takes it out when it is a member;
/// "BTN_AllRemove" empties the deck, "BTN_Auto" fills it with the strongest free cards and
/// "BTN_MemberBack" returns to the deck list. Changes go into the user data and are sent when the card
/// menu closes; Decide and the way back wait until every slot holds a card.
/// </summary>
public class Menu_CardEditMember : MonoBehaviour {

	public enum eBtn
	{
		AllRemove,
		Auto,
		Back,

		MAX,
	}

	private Param.User.User user_;
	private Param.Common.eDeckType deck_type_;
	private UIButton[] buttons_;
	private List<Transform> locators_ = new List<Transform>();
	private List<EditCard> cards_ = new List<EditCard>();
	private UILabel cost_;

	private void Awake()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.AllRemove] = Libs.getChildComponent<UIButton>(t, "BTN_AllRemove");
		buttons_[(int)eBtn.Auto] = Libs.getChildComponent<UIButton>(t, "BTN_Auto");
		buttons_[(int)eBtn.Back] = Libs.getChildComponent<UIButton>(t, "BTN_MemberBack");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.AllRemove].gameObject, gameObject, "onClickAllRemove", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Auto].gameObject, gameObject, "onClickAuto", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Back].gameObject, gameObject, "onClickBack", UIButtonMessage.Trigger.OnClick);
		cost_ = Libs.getChildComponent<UILabel>(t, "cost_value");
	}

	public IEnumerator setup(Param.User.User user, Param.Common.eDeckType deck_type)
	{
		user_ = user;
		deck_type_ = deck_type;
		Transform members = Libs.getChildGameObject(transform, "members").transform;
		locators_.Clear();
		for(int i = 0;i < AppliConstants.DECK_CARD_NUM;i++)
		{
			locators_.Add(Libs.getChildGameObject(members, "member_" + i.ToString("00")).transform);
		}
		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards());
		StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		StaticUI.Instance.MainMenu.OnClick += onClickBottomBtn;
		updateMembers();
	}

	public void isBtnEnable(eBtn btn, bool is_enable)
	{
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, is_enable);
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
		if(Singleton<StaticUI>.Instance != null)
		{
			StaticUI.Instance.MainMenu.OnClick -= onClickBottomBtn;
		}
	}

	/// <summary>
	/// The bottom menu's OK ("Decide") acts as on the deck list: this menu and the card list
	/// close, then the card menu, which sends the changed decks.
	/// </summary>
	private void onClickBottomBtn(int idx)
	{
		if(isFull())
		{
			Menu_CardEditLeader.decide(StaticUI.eCardMenu.MemberChange, idx);
		}
	}

	/// <summary>
	/// In tutorial phase 6 a changed member, with every slot filled, turns the bottom menu's OK
	/// (locked by the deck list) back on, with the touch guide moved onto it.
	/// </summary>
	private void guideTutorialDecide()
	{
		if(Tutorial.TutorialManager.getNowMainPhase() != Tutorial.eMainPhase.Phase6 || !isFull())
		{
			return;
		}
		guideTutorialDecide(transform);
	}

	/// <summary>
	/// Turns the bottom menu's OK, locked by a tutorial phase, back on, with the touch guide moved
	/// onto it (also the phase 3 power-up's, once a card is chosen).
	/// </summary>
	public static void guideTutorialDecide(Transform parent)
	{
		StaticUI.Instance.MainMenu.setEnableButton(Menu_Main.eBtn.OK, true);
		GameObject panel = new GameObject();
		panel.transform.localPosition = Tutorial.TutorialManager.getTutorialMenuPos(Tutorial.eTutorialMenuPos.Decide);
		Libs.bindTransform(parent, panel.transform);
		Tutorial.TutorialManager.clearTutorialMenu();
		Tutorial.TutorialManager.addTutorialMenu(Tutorial.eAnim.AnimTouch, panel.transform);
	}

	private Param.User.UserDeck getDeck()
	{
		return user_.getDeck((int)deck_type_);
	}

	/// <summary>
	/// The deck list and the server read each slot as a card.
	/// </summary>
	private bool isFull()
	{
		foreach(Param.User.UserDeckCard itr in getDeck().user_deck_card)
		{
			if(user_.getCard(itr.user_card_id) == null)
			{
				return false;
			}
		}
		return true;
	}

	private void onTapCard(CardMenu.CardData card)
	{
		Param.User.UserDeck deck = getDeck();
		if(deck == null || card.user_card == null)
		{
			return;
		}
		int id = card.user_card.user_card_id;
		// The leader is not a member.
		if(deck.user_deck_leader_card_id == id)
		{
			return;
		}
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			if(itr.user_card_id == id)
			{
				itr.user_card_id = 0;
				Sound.Instance.playSE(Sound.eSERoot.SE001);
				updateMembers();
				guideTutorialDecide();
				return;
			}
		}
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			if(user_.getCard(itr.user_card_id) == null)
			{
				itr.user_card_id = id;
				Sound.Instance.playSE(Sound.eSERoot.SE001);
				updateMembers();
				guideTutorialDecide();
				return;
			}
		}
	}

	private void onClickAllRemove(GameObject obj)
	{
		Param.User.UserDeck deck = getDeck();
		if(deck == null)
		{
			return;
		}
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			itr.user_card_id = 0;
		}
		updateMembers();
	}

	/// <summary>
	/// Fills the free slots with the cards of highest attack not yet in the deck.
	/// </summary>
	private void onClickAuto(GameObject obj)
	{
		Param.User.UserDeck deck = getDeck();
		if(deck == null || user_.user_cards == null)
		{
			return;
		}
		List<int> used = new List<int>();
		used.Add(deck.user_deck_leader_card_id);
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			used.Add(itr.user_card_id);
		}
		List<Param.User.UserCard> free = new List<Param.User.UserCard>();
		foreach(Param.User.UserCard itr in user_.user_cards)
		{
			if(!used.Contains(itr.user_card_id))
			{
				free.Add(itr);
			}
		}
		free.Sort((a, b) => getAtk(b) - getAtk(a));
		int idx = 0;
		foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
		{
			if(idx >= free.Count)
			{
				break;
			}
			if(user_.getCard(itr.user_card_id) == null)
			{
				itr.user_card_id = free[idx++].user_card_id;
			}
		}
		updateMembers();
	}

	private static int getAtk(Param.User.UserCard card)
	{
		return (int)GP.Instance.calcCardParam(card.card_id, card.lv, GP.Instance.ComplateRateFactions).atk;
	}

	private void onClickBack(GameObject obj)
	{
		if(isFull())
		{
			CoroutinePlayer.Instance.StartCoroutine(Menu_CardEditLeader.backToDeckList(StaticUI.eCardMenu.MemberChange, deck_type_));
		}
	}

	private void updateMembers()
	{
		foreach(EditCard itr in cards_)
		{
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
		cards_.Clear();
		Param.User.UserDeck deck = getDeck();
		if(deck == null)
		{
			return;
		}
		for(int i = 0;i < deck.user_deck_card.Length && i < locators_.Count;i++)
		{
			Param.User.UserCard user_card = user_.getCard(deck.user_deck_card[i].user_card_id);
			if(user_card == null)
			{
				continue;
			}
			EditCard card = Card.create<EditCard>(user_card.card_id, locators_[i], ResourcesPath.eCardTexType.Small);
			card.setupEditCard(user_card, null, false);
			card.collider.enabled = false;
			cards_.Add(card);
		}
		if(cost_ != null)
		{
			cost_.text = GP.Instance.getSumDeckCost(user_, deck.user_deck_id).ToString();
		}
	}
}
