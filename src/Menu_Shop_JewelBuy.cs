/*
 * Fills the jewel shop's dialog either from a jewel list item (its jewel count and price) or, as a
 * notice, from a title and a message id. The close button's tap reaches onClickClose, which calls
 * onCloseClickCB only when one is set.
 */
using UnityEngine;

/// <summary>
/// The jewel shop's dialog: the pack being bought, or a notice of a title and a message;
/// "BTN_JewelDialogClose" calls onCloseClickCB.
/// </summary>
public class Menu_Shop_JewelBuy : MonoBehaviour {

	public Libs.CB onCloseClickCB;

	private void Awake()
	{
		NGUILibs.registerButtonMsgNGUI(Libs.getChildGameObject(transform, "BTN_JewelDialogClose"), gameObject, "onClickClose", UIButtonMessage.Trigger.OnClick);
	}

	public void setup(Menu_Shop_JewelListItem item)
	{
		Transform t = transform;
		Param.Shop.JewelShopItem data = item.getData();
		setLabel(t, "jewel_num", data.item_value.ToString());
		// The item's price text is the store's price, or the master price when the store gives
		// none.
		setLabel(t, "price", item.getPriceText());
		NGUILibs.updateAllWidgetNGUI(t);
	}

	public void setupForNortification(int title_id, int message_id)
	{
		Transform t = transform;
		setLabel(t, "head", GP.getMsg(title_id));
		setLabel(t, "text", GP.getMsg(message_id));
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		// A label the panel lacks is skipped rather than failing.
		if(label != null)
		{
			label.text = text;
		}
	}

	private void onClickClose(GameObject obj)
	{
		if(onCloseClickCB != null)
		{
			onCloseClickCB();
		}
	}
}
