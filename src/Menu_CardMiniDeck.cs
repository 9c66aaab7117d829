using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A small view of one deck inside the quest, raid-boss and coliseum info panels: the leader and
/// members in a row. "BTN_MiniDeckCard" (the cards) and "BTN_TeamEdit" report through OnClickCB.
/// </summary>
public class Menu_CardMiniDeck : MonoBehaviour {

	/// <summary>
	/// Values reported through OnClickCB: Card 0, OPEN_TEAMEDIT 1.
	/// </summary>
	public enum eBtn
	{
		Card,
		OPEN_TEAMEDIT,

		MAX,
	}

	public Libs.SelectCB OnClickCB;

	private List<BasicCard> cards_ = new List<BasicCard>();

	public void setup(Param.User.User user, int deck_id, Libs.SelectCB cb)
	{
		// Replaces any callback set earlier.
		OnClickCB = cb;
		Transform t = transform;
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_MiniDeckCard"), gameObject, "onClickCard", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_TeamEdit"), gameObject, "onClickTeamEdit", UIButtonMessage.Trigger.OnClick);

		// Cards from an earlier setup are destroyed so setup can run again without stacking cards.
		foreach(BasicCard itr in cards_)
		{
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
		cards_.Clear();

		// deck_id goes to getDeck; callers pass an eDeckType as an int. With no deck, the view
		// stays empty and hp_value and atk_value keep their earlier text.
		Param.User.UserDeck deck = user.getDeck(deck_id);
		if(deck == null)
		{
			return;
		}
		createCard(user, deck.user_deck_leader_card_id, Libs.getChildGameObject(t, "leader").transform);
		for(int i = 0;i < deck.user_deck_card.Length;i++)
		{
			createCard(user, deck.user_deck_card[i].user_card_id, Libs.getChildGameObject(t, "member_" + i.ToString("00")).transform);
		}

		int hp = 0;
		int atk = 0;
		// hp and atk start at 0 and are filled through ref for the same deck id.
		GP.Instance.calcDeckParam(user, deck_id, ref hp, ref atk, GP.Instance.ComplateRateFactions);
		UILabel hp_label = Libs.getChildComponent<UILabel>(t, "hp_value");
		if(hp_label != null)
		{
			hp_label.text = hp.ToString();
		}
		UILabel atk_label = Libs.getChildComponent<UILabel>(t, "atk_value");
		if(atk_label != null)
		{
			atk_label.text = atk.ToString();
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void createCard(Param.User.User user, int user_card_id, Transform locator)
	{
		// An id with no user card, e.g. an empty slot, leaves that locator empty.
		Param.User.UserCard user_card = user.getCard(user_card_id);
		if(user_card == null)
		{
			return;
		}
		cards_.Add(Card.create<BasicCard>(user_card.card_id, locator, ResourcesPath.eCardTexType.Small));
	}

	private void onClickCard(GameObject obj)
	{
		onClick(eBtn.Card);
	}

	private void onClickTeamEdit(GameObject obj)
	{
		onClick(eBtn.OPEN_TEAMEDIT);
	}

	private void onClick(eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}
}
