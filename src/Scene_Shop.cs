/*
 * Loads and unloads the crystal shop scene. load creates a ShopManager on a new object, registers
 * its four panel prefabs and waits for its setup. end stops the manager and destroys it if it
 * still exists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param;

public class Scene_Shop : SceneBase
{
	protected override IEnumerator load()
	{
		GameObject go = new GameObject("present_box_mng");
		Libs.attachComponent<ShopManager>(go);

		Singleton<ShopManager>.Instance.setPanel((int)ShopManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/shop/Panel_shop_Back") as GameObject);
		Singleton<ShopManager>.Instance.setPanel((int)ShopManager.ePanel.Crystal_CardDetail, Resources.Load("Prefabs/NGUI/Panel/shop/Panel_crystalshop_carddetail") as GameObject);
		Singleton<ShopManager>.Instance.setPanel((int)ShopManager.ePanel.Crystal_ItemDetail, Resources.Load("Prefabs/NGUI/Panel/shop/Panel_crystalshop_itemdetail") as GameObject);
		Singleton<ShopManager>.Instance.setPanel((int)ShopManager.ePanel.Crystal_Top, Resources.Load("Prefabs/NGUI/Panel/shop/Panel_crystalshop_Top") as GameObject);

		yield return StartCoroutine(Singleton<ShopManager>.Instance.setup());

		yield return null;
	}

	protected override IEnumerator end()
	{
		// Teardown is skipped when the manager is already gone.
		if (Singleton<ShopManager>.Instance != null)
		{
			Singleton<ShopManager>.Instance.end();
			GameObject.Destroy(Singleton<ShopManager>.Instance.gameObject);
		}

		yield return null;
	}

	protected override void start()
	{
	}

	protected override IEnumerator execute()
	{
		yield break;
	}
}
