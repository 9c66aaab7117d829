using UnityEngine;

/// <summary>
/// The summons top: one banner per gacha under "Drag/Grid", made from the gacha's asset bundle
/// list item. A banner is a GachaRoot with the gacha's id, so its parts (e.g.
/// ASB_Gacha_OpenGachaDetail) open that gacha.
/// </summary>
public class Menu_Summons_Top : MonoBehaviour {

	public void setup(Param.Gacha.GachaMst[] list)
	{
		Transform grid = Libs.getChildGameObject(transform, "Drag/Grid").transform;
		// Banners of an earlier setup are replaced.
		for(int i = grid.childCount - 1;i >= 0;i--)
		{
			Destroy(grid.GetChild(i).gameObject);
		}
		if(list == null)
		{
			return;
		}
		for(int i = 0;i < list.Length;i++)
		{
			Param.Gacha.GachaMst mst = list[i];
			string asset_name = ResourcesPath.ASB.GachaTop(mst.sub_assetbundle_id);
			StreamAsset asb = GP.Instance.getStreamAsset(mst.assetbundle_id);
			Object prefab = asb != null ? asb.get(asset_name) : null;
			if(prefab == null)
			{
				prefab = Resources.Load(asset_name, typeof(GameObject));
			}
			GameObject item = Instantiate(prefab) as GameObject;
			string cnt = i.ToString("000");
			item.name = cnt + "_" + cnt + "_" + asset_name;
			Libs.attachComponent<GachaRoot>(item).GachaID = mst.gacha_id;
			Libs.attachComponent<ASB_Gacha_OpenGachaDetail>(item);
			Libs.bindTransform(grid, item.transform);
		}
		UIGrid ui_grid = grid.GetComponent<UIGrid>();
		if(ui_grid != null)
		{
			ui_grid.repositionNow = true;
		}
		NGUILibs.updateAllWidgetNGUI(transform);
	}
}
