using UnityEngine;

/// <summary>
/// The detail of crystal shop goods: what it is, its price and the user's crystals.
/// "BTN_DetailClose" and "BTN_DetailSwap" (buy, enabled while the crystals suffice) report through OnClick.
/// The raid-boss bonus product uses the same panel to show a bonus.
/// </summary>
public class Menu_Shop_CrystalItemDetail : MonoBehaviour {

	public enum eBtn
	{
		close,
		swap,

		MAX,
	}

	public Libs.SelectCB OnClick;

	protected UIButton[] buttons_;

	protected virtual void Awake()
	{
		Transform t = transform;
		buttons_ = new UIButton[(int)eBtn.MAX];
		buttons_[(int)eBtn.close] = Libs.getChildComponent<UIButton>(t, "BTN_DetailClose");
		buttons_[(int)eBtn.swap] = Libs.getChildComponent<UIButton>(t, "BTN_DetailSwap");
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.close].gameObject, gameObject, "onClickClose", UIButtonMessage.Trigger.OnClick);
		NGUILibs.registerButtonMsgNGUI(buttons_[(int)eBtn.swap].gameObject, gameObject, "onClickSwap", UIButtonMessage.Trigger.OnClick);
	}

	public virtual void setup(Param.Shop.CrystalShopItem goods, int crystal)
	{
		Transform t = transform;
		setLabel(t, "name", getGoodsText(goods));
		setLabel(t, "price", goods.price.ToString());
		setLabel(t, "crystal_num", crystal.ToString());
		NGUILibs.setUIbuttonEnable(buttons_[(int)eBtn.swap].gameObject, crystal >= goods.price);
		NGUILibs.updateAllWidgetNGUI(t);
	}

	/// <summary>
	/// "name xN" text of goods, a card's name for a card.
	/// </summary>
	public static string getGoodsText(Param.Shop.CrystalShopItem goods)
	{
		if((Param.Common.ePresentPrizeType)goods.present_type == Param.Common.ePresentPrizeType.Card)
		{
			return GP.getCardName(goods.value);
		}
		// Name and amount as the present rows show them, by resource type.
		int res_type = (int)Present_Item.ItemBase.calcItemType(goods.present_type, goods.value);
		UserCtrlCodeStore.Instance.setUserCtrlCode(0, goods.value);
		return GP.getMsg(2401000 + res_type) + GP.getMsg(2410000 + res_type);
	}

	protected static void setLabel(Transform root, string name, string text)
	{
		UILabel label = Libs.getChildComponent<UILabel>(root, name);
		if(label != null)
		{
			label.text = text;
		}
	}

	private void onClickClose(GameObject obj)
	{
		onClick(eBtn.close);
	}

	private void onClickSwap(GameObject obj)
	{
		onClick(eBtn.swap);
	}

	private void onClick(eBtn btn)
	{
		if(OnClick != null)
		{
			OnClick((int)btn);
		}
	}
}
