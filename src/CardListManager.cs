/*
 * Runs the card list screen: it loads the card catalogue and pocket data, keeps a page number and
 * a bitmask filter for faction and rarity, and counts owned copies against deck use. Awake
 * registers the two states and seeds the filter from the player's faction plus RareN. setup shows
 * the Back panel, waits for loadCardList, then enters the Top state. Pocket responses merge into
 * card_pocket_data_ keyed by card id. attachPanelComponent caches the menu components that the
 * pocket and re-summon handlers call. end saves the ids of collected cards before the base
 * teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param.CardList;
using Param.Common;
using Param.User;
using Param.Card;

public class CardListManager : SceneManagerBase<CardListManager>
{
	public enum ePanel
	{
		Back = 0,
		Top,
		DetailPopup,
		CardBig,
		DetailPocketPopup,
		UnitSelect,

		MAX,
		// Older names some callers still use for the values above.
		UserPlate = Back,
		LastMenu = Top,
	}
	
	public enum eState
	{
		Top,
		UnitSelect,
		
		MAX
	}

	public enum eDetailPopupBtn
	{
		Left,
		Right,

		MAX
	}

	/// <summary>
	/// Replaced wholesale by setCardListDataResponse; loadCardList creates an empty one first so
	/// end can iterate it even before the fetch fills it.
	/// </summary>
	public Dictionary<int, CardListData> card_list_data_;
	/// <summary>
	/// Keyed by card id. It is created only in loadCardList, so the pocket response handlers need
	/// setup to have run.
	/// </summary>
	public Dictionary<int, CardPocketData> card_pocket_data_;

	public Menu_CardListTop Menu_Top { get; private set; }

	public Menu_CardListDetail Menu_Detail { get; private set; }

	public Menu_CardListCardBig Menu_CardBig { get; private set; }

	public Menu_CardListDetailPocket Menu_DetailPocket { get; private set; }

	public Menu_CardListUnitSelect Menu_UnitSelect { get; private set; }

	public int[] LastCardIDToUserCardID {
		get;
		set;
	}
	public int NowPage;
	/// <summary>
	/// Combination of eFilter bits. The faction and rarity getters below return the first set bit
	/// in a fixed order.
	/// </summary>
	public int NowFilter;
	public bool isMenuTopFadeInFlg;
	public bool isDetailPopupDraw;
	public bool isDetailPocketPopupDraw;

	public enum eFilter
	{
		FactRed = 1 << 0,
		FactBlue = 1 << 1,
		FactGreen = 1 << 2,

		RareN = 1 << 3,
		RareHN = 1 << 4,
		RareR = 1 << 5,
		RareHR = 1 << 6,
		RareSR = 1 << 7,
		RareLR = 1 << 8
	}

	public enum eMatchType
	{
		Fact,
		Rare
	}

	/// <summary>
	/// Odd values because getCardMatchFilter also accepts rarity + 1. N covers rarities 1 and 2, HN
	/// covers 3 and 4, and so on.
	/// </summary>
	public enum eMatchRare
	{
		N = 1,
		HN = 3,
		R = 5,
		HR = 7,
		SR = 9,
		LR = 11
	}
	
	public enum eTweenAnim
	{
		Open,
		Close,
		MoveOutRight,
		MoveInLeft,
		MoveOutLeft,
		MoveInRight,
		MAX
	}

	public eTweenAnim DetailOpenAnim;

	/// <summary>
	/// NowFilter starts at 0, so after these calls it holds exactly the faction bit plus RareN. A
	/// Blue player gets 2 | 8 = 10; a faction other than Blue or Green falls back to FactRed.
	/// </summary>
	private void Awake()
	{
		setupBase(
			(int)ePanel.MAX,
			(int)eState.MAX);
		
		setStateType((int)eState.Top, typeof(CardListState_Top));
		setStateType((int)eState.UnitSelect, typeof(CardListState_UnitSelect));


		NowPage = 0;
		isMenuTopFadeInFlg = false;
		setFilter(getFilterFact((eFaction)GP.Instance.PlayerData.user_faction));
		setFilter(eFilter.RareN);
	}

	/// <summary>
	/// Merges the ids of cards with is_get_card == 1 into the saved list, skipping ids already
	/// there. The list is written back and saved before base.end.
	/// </summary>
	public override void end()
	{
		List<int> local_seive = GP.Instance.localSaveData.get_card_id;
		if (local_seive == null)
			local_seive = new List<int>();

		foreach (int key in card_list_data_.Keys)
		{
			if (card_list_data_[key].is_get_card == 1)
			{
				if (!local_seive.Contains(card_list_data_[key].card_id))
				{
					local_seive.Add(card_list_data_[key].card_id);
				}
			}
		}

		GP.Instance.localSaveData.get_card_id = local_seive;
		GP.Instance.localSave();
		base.end();
	}

	public IEnumerator setup()
	{
		setActivePanel((int)ePanel.Back, true);
		// The load must finish before changeState so the Top state sees the fetched card list.
		yield return CoroutinePlayer.Instance.StartCoroutine(loadCardList());
		changeState((int)eState.Top);
	}
	
	protected override void attachPanelComponent(int panel, bool isActive, GameObject panelObj)
	{
		// Back has no case, so no component is cached for it.
		switch((ePanel)panel)
		{
		case ePanel.Top:
			Menu_Top = Libs.attachComponent<Menu_CardListTop>(panelObj);
			break;
		case ePanel.DetailPopup:
			Menu_Detail = Libs.attachComponent<Menu_CardListDetail>(panelObj);
			break;
		case ePanel.CardBig:
			Menu_CardBig = Libs.attachComponent<Menu_CardListCardBig>(panelObj);
			break;
		case ePanel.DetailPocketPopup:
			Menu_DetailPocket = Libs.attachComponent<Menu_CardListDetailPocket>(panelObj);
			break;
		case ePanel.UnitSelect:
			Menu_UnitSelect = Libs.attachComponent<Menu_CardListUnitSelect>(panelObj);
			break;
		}
	}

	public void setCardListDataResponse()
	{
		card_list_data_ = GP.Instance.getCardListDic();
	}

	/// <summary>
	/// Skips ids already present, and does nothing if parsing fails. Unlike
	/// setCardPocketDataResponse it does not refresh Menu_Top.
	/// </summary>
	public void setCardPocketListDataResponse(string response)
	{
		CardPocketData[] data = null;
		if (JsonParamBase.parce_basic<CardPocketData>(out data, response, "pocket_card", false))
		{
			foreach (CardPocketData single_data in data)
			{
				if(!card_pocket_data_.ContainsKey(single_data.card_id))
					card_pocket_data_.Add(single_data.card_id, single_data);
			}
		}
	}

	public void setCardPocketDataResponse(string response)
	{
		CardPocketData[] data;
		if(JsonParamBase.parce_basic<CardPocketData>(out data, response, "pocket_card", false))
		{
			foreach (CardPocketData single_data in data)
			{
				if(!card_pocket_data_.ContainsKey(single_data.card_id))
				{
					card_pocket_data_.Add(single_data.card_id, single_data);
					// Only newly added ids refresh the top menu, so Menu_Top must already be
					// attached.
					Menu_Top.updatePocket(single_data.card_id);
				}
			}
		}
	}

	/// <summary>
	/// The selected id is read before the response is merged. If the card is in the pocket
	/// afterwards, it is removed and the top menu is refreshed. The point cost is deducted whether
	/// or not a removal happened.
	/// </summary>
	public void setReSummonDataResponse(string response)
	{
		int card_id = Menu_DetailPocket.getSelectCardID();
		setCardPocketDataResponse(response);

		if (card_pocket_data_.ContainsKey(card_id))
		{
			card_pocket_data_.Remove(card_id);
			Menu_Top.updateReSummon(card_id);
		}

		int point = Menu_DetailPocket.getResummonPoint();
		GP.Instance.PlayerData.growth_point -= point;
	}

	/// <summary>
	/// Dictionaries are created only when null, so existing pocket entries survive a reload.
	/// </summary>
	private IEnumerator loadCardList()
	{
		if(card_list_data_ == null)
			card_list_data_ = new Dictionary<int, CardListData>();

		if (card_pocket_data_ == null)
			card_pocket_data_ = new Dictionary<int, CardPocketData>();
		
		yield return CoroutinePlayer.Instance.StartCoroutine(NetworkUtility.getCardListData(0, 0));
		setCardListDataResponse();
	}

	/// <summary>
	/// Returns owned copies minus copies placed in decks, with both counts written to num and
	/// deckNum. user_card_cnt stops one user card being counted twice, whether it is in several
	/// decks or is both member and leader. Example: 3 copies, one in two decks and another as a
	/// leader gives num 3, deckNum 2, result 1.
	/// </summary>
	public int getHaveCardCnt(int card_id, ref int num, ref int deckNum)
	{
		Param.User.User player_date = GP.Instance.PlayerData;
		int cnt = 0;
		foreach (UserCard user_card in player_date.user_cards)
		{
			if (user_card.card_id == card_id)
				++cnt;
		}

		int use_cnt = 0;
		List<int> user_card_cnt = new List<int>();
		foreach (UserDeck deck in player_date.user_deck)
		{
			foreach (UserDeckCard u_d_c in deck.user_deck_card)
			{
				if (!user_card_cnt.Contains(u_d_c.user_card_id) && player_date.getCard(u_d_c.user_card_id).card_id == card_id)
				{
					++use_cnt;
					user_card_cnt.Add(u_d_c.user_card_id);
				}
			}

			if (!user_card_cnt.Contains(deck.user_deck_leader_card_id) && player_date.getCard(deck.user_deck_leader_card_id).card_id == card_id)
			{
				++use_cnt;
				user_card_cnt.Add(deck.user_deck_leader_card_id);
			}
		}

		deckNum = use_cnt;
		num = cnt;

		return num - deckNum;
	}

	/// <summary>
	/// Returns the user card ids of this card that sit in no deck, as member or leader. It returns
	/// null when no copy is owned and an empty array when every copy is in use.
	/// </summary>
	public int[] getCardIDToUserCardID(int card_id)
	{
		List<int> have_card = new List<int>();
		foreach (UserCard user_card in GP.Instance.PlayerData.user_cards)
		{
			if (user_card != null && user_card.card_id == card_id && !have_card.Contains(user_card.user_card_id))
				have_card.Add(user_card.user_card_id);
		}

		if (have_card.Count == 0)
			return null;

		foreach (UserDeck deck in GP.Instance.PlayerData.user_deck)
		{
			foreach (UserDeckCard u_d_c in deck.user_deck_card)
			{
				if (have_card.Contains(u_d_c.user_card_id) && 
					GP.Instance.PlayerData.getCard(u_d_c.user_card_id).card_id == card_id)
					have_card.Remove(u_d_c.user_card_id);
			}

			if (have_card.Contains(deck.user_deck_leader_card_id) &&
				GP.Instance.PlayerData.getCard(deck.user_deck_leader_card_id).card_id == card_id)
				have_card.Remove(deck.user_deck_leader_card_id);
		}
		return have_card.ToArray();
	}

	public CardPocketData getCardPocketData(int card_id)
	{
		if (card_pocket_data_.ContainsKey(card_id))
		{
			return card_pocket_data_[card_id];
		}

		return null;
	}

	/// <summary>
	/// Bitwise OR only adds bits; an already set faction or rarity bit stays set.
	/// </summary>
	public void setFilter(eFilter filter)
	{
		NowFilter = NowFilter | (int)filter;
	}

	/// <summary>
	/// XOR runs only when every bit of the flag is set, so this clears the flag and never turns it
	/// on.
	/// </summary>
	public void deleteFilter(eFilter filter)
	{
		int temp = NowFilter & (int)filter;
		if(temp == (int)filter)
			NowFilter = NowFilter ^ (int)filter;
	}

	/// <summary>
	/// True only when all bits of the flag are set.
	/// </summary>
	public bool getFilter(eFilter filter)
	{
		int temp = NowFilter & (int)filter;
		if(temp == (int)filter)
			return true;

		return false;
	}

	/// <summary>
	/// Blue wins over Green. Red is returned when neither is set, even if no faction bit is set at
	/// all.
	/// </summary>
	public eFilter getFilterFact()
	{
		if(getFilter(eFilter.FactBlue))
			return eFilter.FactBlue;
		else if(getFilter(eFilter.FactGreen))
			return eFilter.FactGreen;

		return eFilter.FactRed;
	}

	public int getFilterToParamCommonFaction()
	{
		if(getFilter(eFilter.FactBlue))
			return (int)eFaction.Blue;
		else if(getFilter(eFilter.FactGreen))
			return (int)eFaction.Green;

		return (int)eFaction.Red;
	}

	/// <summary>
	/// Checks N up to SR in order and falls back to LR, even when no rarity bit is set.
	/// </summary>
	public eFilter getFilterRare()
	{
		if(getFilter(eFilter.RareN))
			return eFilter.RareN;
		else if(getFilter(eFilter.RareHN))
			return eFilter.RareHN;
		else if(getFilter(eFilter.RareR))
			return eFilter.RareR;
		else if(getFilter(eFilter.RareHR))
			return eFilter.RareHR;
		else if(getFilter(eFilter.RareSR))
			return eFilter.RareSR;

		return eFilter.RareLR;
	}

	/// <summary>
	/// Same precedence as getFilterRare, mapped to eMatchRare values.
	/// </summary>
	public int getMatchRare()
	{
		if (getFilter(eFilter.RareN))
			return (int)eMatchRare.N;
		else if (getFilter(eFilter.RareHN))
			return (int)eMatchRare.HN;
		else if (getFilter(eFilter.RareR))
			return (int)eMatchRare.R;
		else if (getFilter(eFilter.RareHR))
			return (int)eMatchRare.HR;
		else if (getFilter(eFilter.RareSR))
			return (int)eMatchRare.SR;

		return (int)eMatchRare.LR;
	}

	public eFilter getFilterFact(eFaction fact)
	{
		if(fact == eFaction.Blue)
			return eFilter.FactBlue;
		else if(fact == eFaction.Green)
			return eFilter.FactGreen;

		return eFilter.FactRed;
	}

	/// <summary>
	/// For Fact, a card of faction type_value matches only while the filter bit is set, and Bless
	/// cards match regardless of the filter. For Rare, rarity type_value or type_value + 1 matches
	/// while the filter is set; with type_value 5 (R), rarity 6 passes. Any other type returns
	/// false.
	/// </summary>
	public bool getCardMatchFilter(CardData card, int type, int type_value, eFilter filter)
	{
		if (type == (int)eMatchType.Fact)
		{
			if ((card.faction == type_value &&
				getFilter(filter)) ||
				card.faction == (int)eFaction.Bless)
			{
				return true;
			}
		}
		else if (type == (int)eMatchType.Rare)
		{
			if (card.rarity == type_value ||
				card.rarity == type_value + 1)
			{
				if (getFilter(filter))
				{
					return true;
				}
			}
		}

		return false;
	}

	/// <summary>
	/// Pads to at least four digits: 7 becomes "0007", 12345 stays "12345", -7 becomes "-0007".
	/// </summary>
	public string numToString(int num)
	{
		return num.ToString("0000");
	}
}
