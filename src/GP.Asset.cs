using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Asset bundles the scenes load by id (quest map, gacha and coliseum art, sound packs), held by id
/// until cleared.
/// </summary>
public partial class GP
{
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
}
