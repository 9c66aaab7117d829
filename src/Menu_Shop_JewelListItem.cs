using UnityEngine;

/// <summary>
/// One jewel pack of the jewel shop: its jewels and store price, and its buy button.
/// </summary>
public class Menu_Shop_JewelListItem : MonoBehaviour {

	/// <summary>
	/// The buy button's object ("BTN_Buy_" + data.product_id), registered by the shop.
	/// </summary>
	public GameObject Button { get; private set; }

	private Param.Shop.JewelShopItem data_;

	public void setup(GameObject root, Param.Shop.JewelShopItem data)
	{
		data_ = data;
		Transform t = root.transform;
		Button = Libs.getChildGameObject(t, "BTN_Buy_" + data.product_id);
		UILabel num = Libs.getChildComponent<UILabel>(t, "jewel_num");
		if(num != null)
		{
			num.text = data.item_value.ToString();
		}
		UILabel price = Libs.getChildComponent<UILabel>(t, "price");
		if(price != null)
		{
			price.text = getPriceText();
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	public Param.Shop.JewelShopItem getData()
	{
		return data_;
	}

	/// <summary>
	/// The store's price text for the pack, or the master price when the store gives none.
	/// </summary>
	public string getPriceText()
	{
		string price = NativePlugin.getPrice(data_.product_id);
		if(string.IsNullOrEmpty(price))
		{
			price = data_.price.ToString();
		}
		return price;
	}
}
