/*
 * Scene for the friend screens. load creates a FriendManager on a new object, registers the
 * user-info, top and back panel prefabs, and waits for its setup. end calls the manager's end and
 * then destroys its object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Param.User;

public class Scene_Friend : global::SceneBase
{
	protected override IEnumerator load()
	{
		// フレンドマネージャーアタッチ
		GameObject obj = new GameObject("friend_mng");
		Libs.attachComponent<FriendManager>( obj );
		// The panels are registered before setup starts below.
		Singleton<FriendManager>.Instance.setPanel( (int) FriendManager.ePanel.UserInfo, Resources.Load("Prefabs/NGUI/Panel/friend/Panel_otherinfo_top") as GameObject );
		Singleton<FriendManager>.Instance.setPanel( (int) FriendManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/friend/Panel_friend_Top") as GameObject );
		Singleton<FriendManager>.Instance.setPanel( (int) FriendManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/friend/Panel_friend_Back") as GameObject );
		yield return StartCoroutine( Singleton<FriendManager>.Instance.setup() );

		yield return null;
	}
	
	protected override IEnumerator end()
	{
		// フレンドマネージャ破壊
		if( null != Singleton<FriendManager>.Instance )
		{
			// end runs before the object is destroyed.
			Singleton<FriendManager>.Instance.end();
			GameObject.Destroy( Singleton<FriendManager>.Instance.gameObject );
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
};
