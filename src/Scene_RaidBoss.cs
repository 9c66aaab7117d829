/*
 * Loads and unloads the raid boss scene. load sets the static UI to the raid boss list layout,
 * creates a RaidBossManager on a new object, registers its four panel prefabs and waits for its
 * setup. end shuts the manager down and destroys its object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DeckData;

public class Scene_RaidBoss : SceneBase
{
	protected override IEnumerator load()
	{
		// 静的UI の必要状態を設定する
		Singleton<StaticUI>.Instance.Setup(StaticUI.Type.RaidBoss_List_Top);

		GameObject mngobj = new GameObject("raidboss_mng");
		Libs.attachComponent<RaidBossManager>(mngobj);

		Singleton<RaidBossManager>.Instance.setPanel((int)RaidBossManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_Back",				typeof(GameObject)) as GameObject);
		Singleton<RaidBossManager>.Instance.setPanel((int)RaidBossManager.ePanel.RequestDetail, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_RequestDetail",	typeof(GameObject)) as GameObject);
		Singleton<RaidBossManager>.Instance.setPanel((int)RaidBossManager.ePanel.RequestList, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_RequestList",		typeof(GameObject)) as GameObject);
		Singleton<RaidBossManager>.Instance.setPanel((int)RaidBossManager.ePanel.QuestInfo, Resources.Load("Prefabs/NGUI/Panel/raidboss/Panel_raidboss_QuestInfo",		typeof(GameObject)) as GameObject);

		// setup runs only after all four panels are registered.
		yield return StartCoroutine(Singleton<RaidBossManager>.Instance.setup());

		yield return null;
	}

	protected override IEnumerator end()
	{
		Singleton<RaidBossManager>.Instance.end();
		// end() runs on the manager before the object holding it is destroyed.
		GameObject.Destroy(Singleton<RaidBossManager>.Instance.gameObject);
		yield return null;
	}

	protected override void start()
	{
	}

	protected override IEnumerator execute()
	{
		yield break;
	}
}
