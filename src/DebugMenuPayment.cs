/*
 * Debug page with four buttons that exercise in-app purchase calls. They buy a fixed test product,
 * read the receipt and price through NativePlugin, and request product data for every jewel shop
 * item.
 */
using System.Collections;
using UnityEngine;

public class DebugMenuPayment : DebugMenuBase
{
		public string Name = "Payment";
	
		private enum Item
		{
				Buy,
				Receipt,
				Product,
				GetValue,

				MAX,
		};
	
		public DebugMenuPayment()
		{
			
		}

		IEnumerator Start()
		{
				yield return StartCoroutine(Setup((int)Item.MAX, Name));
				yield break;
		}

		public override void OnDraw()
		{
				DrawItem( (int)Item.Buy, "Buy");
				DrawItem((int)Item.Receipt, "Receipt");
				DrawItem((int)Item.Product, "Product");
				DrawItem((int)Item.GetValue, "GetValue");
		}

		public override void OnExecute()
		{
				if (IsPressCenterButton((int)Item.Buy))
				{
						StartCoroutine(Billing.billingProc("com.break.test.item1"));
				}
				if (IsPressCenterButton((int)Item.Receipt))
				{
						// A null receipt or price is not logged.
						string str = NativePlugin.getReceipt();
						if (str != null)
						{
							Debug.Log("receipt:"+str);
						}
				}
				if (IsPressCenterButton((int)Item.GetValue))
				{
					string ret = NativePlugin.getPrice("com.break.test.item1");
					if (ret != null)
					{
						Debug.Log("price:" + ret);
					}
				}
				if (IsPressCenterButton((int)Item.Product))
				{
						// Without a loaded jewel shop list nothing is requested; this is the last
						// check, so returning skips nothing else.
						if (GP.Instance.JewelShopItem == null)
							return;

						// Product IDs are collected in shop-list order.
						string[] item = new string[GP.Instance.JewelShopItem.Length];
						for (int i = 0; i < GP.Instance.JewelShopItem.Length; i++)
						{
							item[i] = GP.Instance.JewelShopItem[i].product_id;
						}

						if (item != null)
						{
							NativePlugin.requestProduct(item);
						}
				}
		}
}
