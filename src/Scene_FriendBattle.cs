/*
 * Loads the friend-battle scene: it creates a FriendBattleManager on a new object, registers the
 * matching and back panel prefabs and waits for the manager's setup. On end it calls the manager's
 * end and destroys its object if a manager exists.
 */
using System.Collections;
using UnityEngine;

public class Scene_FriendBattle : SceneBase {

	public Scene_FriendBattle()
	{
	}


	protected override IEnumerator load() {
		GameObject obj = new GameObject("friend_btl_mng");
		FriendBattleManager mng = Libs.attachComponent<FriendBattleManager>(obj);
		// Panels are registered before setup, since setup runs with the manager's panel table
		// already filled.
		mng.setPanel((int)FriendBattleManager.ePanel.Matching, Resources.Load("Prefabs/NGUI/Panel/Coliseum/Panel_Matching_Connecting") as GameObject);
		mng.setPanel((int)FriendBattleManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/Common/Panel_Common_Back") as GameObject);
		
		yield return StartCoroutine(mng.setup());

		yield break;
	}

	protected override IEnumerator end() {
		// Guarded so ending the scene works even when no manager instance exists.
		if (Singleton<FriendBattleManager>.Instance != null) {
			Singleton<FriendBattleManager>.Instance.end();
			Object.Destroy(Singleton<FriendBattleManager>.Instance.gameObject);
		}
		yield break;
	}

	protected override void start() {
	}

	protected override IEnumerator execute() {
		yield break;
	}
}
