/*
 * Scene that creates a MissionManager on a new object, registers its two panel prefabs and waits
 * for its setup. end tears the manager down, and start and execute do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Scene_Mission : SceneBase
{
	protected override IEnumerator load()
	{
		GameObject go = new GameObject("mission_mng");
		MissionManager mng = Libs.attachComponent<MissionManager>(go);
		// Both panels are registered before setup, because setup activates the Top panel.
		mng.setPanel((int)MissionManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/Mission/Panel_mission_Back") as GameObject);
		mng.setPanel((int)MissionManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/Mission/Panel_mission_Top") as GameObject);
		yield return StartCoroutine(mng.setup());

		yield return null;
	}

	protected override IEnumerator end()
	{
		// Checked for null in case the manager is already gone; end() runs before its object is
		// destroyed.
		if (Singleton<MissionManager>.Instance != null) {
			Singleton<MissionManager>.Instance.end();
			Destroy(Singleton<MissionManager>.Instance.gameObject);
		}
		yield return null;
	}

	//------------------------------------------------
	protected override void start()
	{
	}

	protected override IEnumerator execute()
	{
		yield break;
	}
}
