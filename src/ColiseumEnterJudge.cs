/*
 * Checks coliseum entry rules against a deck or against a single card. Each ColiseumEnterJudgeData
 * carries a deck_rule_type and a deck_rule_value. Libs.invokeSimpleMethod receives the Checker
 * type, the "judge_" prefix, that rule type and a four-argument array laid out like the judge_0001
 * to judge_0026 parameters. Each judge method checks the direct card when one is given, and
 * otherwise checks every card of the selected deck or the deck's total cost. getEnterJudgeMsg then
 * turns the failed results into one message line per rule.
 */
using UnityEngine;
using System.Collections.Generic;
using Param.Card;
using Param.Common;
using Param.Coliseum;
using Param.User;
using Param.Skill;

public class ColiseumEnterJudge : MonoBehaviour {
	/// <summary>
	/// Pairs one rule with the outcome it got for the chosen deck.
	/// </summary>
	public class Judge {
		public ColiseumEnterJudgeData	data;
		public bool						is_enter_ok;
	}

	/// <summary>
	/// 拲堄丗direct_card偼寛掴僨僢僉偺傒巜掕偵偮偙偆
	/// </summary>
	public static bool isEnterJudge(ColiseumEnterJudgeData[] datas, out Judge[] out_data, User user, int select_deck_id)
	{
		// out_data stays null when there are no rules, and a null or empty rule list counts as
		// passing.
		out_data = null;
		if (datas == null) return true;
		int num = datas.Length;
		if (num <= 0) return true;
		bool result = true;
		out_data = new Judge[num];
		// One argument array is reused for every rule, and all four slots are rewritten on each
		// pass. Slot 3 stays null, so each judge takes its deck path.
		object[] param = new object[4];
		for (int i = 0; i < num; i++) {
			ColiseumEnterJudgeData one = datas[i];
			out_data[i] = new Judge();
			out_data[i].data = one;

			param[0] = one;
			param[1] = user;
			param[2] = select_deck_id;
			param[3] = null;
			out_data[i].is_enter_ok = (bool)Libs.invokeSimpleMethod(typeof(Checker), "judge_", one.deck_rule_type, param, 4);
			// Every rule is still evaluated after a failure, so out_data records each outcome for
			// the message builder.
			if (!out_data[i].is_enter_ok) result = false;
		}
		return result;
	}

	/// <summary>
	/// Checks a single card with no user and deck 0. It stops at the first failing rule. The cost
	/// rules 15 to 18 always pass here because they only apply to decks.
	/// </summary>
	public static bool isEnterJudgeOfCard(UserCard card, ColiseumEnterJudgeData[] datas)
	{
		if (datas == null) return true;
		int num = datas.Length;
		if (num <= 0) return true;
		object[] param = new object[4];
		for (int i = 0; i < num; i++) {
			ColiseumEnterJudgeData one = datas[i];
			param[0] = one;
			param[1] = null;
			param[2] = 0;
			param[3] = card;
			object result = Libs.invokeSimpleMethod(typeof(Checker), "judge_", one.deck_rule_type, param, 4);
			if (!(bool)result) return false;
		}
		return true;
	}

	/// <summary>
	/// Sets control code 0 for each failed rule, then appends that rule's message. For types 24 and
	/// 25 the code holds the name of the card whose ID is deck_rule_value, and if that lookup fails
	/// the code keeps its earlier value. Other types store the value itself.
	/// </summary>
	public static string getEnterJudgeMsg(Judge[] datas)
	{
		if (datas == null) return string.Empty;
		string result = string.Empty;
		for (int i = 0; i < datas.Length; i++) {
			if (!datas[i].is_enter_ok) {
				switch (datas[i].data.deck_rule_type) {
				case 24:
				case 25:
				{
					CardData card = null;
					if (GP.Instance.getCardData(datas[i].data.deck_rule_value, out card)) {
						UserCtrlCodeStore.Instance.setUserCtrlCode(0, GP.getMsg(card.name_msg_id));
					}
					break;
				}
				default:
					UserCtrlCodeStore.Instance.setUserCtrlCode(0, datas[i].data.deck_rule_value);
					break;
				}
				// Message IDs start at 1920000 for rule type 1. For example, a failed type 15 rule
				// with value 40 sets code 0 to 40 and appends message 1920014.
				result += GP.getMsg(1920000 + datas[i].data.deck_rule_type - 1) + "\n";
			}
		}
		return result;
	}

	private class Checker {
		public enum JudgeType {
			FactionNon,
			FactionOnly,
			SkillNon,
			SkillOnly,
			RarityNonOver,
			RarityOnlyOver,
			RarityNonUnder,
			RarityOnlyUnder,
			CardIDInner,
			CardIDNon,
		}
		/// <summary>
		/// Returns false when the card has no card data, and otherwise true unless the condition
		/// for the type fails. For example, with code 4, RarityNonOver rejects rarity 5 and accepts
		/// 3, while RarityOnlyUnder accepts 4 and rejects 5. CardIDInner has no case here, so it
		/// passes whenever card data exists.
		/// </summary>
		public static bool judge_usercard(UserCard user_card, JudgeType type, int judge_code)
		{
			CardData data = null;
			SkillData skill = null;
			if (GP.Instance.getCardData(user_card.card_id, out data)) {
				switch (type) {
				case JudgeType.FactionNon:
					if (data.faction == judge_code) return false;
					break;
				case JudgeType.FactionOnly:
					if (data.faction != judge_code) return false;
					break;
				case JudgeType.RarityNonOver:
					if (data.rarity >= judge_code) return false;
					break;
				case JudgeType.RarityOnlyOver:
					if (data.rarity < judge_code) return false;
					break;
				case JudgeType.RarityNonUnder:
					if (data.rarity <= judge_code) return false;
					break;
				case JudgeType.RarityOnlyUnder:
					if (data.rarity > judge_code) return false;
					break;
				case JudgeType.CardIDNon:
					if (data.card_id == judge_code) return false;
					break;
				case JudgeType.SkillNon:
					// A card whose action skill is not open, or cannot be found, passes SkillNon.
					if (GP.Instance.isOpenActionSkill(user_card)) {
						if (GP.Instance.getActionSkill(data.action_skill, out skill)) {
							if (skill.skill_type == judge_code) return false;
						}
					}
					break;
				case JudgeType.SkillOnly:
					// SkillOnly needs an open, found skill of the matching type, and any other
					// card fails.
					if (GP.Instance.isOpenActionSkill(user_card)) {
						if (GP.Instance.getActionSkill(data.action_skill, out skill)) {
							if (skill.skill_type != judge_code) return false;
						} else return false;
					} else return false;
					break;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// A missing deck passes. CardIDInner passes if any deck card has the ID, so an empty deck
		/// fails it. Every other type needs each card to pass judge_usercard, so an empty deck
		/// passes those.
		/// </summary>
		public static bool judge_usercards_inner(User user, int deck_id, JudgeType type, int judge_code)
		{
			UserDeck deck = user.getDeck(deck_id);
			if (deck == null) return true;
			List<UserCard> import_cards = new List<UserCard>();
			for (int i = 0; i < deck.user_deck_card.Length; i++) {
				import_cards.Add(user.getCard(deck.user_deck_card[i].user_card_id));
			}
			
			switch (type) {
			case JudgeType.CardIDInner:
				int j;
				for (j = 0; j < import_cards.Count; j++) {
					if (judge_code == import_cards[j].card_id) return true;
				}
				return false;
			default:
				int k;
				for (k = 0; k < import_cards.Count; k++) {
					UserCard user_card = import_cards[k];
					if (!judge_usercard(user_card, type, judge_code)) {
						return false;
					}
				}
				break;
			}
			return true;
		}

		/// <summary>
		/// Adds up costs of cards with card data; cards without data count as 0, and so does a
		/// missing deck.
		/// </summary>
		private static int judge_get_sumcost(User user, int deck_id) {
			UserDeck deck = user.getDeck(deck_id);
			if (deck == null) return 0;
			CardData card = null;
			List<UserCard> import_cards = new List<UserCard>();
			for (int i = 0; i < deck.user_deck_card.Length; i++) {
				import_cards.Add(user.getCard(deck.user_deck_card[i].user_card_id));
			}
			int result = 0;
			for (int i = 0; i < import_cards.Count; i++) {
				UserCard user_card = import_cards[i];
				if (GP.Instance.getCardData(user_card.card_id, out card)) {
					result += card.cost;
				}
			}
			return result;
		}

		/// <summary>
		/// Judges 1 to 3 reject factions 1, 2 and 3. Each numbered judge checks the direct card
		/// when one is given, and otherwise checks the selected deck.
		/// </summary>
		public static bool judge_0001(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionNon, 1);
			return judge_usercard(direct, JudgeType.FactionNon, 1);
		}
		public static bool judge_0002(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionNon, 2);
			return judge_usercard(direct, JudgeType.FactionNon, 2);
		}
		public static bool judge_0003(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionNon, 3);
			return judge_usercard(direct, JudgeType.FactionNon, 3);
		}
		/// <summary>
		/// Judges 4 to 6 allow only factions 1, 2 and 3 respectively.
		/// </summary>
		public static bool judge_0004(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionOnly, 1);
			return judge_usercard(direct, JudgeType.FactionOnly, 1);
		}
		public static bool judge_0005(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionOnly, 2);
			return judge_usercard(direct, JudgeType.FactionOnly, 2);
		}
		public static bool judge_0006(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionOnly, 3);
			return judge_usercard(direct, JudgeType.FactionOnly, 3);
		}
		/// <summary>
		/// Judges 7 to 10 reject cards whose open action skill has type 1 to 4.
		/// </summary>
		public static bool judge_0007(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillNon, 1);
			return judge_usercard(direct, JudgeType.SkillNon, 1);
		}
		public static bool judge_0008(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillNon, 2);
			return judge_usercard(direct, JudgeType.SkillNon, 2);
		}
		public static bool judge_0009(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillNon, 3);
			return judge_usercard(direct, JudgeType.SkillNon, 3);
		}
		public static bool judge_0010(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillNon, 4);
			return judge_usercard(direct, JudgeType.SkillNon, 4);
		}
		/// <summary>
		/// Judges 11 to 14 require an open action skill of type 1 to 4.
		/// </summary>
		public static bool judge_0011(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillOnly, 1);
			return judge_usercard(direct, JudgeType.SkillOnly, 1);
		}
		public static bool judge_0012(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillOnly, 2);
			return judge_usercard(direct, JudgeType.SkillOnly, 2);
		}
		public static bool judge_0013(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillOnly, 3);
			return judge_usercard(direct, JudgeType.SkillOnly, 3);
		}
		public static bool judge_0014(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.SkillOnly, 4);
			return judge_usercard(direct, JudgeType.SkillOnly, 4);
		}
		/// <summary>
		/// Judges 15 to 18 compare the deck's total cost with deck_rule_value using &lt;=, &gt;=,
		/// &gt; and &lt;. A total of 42 against 40 fails 15 and 18 but passes 16 and 17. A direct
		/// card always passes these rules.
		/// </summary>
		public static bool judge_0015(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_get_sumcost(user, select_deck_id) <= judge.deck_rule_value;
			return true;
		}
		public static bool judge_0016(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_get_sumcost(user, select_deck_id) >= judge.deck_rule_value;
			return true;
		}
		public static bool judge_0017(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_get_sumcost(user, select_deck_id) > judge.deck_rule_value;
			return true;
		}
		public static bool judge_0018(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_get_sumcost(user, select_deck_id) < judge.deck_rule_value;
			return true;
		}
		/// <summary>
		/// Judges 19 to 22 take the rarity limit from deck_rule_value.
		/// </summary>
		public static bool judge_0019(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.RarityNonOver, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.RarityNonOver, judge.deck_rule_value);
		}
		public static bool judge_0020(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.RarityOnlyOver, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.RarityOnlyOver, judge.deck_rule_value);
		}
		public static bool judge_0021(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.RarityNonUnder, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.RarityNonUnder, judge.deck_rule_value);
		}
		public static bool judge_0022(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.RarityOnlyUnder, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.RarityOnlyUnder, judge.deck_rule_value);
		}
		/// <summary>
		/// Judges 23 and 24 reject faction 4 and require faction 4, respectively.
		/// </summary>
		public static bool judge_0023(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionNon, 4);
			return judge_usercard(direct, JudgeType.FactionNon, 4);
		}
		public static bool judge_0024(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.FactionOnly, 4);
			return judge_usercard(direct, JudgeType.FactionOnly, 4);
		}
		/// <summary>
		/// With no direct card, the deck must contain the card ID. With a direct card, the result
		/// goes through judge_usercard, which has no CardIDInner case.
		/// </summary>
		public static bool judge_0025(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.CardIDInner, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.CardIDInner, judge.deck_rule_value);
		}
		public static bool judge_0026(ColiseumEnterJudgeData judge, User user, int select_deck_id, UserCard direct)
		{
			if (direct == null) return judge_usercards_inner(user, select_deck_id, JudgeType.CardIDNon, judge.deck_rule_value);
			return judge_usercard(direct, JudgeType.CardIDNon, judge.deck_rule_value);
		}
	}
}
