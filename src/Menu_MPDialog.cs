using UnityEngine;

/// <summary>
/// The MP recovery dialog: one button per MP bottle the user holds ("BTN_MP1".."BTN_MP4") and
/// "BTN_MPCancel". A tap sets LastClickItem (item type 0 for cancel) and calls OnClickCB with it.
/// </summary>
public class Menu_MPDialog : MonoBehaviour {

	public enum eType
	{
		System,

		MAX,
	}

	private static readonly Param.Common.eItemType[] ITEMS = new Param.Common.eItemType[]
	{
		Param.Common.eItemType.MP1,
		Param.Common.eItemType.MP2,
		Param.Common.eItemType.MP3,
		Param.Common.eItemType.MP4,
	};

	public Libs.SelectCB OnClickCB;

	public Param.Common.eItemType LastClickItem { get; private set; }

	public void setup(eType type)
	{
		// MAX means nothing has been tapped yet; cancel reports item type 0.
		LastClickItem = Param.Common.eItemType.MAX;
		Transform t = transform;
		Param.User.User user = GP.Instance.PlayerData;
		foreach(Param.Common.eItemType itr in ITEMS)
		{
			// Button names come from the enum names, "BTN_MP1" to "BTN_MP4". Each button must
			// exist, because btn is used without a check.
			UIButton btn = Libs.getChildComponent<UIButton>(t, "BTN_" + itr.ToString());
			NGUILibs.registerButtonMsgNGUI(btn.gameObject, gameObject, "onClickItem", UIButtonMessage.Trigger.OnClick);
			int num = user.getItemNum((int)itr);
			UILabel label = Libs.getChildComponent<UILabel>(btn.transform, "num");
			if(label != null)
			{
				label.text = num.ToString();
			}
			// A bottle the user has none of gets a disabled button.
			NGUILibs.setUIbuttonEnable(btn.gameObject, num > 0);
		}
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(t, "BTN_MPCancel"), gameObject, "onClickCancel", UIButtonMessage.Trigger.OnClick);
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void onClickItem(GameObject obj)
	{
		foreach(Param.Common.eItemType itr in ITEMS)
		{
			// The tapped button is found by its name. A sender whose name does not match reports
			// nothing.
			if(obj.name == "BTN_" + itr.ToString())
			{
				onClick(itr);
				return;
			}
		}
	}

	private void onClickCancel(GameObject obj)
	{
		// Cancel is reported as item type 0, which is distinct from the MAX that setup stores.
		onClick((Param.Common.eItemType)0);
	}

	private void onClick(Param.Common.eItemType item)
	{
		LastClickItem = item;
		if(OnClickCB != null)
		{
			OnClickCB((int)item);
		}
	}
}
