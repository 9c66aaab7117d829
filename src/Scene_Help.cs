/*
 * Loads the help scene: it creates a HelpManager, registers its Top, Topic and Back panel prefabs,
 * then waits for setup, which enters the Top state. On end it ends and destroys the manager if one
 * exists.
 */
using System.Collections;
using UnityEngine;

public class Scene_Help : SceneBase {

	public Scene_Help () {
	}

	protected override IEnumerator load() {
		// Singleton access on the next lines relies on the component attached here.
		Libs.attachComponent<HelpManager>(new GameObject("help_mng"));
		Singleton<HelpManager>.Instance.setPanel((int)HelpManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/help/Panel_help_Top") as GameObject);
		Singleton<HelpManager>.Instance.setPanel((int)HelpManager.ePanel.Topic, Resources.Load("Prefabs/NGUI/Panel/help/Panel_help_topic") as GameObject);
		Singleton<HelpManager>.Instance.setPanel((int)HelpManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/help/Panel_help_Back") as GameObject);
		
		yield return StartCoroutine(Singleton<HelpManager>.Instance.setup());

		yield return null;
	}

	protected override IEnumerator end() {
		if (Singleton<HelpManager>.Instance != null) {
			Singleton<HelpManager>.Instance.end();
			Object.Destroy(Singleton<HelpManager>.Instance.gameObject);
		}
		yield return null;
	}

	protected override void start() {
	}

	protected override IEnumerator execute() {
		yield break;
	}
}
