/*
 * Fills a user profile panel for either the local player or a friend. Each call to setup first
 * runs loadParam, which finds all labels, both buttons and the faction sprite under fixed child
 * paths and sends button clicks to onClick. setup then writes the name, level, card completion,
 * quest progress, coliseum ranks and ID, adds experience, growth points and count labels only
 * outside Friend mode, and creates the leader card under the card locator. Most numeric labels are
 * built by writing values into UserCtrlCodeStore slots and then reading a message from GP.getMsg.
 */
using UnityEngine;
using Param.Common;
using Param.User;

public class Menu_UserInfo_Top : MonoBehaviour
{
    public enum eMode
    {
        Player,
        Friend,
    }

    public enum eBtn
    {
        Message,
        Friend,

        MAX,
        // Older names some callers still use for the values above.
        EditFreeMessage = Message,
    };

	/// <summary>
	/// Each value is the slot of its label in labels_, and MAX sizes the array.
	/// </summary>
	enum eLabel
	{
		GameStart,
		LoginCount,
		Name,
		Fact,
		Lv,
		HP,
		Exp,
		Ether,
		ID,
		Message,
		CompleteRed,
		CompleteBlue,
		CompleteGreen,
		CompleteTotal,
		QuestProgress,
		QuestCount,
		ColiseumRank,
		ColiseumHighRank,
		ColiseumCount,
		ColiseumWinCount,
		ColiseumSPRank,
		ColiseumSPHighRank,
		ColiseumSPCount,
		ColiseumSPWinCount,

		MAX,
	};
	
	/// <summary>
	/// Receives the index of the clicked button in buttons_, which is its eBtn value. Clicks are
	/// ignored while no handler is set.
	/// </summary>
	public Libs.SelectCB OnClick;

	/// <summary>
	/// Runs on every setup, so labels_ and buttons_ are rebuilt and the button messages are
	/// registered again each time. The mode only changes the ID label, whose child path differs
	/// between Player and Friend.
	/// </summary>
	void loadParam(eMode mode)
	{
		Transform myTra = transform;

		Transform statusTra = myTra.FindChild("userinfo/drugobj");
		Transform timeTra = statusTra.FindChild("00_time");
		Transform leaderTra = statusTra.FindChild("01_leader");
		cardLocator_ = leaderTra.FindChild("cardlocator");
		Transform userStatusTra = statusTra.FindChild("01_userstatus");
		Transform messageTra = statusTra.FindChild("02_message");
		Transform cardTra = statusTra.FindChild("03_card");
		Transform questTra = statusTra.FindChild("04_quest");
		Transform coliseumTra = statusTra.FindChild("05_coliseum");
		Transform specialTra = statusTra.FindChild("06_special");

		labels_ = new UILabel[(int)eLabel.MAX];
		labels_[(int)eLabel.GameStart] = Libs.getChildComponent<UILabel>(timeTra, "start");
		labels_[(int)eLabel.LoginCount] = Libs.getChildComponent<UILabel>(timeTra, "login");
		labels_[(int)eLabel.Name] = Libs.getChildComponent<UILabel>(userStatusTra, "01_name/Label");
		labels_[(int)eLabel.Fact] = Libs.getChildComponent<UILabel>(userStatusTra, "02_fact/Label");
		labels_[(int)eLabel.Lv] = Libs.getChildComponent<UILabel>(userStatusTra, "03_lv/Label");
		labels_[(int)eLabel.HP] = Libs.getChildComponent<UILabel>(userStatusTra, "04_hp/Label");
		labels_[(int)eLabel.Exp] = Libs.getChildComponent<UILabel>(userStatusTra, "05_exp/Label");
		labels_[(int)eLabel.Ether] = Libs.getChildComponent<UILabel>(userStatusTra, "06_ether/Label");
		if (mode == eMode.Player)
		{
			labels_[(int)eLabel.ID] = Libs.getChildComponent<UILabel>(userStatusTra, "07_id/Label");
		}
		else
		{
			labels_[(int)eLabel.ID] = Libs.getChildComponent<UILabel>(userStatusTra, "id5_id/Label");
		}
		labels_[(int)eLabel.Message] = Libs.getChildComponent<UILabel>(messageTra, "message");
		labels_[(int)eLabel.CompleteRed] = Libs.getChildComponent<UILabel>(cardTra, "01_complete_red/Label");
		labels_[(int)eLabel.CompleteBlue] = Libs.getChildComponent<UILabel>(cardTra, "02_complete_blue/Label");
		labels_[(int)eLabel.CompleteGreen] = Libs.getChildComponent<UILabel>(cardTra, "03_complete_green/Label");
		labels_[(int)eLabel.CompleteTotal] = Libs.getChildComponent<UILabel>(cardTra, "04_complete_total/Label");
		labels_[(int)eLabel.QuestProgress] = Libs.getChildComponent<UILabel>(questTra, "01_quest/Label");
		labels_[(int)eLabel.QuestCount] = Libs.getChildComponent<UILabel>(questTra, "02_battlecount/Label");
		labels_[(int)eLabel.ColiseumRank] = Libs.getChildComponent<UILabel>(coliseumTra, "01_now/Label");
		labels_[(int)eLabel.ColiseumHighRank] = Libs.getChildComponent<UILabel>(coliseumTra, "02_previous/Label");
		labels_[(int)eLabel.ColiseumCount] = Libs.getChildComponent<UILabel>(coliseumTra, "03_battlecount/Label");
		labels_[(int)eLabel.ColiseumWinCount] = Libs.getChildComponent<UILabel>(coliseumTra, "04_record/Label");
		labels_[(int)eLabel.ColiseumSPRank] = Libs.getChildComponent<UILabel>(specialTra, "01_now/Label");
		labels_[(int)eLabel.ColiseumSPHighRank] = Libs.getChildComponent<UILabel>(specialTra, "02_previous/Label");
		labels_[(int)eLabel.ColiseumSPCount] = Libs.getChildComponent<UILabel>(specialTra, "03_battlecount/Label");
		labels_[(int)eLabel.ColiseumSPWinCount] = Libs.getChildComponent<UILabel>(specialTra, "04_record/Label");

		buttons_ = new UIButton[(int)eBtn.MAX];
        buttons_[(int)eBtn.Message] = Libs.getChildComponent<UIButton>(messageTra, "BNT_message");
        buttons_[(int)eBtn.Friend] = Libs.getChildComponent<UIButton>(statusTra, "BNT_friendoff");

        NGUILibs.registerButtonAllMsgNGUI(buttons_, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);// OnClick  OnPress

		// setup sets the faction icon only when this lookup found a sprite.
		fact_sprite = Libs.getChildComponent<UISprite>(userStatusTra, "01_name/fact");
	}

	public UILabel getMessageLabel()
	{
		return labels_[(int)eLabel.Message];
	}

	public string getFreeMessageProcessed()
	{
		return labels_[(int)eLabel.Message].processedText;
	}

    public void setButtonEnable(eBtn btn, bool bEnable)
    {
        // A missing button is logged and skipped instead of throwing when its GameObject is read.
        if (buttons_[(int)btn] == null)
        {
            Debug.LogWarning("Button NULL! : " + btn);
            return;
        }

        NGUILibs.setButtonEnableAll(buttons_[(int)btn].gameObject, bEnable);
    }

    public void setFriendButtonMsg(bool is_friend, bool is_enable_friend_add)
    {
        if (buttons_[(int)eBtn.Friend] == null)
        {
            return;
        }

        UILabel l = buttons_[(int)eBtn.Friend].GetComponentInChildren<UILabel>();
        if (l == null)
        {
            return;
        }

        // The friend state only relabels the button and leaves its enabled state as it was.
        if (is_friend)
        {
            l.text = GP.getMsg( 2900013 );
        }
        else
        {
            l.text = GP.getMsg( 2900012 );
            // Only the not-yet-friend state changes the button's enabled state; it is enabled
            // exactly when the friend list has room.
            NGUILibs.setUIbuttonEnable(buttons_[(int)eBtn.Friend].gameObject, is_enable_friend_add);
        }
    }

    /// <summary>
    /// Shorthand that shows the leader of the FreeBattle deck.
    /// </summary>
    public void setup(eMode mode, User user, UserInfo userInfo)
    {
        setup(mode, user, userInfo, eDeckType.FreeBattle);
    }

	public void setup(eMode mode, User user, UserInfo userInfo, eDeckType deck_type)
    {
		loadParam(mode);

		// ログイン日時
		setGameStartLabel(userInfo.entry_time);

		// ログイン回数
		setLoginCountLabel(userInfo.login_bonus_days_total);

		setLabel(eLabel.Name, userInfo.user_name);
		// Faction numbers map to consecutive message IDs. For example, faction 1 reads message
		// 1001000 and faction 3 reads 1001002.
		setLabel(eLabel.Fact, GP.getMsg(userInfo.faction - 1 + 1001000));
		setLabel(eLabel.Lv, userInfo.user_level.ToString());
		setLabel(eLabel.HP, userInfo.user_hp_max.ToString());
		setLabel(eLabel.Message, userInfo.user_comment);

		// カードコンプリート率
		int completeRed = 0;
		int completeRedMax = GP.Instance.getCardFactionNum(eFaction.Red);
		int completeBlue = 0;
		int completeBlueMax = GP.Instance.getCardFactionNum(eFaction.Blue);
		int completeGreen = 0;
		int completeGreenMax = GP.Instance.getCardFactionNum(eFaction.Green);
		int completeTotalMax = 0;
		// A null card list counts as no cards, so every faction's completion rate becomes 0 of its
		// total.
		if (userInfo.card_id_list != null)
		{
			completeTotalMax = userInfo.card_id_list.Length;
		}
		for (int i = 0; i < completeTotalMax; ++i)
		{
			Param.Card.CardData data;
			// Each owned card is looked up by ID and counted under its faction. Factions other
			// than Red, Green and Blue fall through the switch without being counted.
			GP.Instance.getCardData(userInfo.card_id_list[i].card_id, out data);
			int faction = data.faction;
			switch ((eFaction)faction)
			{
			case eFaction.Red:
				completeRed++;
				break;
			case eFaction.Green:
				completeGreen++;
				break;
			case eFaction.Blue:
				completeBlue++;
				break;
			}
		}
	
		// All three rates share message 2800002. For example, 30 owned Red cards out of 120 Red
		// cards in total gives 25 percent.
		setPercentLabel(eLabel.CompleteRed, completeRed, completeRedMax, 2800002);
		setPercentLabel(eLabel.CompleteBlue, completeBlue, completeBlueMax, 2800002);
		setPercentLabel(eLabel.CompleteGreen, completeGreen, completeGreenMax, 2800002);

		// クエストクリア率
		int questMax = 0;
		questMax = userInfo.clear_point_count;
		int questTotalMax = GP.Instance.getQuestNum(eAreaType.Normal);
		// Quest progress is the number of cleared points divided by the quest count of the Normal
		// area.
		setPercentLabel(eLabel.QuestProgress, questMax, questTotalMax, 2800002);

		//コロシアムの情報
		setColiseumLabel(eColiseumType.Leag_SP1, userInfo);
		setColiseumLabel(eColiseumType.Leag_1, userInfo);

		setLabel(eLabel.ID, userInfo.friend_code.ToString());

		// In Friend mode, experience, growth points, the card total and all count labels are not
		// written.
		if (mode != eMode.Friend)
		{
			setLabel(eLabel.Exp, userInfo.user_exp.ToString());
			setLabel(eLabel.Ether, user.growth_point.ToString());
            //カードの所持数
			int total_card_num = 0;
			if (userInfo.card_id_list != null)
			{
				total_card_num = userInfo.card_id_list.Length;
			}
			setSheetNumLabel(eLabel.CompleteTotal, total_card_num);
            //クエストを遊んだ回数
			setBattleCountLabel(eLabel.QuestCount, userInfo.quest_count);
            //コロシアムの情報
			setBattleCountLabel(eLabel.ColiseumCount, userInfo.coliseum_count);
			setBattleCountLabel(eLabel.ColiseumWinCount, userInfo.coliseum_win_count);
			setBattleCountLabel(eLabel.ColiseumSPCount, userInfo.coliseum_special_count);
			setBattleCountLabel(eLabel.ColiseumSPWinCount, userInfo.coliseum_special_win_count);
		}
        
		if ( fact_sprite != null )
		{
			GP.Instance.setMenuFactionSpriteIcon((eFaction)userInfo.faction, fact_sprite );
		}

		//リーダーのカードを持って来る！
		UserDeck currentDeck = user.getDeck((int)deck_type);
		Card.create<BasicCard>( user.getCard(currentDeck.user_deck_leader_card_id).card_id , 
                                cardLocator_, 
                                ResourcesPath.eCardTexType.Small,
                                null);
	}

	/// <summary>
	/// Any type other than Leag_SP1 fills the regular coliseum labels. A rank of 0 or below shows
	/// message 2800008 instead of a number.
	/// </summary>
	void setColiseumLabel(eColiseumType type, Param.User.UserInfo userInfo)
	{
		if (type == eColiseumType.Leag_SP1)
		{
			if (userInfo.coliseum_special_ranking > 0)
				setRankLabel(eLabel.ColiseumSPRank, userInfo.coliseum_special_ranking);
			else
				setLabel(eLabel.ColiseumSPRank, GP.getMsg(2800008));
			if (userInfo.coliseum_special_highest_ever_ranking > 0)
				setRankLabel(eLabel.ColiseumSPHighRank, userInfo.coliseum_special_highest_ever_ranking);
			else
				setLabel(eLabel.ColiseumSPHighRank, GP.getMsg(2800008));
		}
		else
		{
			if (userInfo.coliseum_ranking > 0)
				setRankLabel(eLabel.ColiseumRank, userInfo.coliseum_ranking);
			else
				setLabel(eLabel.ColiseumRank, GP.getMsg(2800008));
			if (userInfo.coliseum_highest_ever_ranking > 0)
				setRankLabel(eLabel.ColiseumHighRank, userInfo.coliseum_highest_ever_ranking);
			else
				setLabel(eLabel.ColiseumHighRank, GP.getMsg(2800008));
		}
	}

	void setPercentLabel(eLabel label, int num, int max, int msgID)
	{
		// The division runs before the zero check. Float division by zero gives infinity or NaN
		// without throwing, and the check then forces 0. For example, num 3 and max 8 gives 37.5
		// before MMath.Floor.
		float percent = (float)num / (float)max;
		percent *= 100.0f;
        if (max == 0)
        {
            percent = 0.0f;
        }
		percent = MMath.Floor(percent, 1);
		string text = string.Empty;
		// The computed value reaches the label only through slot 0 of UserCtrlCodeStore, which is
		// written before the message is read.
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, percent);
		text = GP.getMsg(msgID);
		setLabel(label, text);
	}

	/// <summary>
	/// This follows the same pattern as setPercentLabel, with a fixed message per helper: 2800003
	/// for the card total, 2800005 for ranks, 2800006 for battle counts, 2800007 for wins and
	/// 2800001 for logins.
	/// </summary>
	void setSheetNumLabel(eLabel label, int num)
	{
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, num);
		text = GP.getMsg(2800003);
		setLabel(label, text);
	}

	void setRankLabel(eLabel label, int rank)
	{
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, rank);
		text = GP.getMsg(2800005);
		setLabel(label, text);
	}

	void setBattleCountLabel(eLabel label, int count)
	{
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, count);
		text = GP.getMsg(2800006);
		setLabel(label, text);
	}

	void setWinCountLabel(eLabel label, int count)
	{
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, count);
		text = GP.getMsg(2800007);
		setLabel(label, text);
	}

	void setLoginCountLabel(int count)
	{
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, count);
		text = GP.getMsg(2800001);
		setLabel(eLabel.LoginCount, text);
	}

	/// <summary>
	/// Year, month and day go into slots 0, 1 and 2 before message 2800000 is read.
	/// </summary>
	void setGameStartLabel(int time)
	{
		System.DateTime dt = GP.Instance.getSeverEventTime( time );
		string text = string.Empty;
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, dt.Year);
		UserCtrlCodeStore.Instance.setUserCtrlCode(1, dt.Month);
		UserCtrlCodeStore.Instance.setUserCtrlCode(2, dt.Day);
		text = GP.getMsg(2800000);
		setLabel(eLabel.GameStart, text);
	}

	void setGameStartLabel(string time_str)
	{
		string text = string.Empty;
		// A null or empty string leaves the GameStart label blank instead of being parsed.
		if (time_str != null && time_str != string.Empty)
		{
			System.DateTime dt = GP.Instance.parceSQLTimeStamp(time_str);
			UserCtrlCodeStore.Instance.setUserCtrlCode(0, dt.Year);
			UserCtrlCodeStore.Instance.setUserCtrlCode(1, dt.Month);
			UserCtrlCodeStore.Instance.setUserCtrlCode(2, dt.Day);
			text = GP.getMsg(2800000);
		}
		setLabel(eLabel.GameStart, text);
	}

	void setLabel(eLabel label, string text)
	{
		// A label missing from the prefab is logged and skipped, so one absent child does not stop
		// the rest of setup.
		if (labels_[(int)label] == null)
		{
			Debug.LogWarning("Label NULL! : " + label);
			return;
		}

		labels_[(int)label].text = text;
	}

	void onClick(GameObject obj)
	{
		if (OnClick == null)
			return;

		// The loop index is the eBtn value. The first matching button wins, and null slots are
		// skipped.
		for (int i = 0; i < buttons_.Length; ++i)
        {
			if (buttons_[i] == null)
				continue;

			if (buttons_[i].gameObject == obj)
			{
				OnClick(i);
				return;
			}
		}
	}

	UILabel[] labels_;
	UIButton[] buttons_;
	Transform cardLocator_;
	UISprite fact_sprite;
}
