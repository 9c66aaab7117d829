using UnityEngine;

/// <summary>
/// The quest info of a point: its name, text and cost, the quest deck as a mini deck, and
/// "locator/BTN_Start" and "locator/BTN_QuestClose" reported through OnClick.
/// </summary>
public class Menu_QuestQuestInfo : MonoBehaviour {

	public enum eBtn
	{
		Start,
		Close,

		MAX,
	}

	public Libs.SelectCB OnClick;

	protected UIButton[] buttons_;
	protected UILabel name_;
	protected UILabel caption_;
	protected UILabel cost_;
	protected Menu_CardMiniDeck mini_deck_;

	/// <summary>
	/// Virtual, with protected fields, so subclasses can extend it. It must run before setup or
	/// isBtnEnable, since buttons_ is built here.
	/// </summary>
	protected virtual void Awake()
	{
		Transform t = transform;
		// Indexed by eBtn, so it holds MAX entries.
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.Start] = Libs.getChildComponent<UIButton>(t, "locator/BTN_Start");
		buttons_[(int)eBtn.Close] = Libs.getChildComponent<UIButton>(t, "locator/BTN_QuestClose");
		// Both buttons must exist under "locator", because their gameObject is used without a
		// check.
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Start].gameObject, gameObject, "onClickStart", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.Close].gameObject, gameObject, "onClickClose", UIButtonMessage.Trigger.OnClick);
		name_ = Libs.getChildComponent<UILabel>(t, "locator/quest_name");
		caption_ = Libs.getChildComponent<UILabel>(t, "locator/quest_caption");
		cost_ = Libs.getChildComponent<UILabel>(t, "locator/cost_value");
		mini_deck_ = Libs.attachComponent<Menu_CardMiniDeck>(Libs.getChildGameObject(t, "locator/MiniDeck"));
	}

	public void setup(Param.Quest.QuestData quest, Param.User.User user, Libs.SelectCB on_team_edit)
	{
		setLabels(GP.getMsg(quest.quest_name_id), GP.getMsg(quest.caption_id), quest.use_cost);
		// Always shows the Quest deck. Each setup turns both buttons and the mini deck back on.
		mini_deck_.setup(user, (int)Param.Common.eDeckType.Quest, on_team_edit);
		isBtnEnable(eBtn.Start, true);
		isBtnEnable(eBtn.Close, true);
		isMiniTeamBtnEnable(true);
	}

	public void isBtnEnable(eBtn btn, bool is_enable)
	{
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, is_enable);
	}

	/// <summary>
	/// Turns the mini deck's buttons on or off.
	/// </summary>
	public void isMiniTeamBtnEnable(bool is_enable)
	{
		// Inactive children are included, so buttons hidden at the moment are switched as well.
		foreach(UIButton itr in mini_deck_.GetComponentsInChildren<UIButton>(true))
		{
			NGUILibs.setUIbuttonEnable(itr.gameObject, is_enable);
		}
	}

	protected void setLabels(string name, string caption, int cost)
	{
		if(name_ != null)
		{
			name_.text = name;
		}
		if(caption_ != null)
		{
			caption_.text = caption;
		}
		if(cost_ != null)
		{
			cost_.text = cost.ToString();
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}

	private void onClickStart(GameObject obj)
	{
		onClick(eBtn.Start);
	}

	private void onClickClose(GameObject obj)
	{
		onClick(eBtn.Close);
	}

	private void onClick(eBtn btn)
	{
		if(OnClick != null)
		{
			// Values reported: Start 0, Close 1.
			OnClick((int)btn);
		}
	}
}
