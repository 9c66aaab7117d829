using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Skill inheritance: the first tapped card of the user's list is the teacher, the second the
/// student; a tap on a chosen card takes it out again. "BTN_Instruction" reports through
/// OnClickButton.
/// </summary>
public class Menu_CardInstruction : Menu_CardPickBase {

	public enum eBtn
	{
		Button,

		MAX,
	}

	public Libs.SelectCB OnClickButton;

	private Param.User.UserCard instructer_;
	private Param.User.UserCard student_;
	private UIButton button_;
	private UILabel instructer_name_;
	private UILabel student_name_;

	public void setup(Param.User.User user)
	{
		instructer_ = null;
		student_ = null;
		Transform t = transform;
		button_ = Libs.getChildComponent<UIButton>(t, "BTN_Instruction");
		NGUILibs.registerButtonMsgNGUI(button_.gameObject, gameObject, "onClickButton", UIButtonMessage.Trigger.OnClick);
		instructer_name_ = Libs.getChildComponent<UILabel>(t, "instructer_name");
		student_name_ = Libs.getChildComponent<UILabel>(t, "student_name");
		startPicking();
	}

	public void getNowSelectCards(out Param.User.UserCard instructer, out Param.User.UserCard student)
	{
		instructer = instructer_;
		student = student_;
	}

	/// <summary>
	/// The instructer is used up, so a card in a deck can't be one.
	/// </summary>
	protected override bool pick(Param.User.UserCard uc)
	{
		if(instructer_ != null && instructer_.user_card_id == uc.user_card_id)
		{
			instructer_ = null;
		}
		else if(student_ != null && student_.user_card_id == uc.user_card_id)
		{
			student_ = null;
		}
		else if(instructer_ == null)
		{
			if(isDeckCard(uc.user_card_id))
			{
				return false;
			}
			instructer_ = uc;
		}
		else if(student_ == null)
		{
			student_ = uc;
		}
		else
		{
			return false;
		}
		return true;
	}

	private void onClickButton(GameObject obj)
	{
		if(OnClickButton != null)
		{
			OnClickButton((int)eBtn.Button);
		}
	}

	protected override void updateView()
	{
		setText(instructer_name_, instructer_ != null ? GP.getCardName(instructer_.card_id) : string.Empty);
		setText(student_name_, student_ != null ? GP.getCardName(student_.card_id) : string.Empty);
		NGUILibs.setUIbuttonEnable(button_.gameObject, instructer_ != null && student_ != null);
	}
}
