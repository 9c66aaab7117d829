using UnityEngine;
using System.Collections;

/// <summary>
/// Confirms the use of a card's skill: shows its name and text, and reports run or cancel
/// through CB with the button's id.
/// </summary>
public class Menu_BattleSkillDialog : MonoBehaviour {

	/// <summary>
	/// The ids reported through CB: the player's control treats 1 as run and 0 as cancel.
	/// </summary>
	public enum eBtn
	{
		cancel,
		run,

		MAX,
	}

	public Libs.SelectCB CB;

	/// <summary>
	/// True while the dialog slides in.
	/// </summary>
	public bool IsMoving { get; private set; }

	private UIButton[] buttons_;
	private UILabel name_;
	private UILabel text_;
	private UILabel sp_;
	private GameObject ng_msg_;
	private UITweener[] tweens_;

	public void init()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.cancel] = Libs.getChildComponent<UIButton>(t, "BTN_SkillCancel");
		buttons_[(int)eBtn.run] = Libs.getChildComponent<UIButton>(t, "BTN_SkillRun");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.cancel].gameObject, gameObject, "onClickCancel", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.run].gameObject, gameObject, "onClickRun", UIButtonMessage.Trigger.OnClick);

		name_ = Libs.getChildComponent<UILabel>(t, "skill_name");
		text_ = Libs.getChildComponent<UILabel>(t, "skill_text");
		sp_ = Libs.getChildComponent<UILabel>(t, "skill_sp");
		ng_msg_ = Libs.getChildGameObject(t, "skill_ng");
		tweens_ = GetComponentsInChildren<UITweener>(true);
		IsMoving = false;
	}

	/// <summary>
	/// Fills in the skill of the card; the run button is only enabled when the skill can be used.
	/// </summary>
	public IEnumerator setup(BattleCard.Info info, BattleCharacterBase chara, bool is_use_ok)
	{
		IsMoving = true;
		Param.Card.CardData card = GP.Instance.calcCardParam(info.user_card.card_id, info.user_card.lv, info.complete_rate_factions);
		string skill_name = string.Empty;
		string skill_text = string.Empty;
		int use_sp = 0;
		if(card.isUseActionCombo())
		{
			Param.Skill.ActionComboMst combo;
			if(GP.Instance.getActionCombo(card.action_combo, out combo))
			{
				skill_name = GP.getMsg(combo.name_msg_id);
				skill_text = GP.getMsg(combo.info_msg_id);
				use_sp = combo.use_sp;
			}
		}
		else
		{
			Param.Skill.SkillData skill;
			if(GP.Instance.getActionSkill(card.action_skill, out skill))
			{
				skill_name = GP.getMsg(skill.name_msg_id);
				skill_text = GP.getMsg(skill.info_msg_id);
				use_sp = skill.use_sp;
			}
		}
		if(name_ != null)
		{
			name_.text = skill_name;
		}
		if(text_ != null)
		{
			text_.text = skill_text;
		}
		if(sp_ != null)
		{
			sp_.text = use_sp.ToString();
		}
		Libs.SetActive(ng_msg_, !is_use_ok);
		setButtonEnable(eBtn.run, is_use_ok);
		setButtonEnable(eBtn.cancel, true);
		NGUILibs.updateAllWidgetNGUI(transform);

		yield return StartCoroutine(NGUILibs.playTween(tweens_, 0));
		IsMoving = false;
	}

	public UIButton getButton(eBtn btn)
	{
		return buttons_[(int)btn];
	}

	public void setButtonEnable(eBtn btn, bool is_enable)
	{
		NGUILibs.setUIbuttonEnable(buttons_[(int)btn].gameObject, is_enable);
	}

	private void onClickCancel(GameObject obj)
	{
		onClick(eBtn.cancel);
	}

	private void onClickRun(GameObject obj)
	{
		onClick(eBtn.run);
	}

	private void onClick(eBtn btn)
	{
		if(CB != null)
		{
			CB((int)btn);
		}
	}
}
