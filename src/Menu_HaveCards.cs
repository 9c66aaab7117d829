using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The list of the user's cards shown under the card menus (power-up, sale, combine, skill
/// inheritance, deck edit). Cards are EditCards made by CardCtrl, so taps and favourite marks
/// go through it; the sub-menus listen to CardCtrl.OnTapCB.
/// </summary>
public class Menu_HaveCards : MonoBehaviour {

	/// <summary>
	/// Saved as an int per scene by LocalSaveData.
	/// </summary>
	public enum eFilter
	{
		Non,
		Red,
		Blue,
		Green,

		MAX,
	}

	/// <summary>
	/// Saved as an int per scene by LocalSaveData.
	/// </summary>
	public enum eSort
	{
		Rare_High,
		Rare_Low,
		Lv_High,
		Lv_Low,
		New,
		Old,

		MAX,
	}

	public enum eBtn
	{
		Filter,
		Sort,

		MAX,
	}

	/// <summary>
	/// Applied after the chosen sort when set; callers reset it to null when the list closes.
	/// </summary>
	public static System.Comparison<Param.User.UserCard> SortExtention;

	public CardMenu.Menu_CardCtrlBase CardCtrl { get; private set; }
	public eFilter Filter { get; private set; }
	public eSort Sort { get; private set; }

	private Param.User.User edit_user_;
	private UIButton[] buttons_;
	private UILabel filter_label_;
	private UILabel sort_label_;
	private UILabel num_label_;
	private Transform grid_;

	private void Awake()
	{
		Transform t = transform;
		CardCtrl = Libs.attachComponent<CardMenu.Menu_CardCtrlBase>(gameObject);
		CardCtrl.AllCardInsts = new List<CardMenu.CardData>();

		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Filter] = Libs.getChildComponent<UIButton>(t, "BTN_HaveCardsFilter");
		buttons_[(int)eBtn.Sort] = Libs.getChildComponent<UIButton>(t, "BTN_HaveCardsSort");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Filter].gameObject, gameObject, "onClickFilter", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Sort].gameObject, gameObject, "onClickSort", UIButtonMessage.Trigger.OnClick);
		filter_label_ = buttons_[(int)eBtn.Filter].GetComponentInChildren<UILabel>();
		sort_label_ = buttons_[(int)eBtn.Sort].GetComponentInChildren<UILabel>();
		num_label_ = Libs.getChildComponent<UILabel>(t, "card_num");
		grid_ = Libs.getChildGameObject(t, "Cards/Grid").transform;
	}

	/// <summary>
	/// Lists the user's cards with the given filter and sort. The user is edited in place: the
	/// favourite marks are written into its cards.
	/// </summary>
	public IEnumerator setup(Param.User.User user, eFilter filter, eSort sort)
	{
		edit_user_ = user;
		Filter = (filter < eFilter.Non || filter >= eFilter.MAX) ? eFilter.Non : filter;
		Sort = (sort < eSort.Rare_High || sort >= eSort.MAX) ? eSort.Rare_High : sort;
		CardCtrl.IsUpdateOK = false;
		clearCards();
		yield return null;
		createCards();
		CardCtrl.IsUpdateOK = true;
	}

	public void end()
	{
		CardCtrl.IsUpdateOK = false;
		clearCards();
	}

	public Param.User.User getEditUser()
	{
		return edit_user_;
	}

	/// <summary>
	/// "user_card_id,flag|..." for the cards whose favourite mark was changed in this list;
	/// empty when none was.
	/// </summary>
	public string getFavoUpdateStatusPacket()
	{
		List<int> flags = new List<int>();
		List<int> ids = new List<int>();
		foreach(CardMenu.CardData itr in CardCtrl.AllCardInsts)
		{
			if(itr.card_inst != null && itr.card_inst.IsChangeFavo)
			{
				ids.Add(itr.user_card.user_card_id);
				flags.Add(itr.user_card.is_favorite);
			}
		}
		return NetworkUtility.getUserCardFavoritePacket(flags.ToArray(), ids.ToArray());
	}

	public void setEnableButton(eBtn btn, bool is_enable)
	{
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, is_enable);
	}

	private void onClickFilter(GameObject obj)
	{
		Filter = (eFilter)(((int)Filter + 1) % (int)eFilter.MAX);
		refresh();
	}

	private void onClickSort(GameObject obj)
	{
		Sort = (eSort)(((int)Sort + 1) % (int)eSort.MAX);
		refresh();
	}

	private void refresh()
	{
		clearCards();
		createCards();
	}

	private void clearCards()
	{
		// deleteCard takes the card out of AllCardInsts, so a copy is walked.
		foreach(CardMenu.CardData itr in CardCtrl.AllCardInsts.ToArray())
		{
			CardCtrl.deleteCard(itr);
		}
	}

	private void createCards()
	{
		List<Param.User.UserCard> cards = new List<Param.User.UserCard>();
		if(edit_user_ != null && edit_user_.user_cards != null)
		{
			foreach(Param.User.UserCard itr in edit_user_.user_cards)
			{
				if(isFilterOK(itr))
				{
					cards.Add(itr);
				}
			}
		}
		cards.Sort(compare);
		if(SortExtention != null)
		{
			cards.Sort(SortExtention);
		}

		for(int i = 0;i < cards.Count;i++)
		{
			Transform locator = Libs.getChildGameObject(grid_, "locator" + i.ToString("000")).transform;
			CardCtrl.createCard(cards[i], locator, ResourcesPath.eCardTexType.Small, true);
		}

		if(filter_label_ != null)
		{
			filter_label_.text = Filter.ToString();
		}
		if(sort_label_ != null)
		{
			sort_label_.text = Sort.ToString();
		}
		if(num_label_ != null && edit_user_ != null && edit_user_.user_cards != null)
		{
			num_label_.text = cards.Count.ToString() + "/" + edit_user_.user_cards.Length.ToString();
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	private bool isFilterOK(Param.User.UserCard card)
	{
		if(Filter == eFilter.Non)
		{
			return true;
		}
		Param.Card.CardData data;
		if(!GP.Instance.getCardData(card.card_id, out data))
		{
			return false;
		}
		switch(Filter)
		{
		case eFilter.Red:	return data.faction == (int)Param.Common.eFaction.Red;
		case eFilter.Blue:	return data.faction == (int)Param.Common.eFaction.Blue;
		case eFilter.Green:	return data.faction == (int)Param.Common.eFaction.Green;
		}
		return true;
	}

	private int compare(Param.User.UserCard a, Param.User.UserCard b)
	{
		int ret = 0;
		switch(Sort)
		{
		case eSort.Rare_High:	ret = getRarity(b) - getRarity(a);	break;
		case eSort.Rare_Low:	ret = getRarity(a) - getRarity(b);	break;
		case eSort.Lv_High:		ret = b.lv - a.lv;					break;
		case eSort.Lv_Low:		ret = a.lv - b.lv;					break;
		case eSort.New:			ret = b.user_card_id - a.user_card_id;	break;
		case eSort.Old:			ret = a.user_card_id - b.user_card_id;	break;
		}
		// Equal keys keep a stable order by card id, then by user card id.
		if(ret == 0)
		{
			ret = a.card_id - b.card_id;
		}
		if(ret == 0)
		{
			ret = a.user_card_id - b.user_card_id;
		}
		return ret;
	}

	private static int getRarity(Param.User.UserCard card)
	{
		Param.Card.CardData data;
		if(GP.Instance.getCardData(card.card_id, out data))
		{
			return data.rarity;
		}
		return 0;
	}
}
