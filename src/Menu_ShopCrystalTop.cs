using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The crystal shop: the user's crystals and one item ("crystal_item_000"...) per goods; a tap on an
/// item reports its CrystalShopItem through OnClickItemCB.
/// </summary>
public class Menu_ShopCrystalTop : MonoBehaviour {

	public Libs.GetCB OnClickItemCB;

	private Dictionary<GameObject, Param.Shop.CrystalShopItem> items_ = new Dictionary<GameObject, Param.Shop.CrystalShopItem>();

	public void setup(Param.Shop.CrystalShopItem[] goods, int crystal)
	{
		Transform t = transform;
		UILabel have = Libs.getChildComponent<UILabel>(t, "crystal_num");
		if(have != null)
		{
			have.text = crystal.ToString();
		}
		Transform grid = Libs.getChildGameObject(t, "Drag/Grid").transform;
		// Items from an earlier setup are not hidden here. Once dropped from the dictionary, they
		// no longer report taps.
		items_.Clear();
		if(goods != null)
		{
			for(int i = 0;i < goods.Length;i++)
			{
				// Goods i needs grid slot "crystal_item_" plus three digits (i = 7 gives
				// "crystal_item_007").
				GameObject item = Libs.getChildGameObject(grid, "crystal_item_" + i.ToString("000"));
				Libs.SetActive(item, true);
				items_.Add(item, goods[i]);
				NGUILibs.registerButtonMsgNGUI(item, gameObject, "onClickItem", UIButtonMessage.Trigger.OnClick);
				UILabel name = Libs.getChildComponent<UILabel>(item.transform, "name");
				if(name != null)
				{
					name.text = Menu_Shop_CrystalItemDetail.getGoodsText(goods[i]);
				}
				UILabel price = Libs.getChildComponent<UILabel>(item.transform, "price");
				if(price != null)
				{
					price.text = goods[i].price.ToString();
				}
			}
		}
		NGUILibs.updateAllWidgetNGUI(t);
	}

	private void onClickItem(GameObject obj)
	{
		Param.Shop.CrystalShopItem goods;
		// Taps on objects not filled by the latest setup are ignored.
		if(items_.TryGetValue(obj, out goods) && OnClickItemCB != null)
		{
			OnClickItemCB(goods);
		}
	}
}
