using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One deck shown as a list item: its leader and members, hp, attack, sp and cost.
/// </summary>
public class Menu_CardDeckListItem : MonoBehaviour {

	private List<EditCard> cards_ = new List<EditCard>();

	/// <summary>
	/// deck_idx indexes user.user_deck. With is_button_enable the item's button sends
	/// "onClickDeckItem" to receiver; with is_favo_enable the cards' favourite marks can be
	/// tapped.
	/// </summary>
	public void setup(Param.User.User user, int deck_idx, GameObject receiver, bool is_button_enable, bool is_favo_enable)
	{
		Transform t = transform;
		// Cards from an earlier setup are destroyed so the item can be set up again without
		// stacking cards.
		foreach(EditCard itr in cards_)
		{
			if(itr != null)
			{
				Destroy(itr.gameObject);
			}
		}
		cards_.Clear();

		if(is_button_enable && receiver != null)
		{
			NGUILibs.registerButtonMsgNGUI(gameObject, receiver, "onClickDeckItem", UIButtonMessage.Trigger.OnClick);
		}

		// When no deck is found, the item is left without cards and its labels keep their earlier
		// text. The button registration above has already been made.
		Param.User.UserDeck deck = user.getDeckOfIndex(deck_idx);
		if(deck == null)
		{
			return;
		}

		createCard(user, deck.user_deck_leader_card_id, Libs.getChildGameObject(t, "leader").transform, is_favo_enable);
		for(int i = 0;i < deck.user_deck_card.Length;i++)
		{
			// Member i goes under "member_" + two digits, e.g. "member_02", one child per slot of
			// user_deck_card.
			createCard(user, deck.user_deck_card[i].user_card_id, Libs.getChildGameObject(t, "member_" + i.ToString("00")).transform, is_favo_enable);
		}

		int hp = 0;
		int atk = 0;
		// hp and atk start at 0 and are filled through ref.
		GP.Instance.calcDeckParam(user, deck.user_deck_id, ref hp, ref atk, GP.Instance.ComplateRateFactions);
		setLabel(t, "hp_value", hp.ToString());
		setLabel(t, "atk_value", atk.ToString());
		setLabel(t, "sp_value", GP.Instance.getDeckSP(user, deck.user_deck_id).ToString());
		setLabel(t, "cost_value", GP.Instance.getSumDeckCost(user, deck.user_deck_id).ToString());
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void createCard(Param.User.User user, int user_card_id, Transform locator, bool is_favo_enable)
	{
		// An id with no user card, e.g. an empty slot, leaves that locator empty.
		Param.User.UserCard user_card = user.getCard(user_card_id);
		if(user_card == null)
		{
			return;
		}
		EditCard card = Card.create<EditCard>(user_card.card_id, locator, ResourcesPath.eCardTexType.Small);
		card.setupEditCard(user_card, null, is_favo_enable);
		// The card's collider is off so taps reach the item's own button instead of the card.
		card.collider.enabled = false;
		cards_.Add(card);
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}
}
