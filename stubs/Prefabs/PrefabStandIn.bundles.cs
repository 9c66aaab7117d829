// Stand-in for the game's asset bundles, which can't be had (nothing is listed for download, so the game's own load
// of a bundle finds none): as the code loads a bundle it asks Resources for the bundle's texture sheet, and then
// the bundle's StreamAsset, still empty, gets blank placeholders under the names the scenes take from it.
using System.Collections.Generic;
using UnityEngine;

public partial class PrefabStandIn
{
	const string TexSheet = "last_remove_asb_tex_params";
	// The quest map's bundle, by the game's own id (QuestMap's private constant).
	static readonly int QuestMapAssetId = (int)typeof(QuestMap).GetField("QUEST_MAP_ASSET_ID", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);

	public override void Loading(string path)
	{
		int asset_id;
		if (!path.StartsWith(TexSheet) || !int.TryParse(System.IO.Path.GetFileNameWithoutExtension(path).Substring(TexSheet.Length), out asset_id)) return;
		StreamAsset asset = GP.Instance.getStreamAsset(asset_id);
		if (asset == null || asset.Prefabs.Count > 0) return;
		foreach (string name in getPlaceholderAssetNames(asset_id))
		{
			StreamAsset.Prefab prefab = new StreamAsset.Prefab();
			prefab.name = name;
			prefab.prefab = Resources.Load("ASB/" + name, typeof(GameObject));
			prefab.prefab.name = name;
			asset.Prefabs[name] = prefab;
		}
		if (asset_id == QuestMapAssetId) fillPlaceholderQuestMap(asset);
	}

	/// <summary>
	/// The quest map bundle's prefabs hold their areas and points as children with the master ids set:
	/// the placeholders get one QuestMapArea per area row under "areas", one QuestPoint per point of the
	/// area's quests under "points" beside its background texture (a Special area's map, where a raid boss
	/// appears, also one per raid boss point), and the area icon its label, animation and button.
	/// </summary>
	static void fillPlaceholderQuestMap(StreamAsset asset)
	{
		GameObject map = asset.get(ResourcesPath.ASB.QuestMap()) as GameObject;
		GameObject icon = asset.get(ResourcesPath.ASB.QuestMapArea()) as GameObject;
		foreach (KeyValuePair<int, Param.Quest.AreaData> area in GP.Instance.getAreaDataAll())
		{
			int area_id = area.Key;
			map.transform.FindChild("areas/area" + area_id).gameObject.AddComponent<QuestMapArea>().ID = area_id;
			GameObject area_map = asset.get(ResourcesPath.ASB.AreaMap(area_id)) as GameObject;
			string bg = "areamap_" + area_id.ToString("0000");
			area_map.transform.FindChild(bg).gameObject.AddComponent<UITexture>().mainTexture = Resources.Load("ASB/" + bg, typeof(Texture2D)) as Texture;
			List<int> points = GP.Instance.getAreaPointAll(area_id);
			if (area.Value.area_type == (int)Param.Common.eAreaType.Special)
			{
				foreach (Param.RaidBoss.RaidBossData boss in raidBosses().Values) points.Add(boss.point_id);
			}
			foreach (int point_id in points)
			{
				area_map.transform.FindChild("points/point" + point_id).GetComponent<QuestPoint>().ID = point_id;
			}
		}
		icon.transform.FindChild("Name").gameObject.AddComponent<UILabel>();
		icon.transform.FindChild("Type").gameObject.AddComponent<UISpriteAnimationEx>();
		icon.transform.FindChild("Button").gameObject.AddComponent<UIButton>();
	}

	// The raid bosses' master rows (the bundle's raid points are authored from them).
	static Dictionary<int, Param.RaidBoss.RaidBossData> raidBosses()
	{
		return (Dictionary<int, Param.RaidBoss.RaidBossData>)typeof(GP).GetField("raidboss_datas_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GP.Instance);
	}

	/// <summary>
	/// The asset names the scenes take from a bundle: the quest map and its areas, and the art of
	/// the gachas and coliseums that name the bundle.
	/// </summary>
	static List<string> getPlaceholderAssetNames(int asset_id)
	{
		GP gp = GP.Instance;
		List<string> ret = new List<string>();
		if (asset_id == QuestMapAssetId)
		{
			ret.Add(ResourcesPath.ASB.QuestMap());
			ret.Add(ResourcesPath.ASB.QuestMapArea());
			foreach (int area_id in gp.getAreaDataAll().Keys)
			{	ret.Add(ResourcesPath.ASB.AreaMap(area_id));	}
		}
		if (gp.LastGachaList != null)
		{
			foreach (Param.Gacha.GachaMst itr in gp.LastGachaList)
			{
				if (itr.assetbundle_id != asset_id) continue;
				ret.Add(ResourcesPath.ASB.GachaTop(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaDetail(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaBack(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaEffect(itr.sub_assetbundle_id));
			}
		}
		if (gp.NowColiseumInfo != null && gp.NowColiseumInfo.coliseum_list != null)
		{
			foreach (Param.Coliseum.ColiseumData itr in gp.NowColiseumInfo.coliseum_list)
			{
				if (itr == null || itr.assetbundle_id != asset_id) continue;
				ret.Add(ResourcesPath.ASB.ColiseumTopBanner(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.ColiseumMiniBanner(itr.sub_assetbundle_id));
			}
		}
		return ret;
	}
}
