/*
 * Present box scene. load creates the manager object, registers the background, Top and filter
 * popup panel prefabs, and waits for setup, which shows Top and enters the Top state. end shuts
 * the manager down and destroys it when it exists; start and execute are empty.
 */
using UnityEngine;
using System.Collections;

public class Scene_PresentBox : SceneBase {

	public Scene_PresentBox() : base() {
	}

	protected override IEnumerator load() {

		GameObject manager_obj = new GameObject ("present_box_mng");
		Libs.attachComponent<PresentBoxManager>(manager_obj);
		// All three panels are registered before setup, because setup and the Top state use the
		// Top and FilterList panels.
		Singleton<PresentBoxManager>.Instance.setPanel ((int)PresentBoxManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/present/Panel_present_back") as GameObject);
		Singleton<PresentBoxManager>.Instance.setPanel ((int)PresentBoxManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/present/Panel_present_Top") as GameObject);
		Singleton<PresentBoxManager>.Instance.setPanel ((int)PresentBoxManager.ePanel.FilterList, Resources.Load("Prefabs/NGUI/Panel/present/Panel_filter_popup") as GameObject);
		yield return StartCoroutine (Singleton<PresentBoxManager>.Instance.setup());


		yield return null;
	}


	protected override IEnumerator end() {

		if(Singleton<PresentBoxManager>.Instance != null) {
			Singleton<PresentBoxManager>.Instance.end ();
			Destroy (Singleton<PresentBoxManager>.Instance.gameObject);
		}

		yield return null;
	}


	protected override void start () {
	}

	protected override IEnumerator execute() {
		yield break;
	}

}
