using UnityEngine;

/// <summary>
/// Entry of a present code: the code campaign's title and text, an input for the code and
/// "BTN_SendItemCode", which calls OnClickCB.
/// </summary>
public class Menu_ExCodeItemInput : MonoBehaviour {

	public Libs.CB OnClickCB;

	private UIInput input_;

	private void Awake()
	{
		Transform t = transform;
		input_ = Libs.getChildComponent<UIInput>(t, "Input_code");
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_SendItemCode"), gameObject, "onClickOK", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Param.ExCode.ItemCode item)
	{
		Transform t = transform;
		if(item != null)
		{
			setLabel(t, "title", GP.getMsg(item.msg_title));
			setLabel(t, "content", GP.getMsg(item.msg_content));
		}
		if(input_ != null)
		{
			input_.text = string.Empty;
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	public string getItemCode()
	{
		return input_ != null ? input_.text : string.Empty;
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}

	private void onClickOK(GameObject obj)
	{
		if(OnClickCB != null)
		{
			OnClickCB();
		}
	}
}
