/*
 * Option scene. load creates a GameObject with OptionManager, registers the background panel
 * prefab and waits for the manager's setup. end calls the manager's end and destroys its object if
 * it still exists; start and execute do nothing.
 */
using UnityEngine;
using System.Collections;

public class Scene_Option : SceneBase {

	public Scene_Option() : base() {
	}

	protected override IEnumerator load() {

		GameObject manager_obj = new GameObject ("option_mng");
		Libs.attachComponent<OptionManager>(manager_obj);
		Singleton<OptionManager>.Instance.setPanel ((int)OptionManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/System/Panel_Option") as GameObject);
		yield return StartCoroutine (Singleton<OptionManager>.Instance.setup());


		yield return null;
	}


	protected override IEnumerator end() {

		if(Singleton<OptionManager>.Instance != null) {
			Singleton<OptionManager>.Instance.end ();
			Destroy (Singleton<OptionManager>.Instance.gameObject);
		}

		yield return null;
	}


	protected override void start () {
	}

	protected override IEnumerator execute() {
		yield break;
	}

}
