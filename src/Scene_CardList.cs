/*
 * Builds the card list scene. load shows the connecting overlay, creates a GameObject carrying
 * CardListManager, registers the six panel prefabs under their ePanel keys, runs the manager's
 * setup, waits a few frames and hides the overlay. end calls the manager's end and destroys its
 * object.
 */
using System.Collections;
using UnityEngine;

public class Scene_CardList : SceneBase
{
	///////////////////////////////////////////
	
	protected override IEnumerator load()
	{
		//顔グラ表示
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,true);
		yield return null;
		
		/* マネージャー初期起動 */
		GameObject obj = new GameObject("card_list_mng");
		Libs.attachComponent<CardListManager>(obj);
		
		//パネルの登録(パネルのまとめ)
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.UserPlate, Resources.Load("Prefabs/NGUI/Panel/user/Panel_userinfo_Back") as GameObject);
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.LastMenu , Resources.Load("Prefabs/NGUI/Panel/user/Panel_user_cardlist") as GameObject);
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.DetailPopup , Resources.Load("Prefabs/NGUI/Panel/user/Panel_user_unitparameter") as GameObject);
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.CardBig , Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_Big") as GameObject);
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.DetailPocketPopup , Resources.Load("Prefabs/NGUI/Panel/user/Panel_user_unitparameter_pocket") as GameObject);
		Singleton<CardListManager>.Instance.setPanel((int)CardListManager.ePanel.UnitSelect , Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_pocketselect") as GameObject);

		//カードリスト起動
		yield return StartCoroutine(Singleton<CardListManager>.Instance.setup());

		yield return null;
		yield return null;
		yield return null;
		
		//顔グラ消す
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting,false);
		yield return null;
	}

	protected override IEnumerator end()
	{
		//CardListManager を破棄
		if(Singleton<CardListManager>.Instance != null){
			// The null check means end does nothing to the manager when no instance exists.
			Singleton<CardListManager>.Instance.end ();
			Destroy(Singleton<CardListManager>.Instance.gameObject);
		}
		
		yield return null;
	}

	protected override void start ()
	{
	}
	
	protected override IEnumerator execute()
	{
		yield break;
	}
}
