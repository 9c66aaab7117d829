using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param.Common;

/// <summary>
/// Cards: the card master and its level tables, the rules computed from them (level, stats, deck
/// totals, prices), the card collection (got cards and completion rates) and card pictures.
/// </summary>
public partial class GP
{
	//--------------------------------------------------------------------------------
	// Card master
	//--------------------------------------------------------------------------------
	public bool getCardData(int card_id, out Param.Card.CardData data)
	{
		return card_datas_.TryGetValue(card_id, out data);
	}

	public bool getCardDrawData(int card_id, out Param.Card.CardDrawData data)
	{
		return card_draw_datas_.TryGetValue(card_id, out data);
	}

	public bool getRarity(int rarity, out RarityMst data)
	{
		return rarity_datas_.TryGetValue(rarity, out data);
	}

	/// <summary> The card's rarity as text (the rarity's name in messages 1002000+). </summary>
	public string getCardRarityText(int card_id)
	{
		Param.Card.CardData data = null;
		if (getCardData(card_id, out data) == false)
		{	return string.Empty;	}
		return getMsg(MSG_RARITY_BASE + data.rarity);
	}

	/// <summary> The card's faction as text (messages 1001000+ for factions 1..). </summary>
	public string getCardFacterText(int card_id)
	{
		Param.Card.CardData data = null;
		if (getCardData(card_id, out data) == false)
		{	return string.Empty;	}
		return getMsg(MSG_FACTION_BASE + data.faction - 1);
	}

	public const int MSG_FACTION_BASE = 1001000;	// faction f: MSG_FACTION_BASE + f - 1 (as Menu_UserInfo_Top)
	public const int MSG_RARITY_BASE = 1003000;		// rarity r: MSG_RARITY_BASE + r

	/// <summary>
	/// Every card id of the master, in collection order (sort_id) when is_sort, else by card id.
	/// </summary>
	public int[] getAllCardID(bool is_sort)
	{
		List<Param.Card.CardData> cards = new List<Param.Card.CardData>(card_datas_.Values);
		if (is_sort)
		{	cards.Sort((a, b) => (a.sort_id != b.sort_id) ? a.sort_id - b.sort_id : a.card_id - b.card_id);	}
		else
		{	cards.Sort((a, b) => a.card_id - b.card_id);	}
		int[] ret = new int[cards.Count];
		for (int i = 0; i < ret.Length; i++)
		{	ret[i] = cards[i].card_id;	}
		return ret;
	}

	/// <summary> How many master cards the faction has. </summary>
	public int getCardFactionNum(eFaction faction)
	{
		int num = 0;
		foreach (Param.Card.CardData itr in card_datas_.Values)
		{
			if (itr.faction == (int)faction)
			{	num++;	}
		}
		return num;
	}

	//--------------------------------------------------------------------------------
	// Levels and stats. The level tables hold one row per level; a card picks its column by its
	// card_exp_data_id, card_hp_data_id and card_attack_data_id.
	//--------------------------------------------------------------------------------
	private static int column(int[] arr, int idx)
	{
		if (arr == null || arr.Length == 0)
		{	return 0;	}
		return arr[Mathf.Clamp(idx, 0, arr.Length - 1)];
	}

	/// <summary> The total exp a card of the exp column needs to reach lv. </summary>
	public int calcLvToEXP(int lv, int card_exp_data_id)
	{
		foreach (Param.Card.CardExpData itr in card_exp_datas_)
		{
			if (itr.level == lv)
			{	return column(itr.array_exp, card_exp_data_id);	}
		}
		return 0;
	}

	/// <summary> The card's level from its exp, at most its limit level. </summary>
	public int calcCardLV(Param.User.UserCard card)
	{
		Param.Card.CardData data = null;
		if (card == null || getCardData(card.card_id, out data) == false)
		{	return 1;	}
		int limit = card.limit_level > 0 ? card.limit_level : getCardDefaultLimitLV(card.card_id);
		int lv = 1;
		foreach (Param.Card.CardExpData itr in card_exp_datas_)
		{
			if (itr.level > limit)
			{	break;	}
			if (column(itr.array_exp, data.card_exp_data_id) <= card.card_exp)
			{	lv = Mathf.Max(lv, itr.level);	}
		}
		return lv;
	}

	/// <summary> The limit level a new card of this id has (its rarity's). </summary>
	public int getCardDefaultLimitLV(int card_id)
	{
		Param.Card.CardData data = null;
		RarityMst rarity = null;
		if (getCardData(card_id, out data) && getRarity(data.rarity, out rarity))
		{	return rarity.limit_level;	}
		return 100;
	}

	/// <summary>
	/// A copy of the card's master row with hp and atk for the level: base * fac% + add of the
	/// level row, raised by the card faction's completion rate (a tenth of it, in percent).
	/// </summary>
	public Param.Card.CardData calcCardParam(int card_id, int lv, int[] comp_rate)
	{
		Param.Card.CardData org = null;
		if (getCardData(card_id, out org) == false)
		{	return null;	}
		Param.Card.CardData ret = copyParam(org);

		Param.Card.CardHPData hp_row = null;
		if (card_hp_datas_.TryGetValue(lv, out hp_row))
		{	ret.hp = org.hp * column(hp_row.array_fac, org.card_hp_data_id) / 100 + column(hp_row.array_add, org.card_hp_data_id);	}
		Param.Card.CardAttackData atk_row = null;
		if (card_attack_datas_.TryGetValue(lv, out atk_row))
		{	ret.atk = org.atk * column(atk_row.array_fac, org.card_attack_data_id) / 100 + column(atk_row.array_add, org.card_attack_data_id);	}

		if (comp_rate != null && org.faction >= 0 && org.faction < comp_rate.Length)
		{
			float facter = 1.0f + comp_rate[org.faction] / 1000.0f;
			ret.hp = Mathf.FloorToInt(ret.hp * facter);
			ret.atk = Mathf.FloorToInt(ret.atk * facter);
		}
		return ret;
	}

	/// <summary>
	/// The cards of a deck: the leader first, then the members (missing ones skipped).
	/// </summary>
	private static List<Param.User.UserCard> getDeckCards(Param.User.User user, int deck_id)
	{
		List<Param.User.UserCard> ret = new List<Param.User.UserCard>();
		if (user == null)
		{	return ret;	}
		Param.User.UserDeck deck = user.getDeck(deck_id);
		if (deck == null)
		{	return ret;	}
		Param.User.UserCard leader = user.getCard(deck.user_deck_leader_card_id);
		if (leader != null)
		{	ret.Add(leader);	}
		if (deck.user_deck_card != null)
		{
			foreach (Param.User.UserDeckCard itr in deck.user_deck_card)
			{
				if (itr == null || itr.user_card_id == 0)
				{	continue;	}
				Param.User.UserCard card = user.getCard(itr.user_card_id);
				if (card != null)
				{	ret.Add(card);	}
			}
		}
		return ret;
	}

	/// <summary>
	/// A deck's battle HP (the user's HP plus every card's) and attack (every card's).
	/// </summary>
	public void calcDeckParam(Param.User.User user, int deck_id, ref int hp, ref int atk, int[] comp_rate)
	{
		hp = (user != null) ? user.user_hp_max : 0;
		atk = 0;
		foreach (Param.User.UserCard itr in getDeckCards(user, deck_id))
		{
			Param.Card.CardData data = calcCardParam(itr.card_id, itr.lv, comp_rate);
			if (data == null)
			{	continue;	}
			hp += data.hp;
			atk += data.atk;
		}
	}

	/// <summary> The deck's total card cost. </summary>
	public int getSumDeckCost(Param.User.User user, int deck_id)
	{
		int cost = 0;
		foreach (Param.User.UserCard itr in getDeckCards(user, deck_id))
		{
			Param.Card.CardData data = null;
			if (getCardData(itr.card_id, out data))
			{	cost += data.cost;	}
		}
		return cost;
	}

	/// <summary> The deck's SP: the battle's base SP plus the deck's cost. </summary>
	public int getDeckSP(Param.User.User user, int deck_id)
	{
		int sp_base = (battle_common_ != null) ? battle_common_.battle_start_sp_base : 0;
		return sp_base + getSumDeckCost(user, deck_id);
	}

	/// <summary>
	/// How far the materials raise the base card's limit level: a material of the base's own card
	/// gives COMBINE_UP_LV_SAME, another card COMBINE_UP_LV_UNDER when its rarity is below the
	/// base's, else COMBINE_UP_LV_OVER.
	/// </summary>
	public int calcCardCombineUpLV(List<Param.User.UserCard> materials, Param.User.UserCard base_card)
	{
		Param.Card.CardData base_data = null;
		getCardData(base_card.card_id, out base_data);
		int up = 0;
		foreach (Param.User.UserCard itr in materials)
		{
			Param.Card.CardData data = null;
			if (itr == null || getCardData(itr.card_id, out data) == false)
			{	continue;	}
			if (itr.card_id == base_card.card_id)
			{	up += AppliConstants.COMBINE_UP_LV_SAME;	}
			else if (base_data != null && data.rarity < base_data.rarity)
			{	up += AppliConstants.COMBINE_UP_LV_UNDER;	}
			else
			{	up += AppliConstants.COMBINE_UP_LV_OVER;	}
		}
		return up;
	}

	/// <summary> Growth points for selling the cards: sell price, raised per level by the card common coefficient. </summary>
	public int calcCardSalePrice(List<Param.User.UserCard> cards)
	{
		float coef = (card_common_ != null) ? card_common_.sell_price_coefficient : 0.0f;
		int price = 0;
		foreach (Param.User.UserCard itr in cards)
		{
			Param.Card.CardData data = null;
			if (itr != null && getCardData(itr.card_id, out data))
			{	price += Mathf.FloorToInt(data.sell_price * (1.0f + (itr.lv - 1) * coef));	}
		}
		return price;
	}

	/// <summary> Growth points for summoning the cards again from the card list. </summary>
	public int calcCardReSummonPrice(List<Param.User.UserCard> cards)
	{
		int price = 0;
		foreach (Param.User.UserCard itr in cards)
		{
			Param.Card.CardData data = null;
			if (itr != null && getCardData(itr.card_id, out data))
			{	price += data.re_summon_price;	}
		}
		return price;
	}

	/// <summary> A new card of the id at level 1 with its rarity's limit level (not the player's). </summary>
	public Param.User.UserCard createDefaultUserCard(int card_id)
	{
		Param.User.UserCard ret = new Param.User.UserCard();
		ret.user_card_id = 0;
		ret.card_id = card_id;
		ret.card_exp = 0;
		ret.limit_level = getCardDefaultLimitLV(card_id);
		ret.lv = 1;
		return ret;
	}

	//--------------------------------------------------------------------------------
	// Card collection: which cards the player ever got (server card list), completion rates.
	//--------------------------------------------------------------------------------
	private Dictionary<int, Param.CardList.CardListData> card_list_ = new Dictionary<int, Param.CardList.CardListData>();

	/// <summary> Completion rate (0..100) per faction, indexed by eFaction. </summary>
	public int[] ComplateRateFactions { get; private set; }
	/// <summary> How many different cards the player got. </summary>
	public int ComplateGetCardNum { get; private set; }
	/// <summary> Completion rate (0..100) over all cards. </summary>
	public int ComplateRate_ALL { get; private set; }

	/// <summary> Block card_list_data (CardListData): the cards got so far. </summary>
	public void setCardListDataResponse(string response)
	{
		Param.CardList.CardListData[] dats = null;
		if (JsonParamBase.parce_basic(out dats, response, "card_list_data", false) == false)
		{	return;	}
		foreach (Param.CardList.CardListData itr in dats)
		{	card_list_[itr.card_id] = itr;	}
		updateCardComplateRate();
	}

	public Dictionary<int, Param.CardList.CardListData> getCardListDic()
	{
		return card_list_;
	}

	/// <summary> Marks a card as got (a drop seen before the server answers). </summary>
	public void addGetCard(int card_id)
	{
		Param.CardList.CardListData data = null;
		if (card_list_.TryGetValue(card_id, out data) == false)
		{
			data = new Param.CardList.CardListData();
			data.card_id = card_id;
			card_list_.Add(card_id, data);
		}
		data.is_get_card = 1;
	}

	/// <summary>
	/// Counts the got cards (card list and the cards held) per faction into the player's
	/// complete_card_* and the completion rates.
	/// </summary>
	public void updateCardComplateRate()
	{
		HashSet<int> got = new HashSet<int>();
		foreach (Param.CardList.CardListData itr in card_list_.Values)
		{
			if (itr.is_get_card == 1 && card_datas_.ContainsKey(itr.card_id))
			{	got.Add(itr.card_id);	}
		}
		Param.User.User user = PlayerData;
		if (user != null && user.user_cards != null)
		{
			foreach (Param.User.UserCard itr in user.user_cards)
			{
				if (itr != null && card_datas_.ContainsKey(itr.card_id))
				{	got.Add(itr.card_id);	}
			}
		}

		int red = 0, green = 0, blue = 0;
		foreach (int card_id in got)
		{
			int faction = card_datas_[card_id].faction;
			if (faction == (int)eFaction.Red) red++;
			else if (faction == (int)eFaction.Green) green++;
			else if (faction == (int)eFaction.Blue) blue++;
		}
		if (user != null)
		{
			user.complete_card_red = red;
			user.complete_card_green = green;
			user.complete_card_blue = blue;
		}

		ComplateGetCardNum = got.Count;
		ComplateRate_ALL = (card_datas_.Count > 0) ? got.Count * 100 / card_datas_.Count : 0;
		ComplateRateFactions = createCompleteRateFactions(red, green, blue);
	}

	public static int[] createCompleteRateFactions(Param.User.User user)
	{
		if (user == null)
		{	return createCompleteRateFactions(0, 0, 0);	}
		return createCompleteRateFactions(user.complete_card_red, user.complete_card_green, user.complete_card_blue);
	}

	/// <summary>
	/// Completion rates (0..100, indexed by eFaction) from the got-card counts of each faction;
	/// the debug override gives its own rates.
	/// </summary>
	public static int[] createCompleteRateFactions(int red, int green, int blue)
	{
		int size = 0;
		foreach (int v in Enum.GetValues(typeof(eFaction)))
		{	size = Mathf.Max(size, v + 1);	}
		int[] ret = new int[Mathf.Max(size, 4)];

		if (isDebugFlag(eDebugFlag.IsOverrideCompRate))
		{
			ret[(int)eFaction.Red] = Debug_CompRate_R;
			ret[(int)eFaction.Green] = Debug_CompRate_G;
			ret[(int)eFaction.Blue] = Debug_CompRate_B;
			return ret;
		}
		ret[(int)eFaction.Red] = calcRate(red, Instance.getCardFactionNum(eFaction.Red));
		ret[(int)eFaction.Green] = calcRate(green, Instance.getCardFactionNum(eFaction.Green));
		ret[(int)eFaction.Blue] = calcRate(blue, Instance.getCardFactionNum(eFaction.Blue));
		return ret;
	}

	private static int calcRate(int num, int max)
	{
		if (max <= 0)
		{	return 0;	}
		return Mathf.Clamp(num * 100 / max, 0, 100);
	}

	//--------------------------------------------------------------------------------
	// Pictures and frames
	//--------------------------------------------------------------------------------
	public Texture loadCardTexture(ResourcesPath.eCardTexType type, int card_id)
	{
		Param.Card.CardData data = null;
		string img_id = card_id.ToString("0000");
		if (getCardData(card_id, out data) && string.IsNullOrEmpty(data.img_id) == false)
		{	img_id = data.img_id;	}
		return ResourceManager.loadTexture(ResourcesPath.Textures.Card(img_id, type));
	}

	private static string factionSuffix(eFaction faction)
	{
		switch (faction)
		{
		case eFaction.Red:		return "r";
		case eFaction.Green:	return "g";
		case eFaction.Blue:		return "b";
		}
		return ((int)faction).ToString();
	}

	/// <summary> The faction icon on a card. </summary>
	public void setFactionSpriteIcon(eFaction faction, UISprite sprite)
	{
		if (sprite == null) return;
		sprite.spriteName = "card_faction_" + factionSuffix(faction);
	}

	/// <summary> The faction icon of menus (player plates, battle HUD). </summary>
	public void setMenuFactionSpriteIcon(eFaction faction, UISprite sprite)
	{
		if (sprite == null) return;
		sprite.spriteName = "menu_faction_" + factionSuffix(faction);
	}

	/// <summary> The faction-coloured frame of a card. </summary>
	public void setFactionSpriteFrame(eFaction faction, UISprite sprite)
	{
		if (sprite == null) return;
		sprite.spriteName = "card_frame_" + factionSuffix(faction);
	}

	/// <summary> The rarity frame of a card. </summary>
	public void setCardFrame(int rarity, UISprite sprite)
	{
		if (sprite == null) return;
		sprite.spriteName = "card_rare_" + rarity.ToString();
	}

	//--------------------------------------------------------------------------------
	// Copies of param rows
	//--------------------------------------------------------------------------------
	/// <summary> A field-by-field copy of a param row (arrays shared). </summary>
	private static T copyParam<T>(T src) where T : class, new()
	{
		if (src == null) return null;
		T ret = new T();
		foreach (System.Reflection.FieldInfo f in typeof(T).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
		{	f.SetValue(ret, f.GetValue(src));	}
		return ret;
	}
}
