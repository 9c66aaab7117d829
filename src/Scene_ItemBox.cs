/*
 * Loads the item box scene by creating an ItemBoxManager and waiting for its setup; on end it ends
 * and destroys the manager if present.
 */
using System.Collections;
using UnityEngine;

public class Scene_ItemBox : SceneBase {

	public Scene_ItemBox () {
	}

	protected override IEnumerator load() {
		// No panel prefabs are registered for the item box manager.
		GameObject obj = new GameObject("itembox_mng");
		Libs.attachComponent<ItemBoxManager>(obj);
		yield return StartCoroutine(Singleton<ItemBoxManager>.Instance.setup());

		yield return null;
	}

	protected override IEnumerator end() {
		if (Singleton<ItemBoxManager>.Instance != null) {
			Singleton<ItemBoxManager>.Instance.end();
			Object.Destroy(Singleton<ItemBoxManager>.Instance.gameObject);
		}
		yield return null;
	}

	protected override void start() {
	}

	protected override IEnumerator execute() {
		yield break;
	}
}
