using UnityEngine;

/// <summary>
/// The invite code screen: the user's own code with "BTN_CopyMyCode" (reported as
/// Menu_ExCodeSelect.eBtn.Invite) and an input for a friend's code with "BTN_SendInviteCode" (reported as
/// Menu_ExCodeSelect.eBtn.Item), both through OnClickCB. Once invited, the input is closed.
/// </summary>
public class Menu_ExCodeInviteTop : MonoBehaviour {

	public Libs.SelectCB OnClickCB;

	private Param.ExCode.InvitedInfo info_;
	private UIInput input_;
	private UIButton send_;

	private void Awake()
	{
		Transform t = transform;
		input_ = Libs.getChildComponent<UIInput>(t, "Input_code");
		send_ = Libs.getChildComponent<UIButton>(t, "BTN_SendInviteCode");
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_CopyMyCode"), gameObject, "onClickCopy", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(send_.gameObject, gameObject, "onClickSend", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.ExCode.InvitedInfo info)
	{
		info_ = info;
		Transform t = transform;
		UILabel my_code = Libs.getChildComponent<UILabel>(t, "my_code");
		if(my_code != null)
		{
			my_code.text = getMyCode();
		}
		UILabel count = Libs.getChildComponent<UILabel>(t, "invite_count");
		if(count != null && info != null)
		{
			count.text = info.invite_count.ToString();
		}
		setInvited(info != null && info.invited_friend_id != 0);
		NGUILibs.updateAllWidgetNGUI(t);
	}

	public string getMyCode()
	{
		return info_ != null && info_.friend_code != null ? info_.friend_code : string.Empty;
	}

	public string getCode()
	{
		return input_ != null ? input_.text : string.Empty;
	}

	/// <summary>
	/// The user was invited by a friend's code: no other code can be entered.
	/// </summary>
	public void invited()
	{
		setInvited(true);
	}

	private void setInvited(bool is_invited)
	{
		Libs.SetActive(Libs.getChildGameObject(transform, "invited"), is_invited);
		if(input_ != null)
		{
			Libs.SetActive(input_.gameObject, !is_invited);
		}
		NGUILibs.setUIbuttonEnable(send_.gameObject, !is_invited);
	}

	private void onClickCopy(GameObject obj)
	{
		onClick(Menu_ExCodeSelect.eBtn.Invite);
	}

	private void onClickSend(GameObject obj)
	{
		onClick(Menu_ExCodeSelect.eBtn.Item);
	}

	private void onClick(Menu_ExCodeSelect.eBtn btn)
	{
		if(OnClickCB != null)
		{
			OnClickCB((int)btn);
		}
	}
}
