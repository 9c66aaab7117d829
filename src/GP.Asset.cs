using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset bundles the scenes load by id (quest map, gacha and coliseum art, sound packs). No bundle
/// is shipped or downloaded here, so a bundle that can't be loaded is stood in for by blank
/// placeholders (Resources.Load) under the names the scenes ask for.
/// </summary>
public partial class GP
{
	public const int QUEST_MAP_ASSET_ID = 20000;

	private Dictionary<int, StreamAsset> stream_assets_ = new Dictionary<int, StreamAsset>();

	/// <summary> The loaded bundle of the id, or null. </summary>
	public StreamAsset getStreamAsset(int asset_id)
	{
		StreamAsset ret = null;
		stream_assets_.TryGetValue(asset_id, out ret);
		return ret;
	}

	/// <summary> Loads every asset of the type from the bundle of the id. </summary>
	public IEnumerator loadingStreamAssets(int asset_id, Type load_type)
	{
		StreamAsset asset = getStreamAsset(asset_id);
		if (asset == null)
		{
			asset = new StreamAsset();
			asset.ID = asset_id;
			stream_assets_.Add(asset_id, asset);
		}
		yield return StartCoroutine(asset.loadingAll(asset_id, load_type));

		if (asset.Prefabs.Count == 0)
		{
			foreach (string name in getPlaceholderAssetNames(asset_id))
			{
				StreamAsset.Prefab prefab = new StreamAsset.Prefab();
				prefab.name = name;
				prefab.prefab = Resources.Load("ASB/" + name, load_type);
				if (prefab.prefab != null)
				{
					prefab.prefab.name = name;
					asset.Prefabs[name] = prefab;
				}
			}
			if (asset_id == QUEST_MAP_ASSET_ID) fillPlaceholderQuestMap(asset);
		}
	}

	/// <summary>
	/// The quest map bundle's prefabs hold their areas and points as children with the master ids set:
	/// the placeholders get one QuestMapArea per area row under "areas", one QuestPoint per point of the
	/// area's quests under "points" beside its background texture (a Special area's map, where a raid boss
	/// appears, also one per raid boss point), and the area icon its label, animation and button.
	/// </summary>
	private void fillPlaceholderQuestMap(StreamAsset asset)
	{
		GameObject map = asset.get(ResourcesPath.ASB.QuestMap()) as GameObject;
		GameObject icon = asset.get(ResourcesPath.ASB.QuestMapArea()) as GameObject;
		if (map == null || icon == null) return;
		foreach (int area_id in area_datas_.Keys)
		{
			map.transform.FindChild("areas/area" + area_id).gameObject.AddComponent<QuestMapArea>().ID = area_id;
			GameObject area_map = asset.get(ResourcesPath.ASB.AreaMap(area_id)) as GameObject;
			if (area_map == null) continue;
			string bg = "areamap_" + area_id.ToString("0000");
			area_map.transform.FindChild(bg).gameObject.AddComponent<UITexture>().mainTexture = Resources.Load("ASB/" + bg, typeof(Texture2D)) as Texture;
			foreach (Param.Quest.QuestData quest in quest_datas_.Values)
			{
				if (quest.area_id != area_id) continue;
				area_map.transform.FindChild("points/point" + quest.point_id).GetComponent<QuestPoint>().ID = quest.point_id;
			}
			if (area_datas_[area_id].area_type != (int)Param.Common.eAreaType.Special) continue;
			foreach (Param.RaidBoss.RaidBossData boss in raidboss_datas_.Values)
			{
				area_map.transform.FindChild("points/point" + boss.point_id).GetComponent<QuestPoint>().ID = boss.point_id;
			}
		}
		icon.transform.FindChild("Name").gameObject.AddComponent<UILabel>();
		icon.transform.FindChild("Type").gameObject.AddComponent<UISpriteAnimationEx>();
		icon.transform.FindChild("Button").gameObject.AddComponent<UIButton>();
	}

	public IEnumerator clearStreamAsset(int asset_id)
	{
		StreamAsset asset = getStreamAsset(asset_id);
		if (asset != null)
		{
			asset.clear();
			stream_assets_.Remove(asset_id);
		}
		yield return null;
	}

	/// <summary>
	/// The asset names the scenes take from a bundle: the quest map and its areas, and the art of
	/// the gachas and coliseums that name the bundle.
	/// </summary>
	private List<string> getPlaceholderAssetNames(int asset_id)
	{
		List<string> ret = new List<string>();
		if (asset_id == QUEST_MAP_ASSET_ID)
		{
			ret.Add(ResourcesPath.ASB.QuestMap());
			ret.Add(ResourcesPath.ASB.QuestMapArea());
			foreach (int area_id in area_datas_.Keys)
			{	ret.Add(ResourcesPath.ASB.AreaMap(area_id));	}
		}
		if (LastGachaList != null)
		{
			foreach (Param.Gacha.GachaMst itr in LastGachaList)
			{
				if (itr.assetbundle_id != asset_id) continue;
				ret.Add(ResourcesPath.ASB.GachaTop(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaDetail(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaBack(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.GachaEffect(itr.sub_assetbundle_id));
			}
		}
		if (NowColiseumInfo != null && NowColiseumInfo.coliseum_list != null)
		{
			foreach (Param.Coliseum.ColiseumData itr in NowColiseumInfo.coliseum_list)
			{
				if (itr == null || itr.assetbundle_id != asset_id) continue;
				ret.Add(ResourcesPath.ASB.ColiseumTopBanner(itr.sub_assetbundle_id));
				ret.Add(ResourcesPath.ASB.ColiseumMiniBanner(itr.sub_assetbundle_id));
			}
		}
		return ret;
	}
}
