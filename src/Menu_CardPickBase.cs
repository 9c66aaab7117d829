using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// What the card panels that pick cards of the user's list (combine, instruction, sale) share: a
/// tap on a listed card goes to pick, and a tap it takes plays the tap sound and updates the view.
/// </summary>
public abstract class Menu_CardPickBase : MonoBehaviour {

	/// <summary>
	/// Takes or lets go the tapped card; false when the tap changes nothing.
	/// </summary>
	protected abstract bool pick(Param.User.UserCard uc);

	protected abstract void updateView();

	/// <summary>
	/// Listens to the taps on the card list (once, however often the panel is set up) and shows
	/// the view.
	/// </summary>
	protected void startPicking()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
			StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		}
		updateView();
	}

	private void OnDestroy()
	{
		if(Singleton<StaticUI>.Instance != null && StaticUI.Menu_CardCtrl != null)
		{
			StaticUI.Menu_CardCtrl.OnTapCB -= onTapCard;
		}
	}

	private void onTapCard(CardMenu.CardData card)
	{
		if(card.user_card == null || !pick(card.user_card))
		{
			return;
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		updateView();
	}

	/// <summary>
	/// Takes the card out of the list when it is in, else puts it in when it may be used up.
	/// </summary>
	protected static bool toggle(List<Param.User.UserCard> list, Param.User.UserCard uc, bool can_use)
	{
		Param.User.UserCard found = list.Find(s => s.user_card_id == uc.user_card_id);
		if(found != null)
		{
			list.Remove(found);
		}
		else if(can_use)
		{
			list.Add(uc);
		}
		return found != null || can_use;
	}

	/// <summary>
	/// A card that leads or stands in any deck is kept: the decks read each slot as a card.
	/// </summary>
	protected static bool isDeckCard(int user_card_id)
	{
		Param.User.User user = GP.Instance.PlayerData;
		if(user.user_deck == null)
		{
			return false;
		}
		foreach(Param.User.UserDeck deck in user.user_deck)
		{
			if(deck == null)
			{
				continue;
			}
			if(deck.user_deck_leader_card_id == user_card_id)
			{
				return true;
			}
			foreach(Param.User.UserDeckCard itr in deck.user_deck_card)
			{
				if(itr.user_card_id == user_card_id)
				{
					return true;
				}
			}
		}
		return false;
	}

	protected static void setText(UILabel label, string text)
	{
		if(label != null)
		{
			label.text = text;
		}
	}
}
