/*
 * Loads assets from the asset bundle chosen by id and keeps them in a dictionary keyed by object
 * name. loadingBase fetches the bundle through ResourceManager into asb_; loadingAll then takes
 * all objects of one type, while loading takes listed names one by one asynchronously. Both move
 * NowProgress toward 1 and clear IsLoading, then drop asb_ and call
 * ResourceManager.clearAssetBundle(false).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StreamAsset
{
	#region PROPERTY
	public Dictionary<string, Prefab> Prefabs{ get; private set; }
	
	public float NowProgress{ get; private set; }
	
	public bool IsLoading;
	#endregion
	
	public int ID;

	public StreamAsset()
	{
		Prefabs = new Dictionary<string, Prefab>();
	}

	public UnityEngine.Object get(string asset_name)
	{
		Prefab ret = null;
		Prefabs.TryGetValue(asset_name , out ret );

		if( ret == null )
		{
			return null;
		}
		else
		{
			return ret.prefab;
		}
	}

	/// <summary>
	/// The cast gives null when the stored object is not a GameObject.
	/// </summary>
	public GameObject inst( string asset_name )
	{
		UnityEngine.Object obj = get( asset_name );
		if( obj == null ){ return null; }
		else
		{
			return GameObject.Instantiate( obj ) as GameObject;
		}
	}

	/// <summary>
	/// Each record's object is nulled before the dictionary is emptied, so kept Prefab records no
	/// longer hold the asset.
	/// </summary>
	public void clear()
	{
		if( Prefabs == null ){ return; }

		foreach( Prefab itr in Prefabs.Values )
		{
			itr.prefab = null;
		}
		Prefabs.Clear();
	}

	public IEnumerator loadingAll(int asset_id , Type load_type)
	{
		NowProgress = 0.0f;
		IsLoading = true;

		yield return CoroutinePlayer.Instance.StartCoroutine( loadingBase(asset_id) );

		// 0.2 covers the bundle fetch; the rest is split evenly, so 8 objects add 0.1 each.
		NowProgress = 0.2f;

		if(asb_ == null)
		{
			IsLoading = false;
			yield break;
		}

		UnityEngine.Object[] load_objs = asb_.LoadAll( load_type );

		if( load_objs == null )
		{
			IsLoading = false;
			yield break;
		}

		float one_progress = (1.0f - NowProgress) / load_objs.Length;

		//キャッシュ参照をクリアしているので、逐一辞書へ登録
		int cnt = 0;
		foreach( var itr in load_objs )
		{
			setPrefab( itr );

			NowProgress += one_progress;

			//ロードの処理によって一時中断
			cnt++;
			// Yields one frame after every sixth object, since cnt must exceed 5.
			if(cnt > 5)
			{
				yield return null;
				cnt = 0;
			}
		}

		asb_ = null;
		ResourceManager.clearAssetBundle(false);

		NowProgress = 1.0f;
		IsLoading = false;
	}

	public IEnumerator loading( int asset_id, List< string > resource_names )
	{
		NowProgress = 0.0f;
		IsLoading = true;

		yield return CoroutinePlayer.Instance.StartCoroutine( loadingBase(asset_id) );

		if(asb_ == null)
		{
			IsLoading = false;
			yield break;
		}


		float one_progress = (1.0f - NowProgress) / resource_names.Count;

		NowProgress = 0.2f;

		foreach( string data_name in resource_names )
		{
			var req = asb_.LoadAsync( data_name , typeof(UnityEngine.Object) );

			float now_progress_start = NowProgress;
			float now_progress_end = now_progress_start + one_progress;

			// Progress within one name is interpolated between its start and end by the request's
			// own progress.
			while(!req.isDone)
			{
				NowProgress = Mathf.Lerp( now_progress_start , now_progress_end , req.progress );

				yield return null;
			}
			setPrefab( req.asset );

			NowProgress = now_progress_end;
		}
		NowProgress = 1.0f;

		asb_ = null;
		ResourceManager.clearAssetBundle(false);

		IsLoading = false;
	}

	/*
	 * 総メモリ削減のため、もう使わないアセットはメモリから削除する
	 */
	private void clearPrefab(string name)
	{
		// Unloads the asset but leaves the dictionary entry pointing at it.
		Prefab prefab = null;
		if(!Prefabs.TryGetValue(name, out prefab)){ return; }

		Resources.UnloadAsset(prefab.prefab);
	}

	/// <summary>
	/// Entries are keyed by the object's own name, which may differ from the requested name; an
	/// existing entry keeps its record and just gets the new object. Null objects are skipped.
	/// </summary>
	private void setPrefab(UnityEngine.Object obj)
	{
		if(obj == null){ return; }

		string obj_name = obj.name;

		if( Prefabs.ContainsKey( obj_name ) )
		{
			Prefabs[ obj_name ].prefab = obj;
		}
		else
		{
			Prefab prefab = new Prefab();
			prefab.name = obj_name;
			prefab.prefab = obj;
			Prefabs.Add( obj_name, prefab );
		}
	}

	public class Prefab
	{
		public string name;
		public UnityEngine.Object prefab;
	}


	/// <summary>
	/// Bundle from the last successful loadingBase; null after a load finishes.
	/// </summary>
	private AssetBundle asb_;

	private IEnumerator loadingBase(int asset_id)
	{
		var path = ResourcesPath.ASB.AssetBundle( asset_id );


		// Texture meta params for the id are loaded before the bundle itself.
		ResourceManager.loadingTexMetaParamsOfAssetBundle(asset_id);
		yield return CoroutinePlayer.Instance.StartCoroutine( ResourceManager.loadAssetBundle( path ) );

		var assets = ResourceManager.LastAssetBundle;

		if( assets == null )
		{
			Debug.LogWarning("[Not Found AssetBundle!!] ID : " + asset_id);
			yield break;
		}

		asb_ = assets;
	}
}
