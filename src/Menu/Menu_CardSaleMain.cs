using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sale of cards: taps on cards of the user's list add or remove them from the sale, which
/// shows the growth points it brings; "BTN_Sale" reports through OnClickButton.
/// </summary>
public class Menu_CardSaleMain : MonoBehaviour {

	public enum eBtn
	{
		Sale,

		MAX,
	}

	public Libs.SelectCB OnClickButton;

	private List<Param.User.UserCard> sale_ = new List<Param.User.UserCard>();
	private UIButton sale_btn_;
	private UILabel num_;
	private UILabel price_;

	/// <summary>
	/// Opens the user's card list with the given filter and sort, with nothing chosen.
	/// </summary>
	public IEnumerator setup(Param.User.User user, Menu_HaveCards.eFilter filter, Menu_HaveCards.eSort sort)
	{
		sale_.Clear();
		Transform t = transform;
		sale_btn_ = Libs.getChildComponent<UIButton>(t, "BTN_Sale");
		NGUILibs.registerButtonMsgNGUI(sale_btn_.gameObject, gameObject, "onClickSale", UIButtonMessage.Trigger.OnClick);
		num_ = Libs.getChildComponent<UILabel>(t, "sale_num");
		price_ = Libs.getChildComponent<UILabel>(t, "sale_price");

		yield return StartCoroutine(Singleton<StaticUI>.Instance.setupHaveCards(filter, sort));
		StaticUI.Menu_CardCtrl.OnTapCB += onTapCard;
		updateView();
	}

	/// <summary>
	/// The chosen user card ids; null when nothing is chosen.
	/// </summary>
	public List<int> getSaleCardList()
	{
		if(sale_.Count <= 0)
		{
			return null;
		}
		List<int> ret = new List<int>();
		foreach(Param.User.UserCard itr in sale_)
		{
			ret.Add(itr.user_card_id);
		}
		return ret;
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
		Param.User.UserCard uc = card.user_card;
		if(uc == null)
		{
			return;
		}
		Param.User.UserCard found = sale_.Find(s => s.user_card_id == uc.user_card_id);
		if(found != null)
		{
			sale_.Remove(found);
		}
		else
		{
			// Favourite cards and cards in a deck are kept.
			if(uc.is_favorite != 0 || isDeckCard(uc.user_card_id))
			{
				return;
			}
			sale_.Add(uc);
		}
		Sound.Instance.playSE(Sound.eSERoot.SE001);
		updateView();
	}

	private static bool isDeckCard(int user_card_id)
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

	private void onClickSale(GameObject obj)
	{
		if(OnClickButton != null)
		{
			OnClickButton((int)eBtn.Sale);
		}
	}

	private void updateView()
	{
		if(num_ != null)
		{
			num_.text = sale_.Count.ToString();
		}
		if(price_ != null)
		{
			price_.text = GP.Instance.calcCardSalePrice(sale_).ToString();
		}
		NGUILibs.setUIbuttonEnable(sale_btn_.gameObject, sale_.Count > 0);
	}
}
