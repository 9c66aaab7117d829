/*
 * Coliseum scene. load fetches coliseum info over the network when there is no setup parameter or
 * its mode is List, showing the connecting mask during the request. It then creates a
 * ColiseumManager, registers its panel prefabs and runs its setup. end ends and destroys the
 * manager, and execute moves to BattleSelect when the manager reports IsTransitBattleSelect.
 */
using UnityEngine;
using System.Collections;

public class Scene_Coliseum : SceneBase
{
	protected override IEnumerator load()
	{
		if(ColiseumManager.NowSetupParam == null
			|| (ColiseumManager.NowSetupParam != null && ColiseumManager.NowSetupParam.Mode == ColiseumManager.eMode.List))
		{
			yield return null;
			//通信開始前にマスク

			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

			yield return StartCoroutine( NetworkUtility.sendGetColiseumInfo() );
		
			FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
		}

		GameObject go = new GameObject("coliseum_mng");
		Libs.attachComponent<ColiseumManager>(go);
		// Panel ids 0 and 3 to 6 get prefabs here; ids 1 and 2 are not set in this method.
		Singleton<ColiseumManager>.Instance.setPanel(0, Resources.Load("Prefabs/NGUI/Panel/Common/Panel_Common_Back") as GameObject);

		Singleton<ColiseumManager>.Instance.setPanel(3, Resources.Load("Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Detail_Normal") as GameObject);
		Singleton<ColiseumManager>.Instance.setPanel(4, Resources.Load("Prefabs/NGUI/Panel/Coliseum/Panel_Matching_Connecting") as GameObject);
		Singleton<ColiseumManager>.Instance.setPanel(6, Resources.Load("Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Detail_Rival") as GameObject);
		Singleton<ColiseumManager>.Instance.setPanel(5, Resources.Load("Prefabs/NGUI/Panel/Coliseum/Panel_Coliseum_Result_total") as GameObject);

		yield return StartCoroutine(Singleton<ColiseumManager>.Instance.setup());
	}

	protected override IEnumerator end()
	{
		if(Singleton<ColiseumManager>.Instance != null)
		{
			Singleton<ColiseumManager>.Instance.end();
			GameObject.Destroy(Singleton<ColiseumManager>.Instance.gameObject);
		}
		yield return null;
	}

	protected override void start()
	{
	}

	protected override IEnumerator execute()
	{
		// execute only checks once and ends, moving on with the All fade.
		if(Singleton<ColiseumManager>.Instance != null && Singleton<ColiseumManager>.Instance.IsTransitBattleSelect)
		{
			SceneBase.startNextScene( SceneBase.eScene.BattleSelect , SceneBase.eFadeType.All);
			yield break;
		}

		yield break;
	}
}
