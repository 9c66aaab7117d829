/*
 * Gives each gacha UI part the ID and master data of the gacha it sits under, and builds the
 * summons scene. GachaPartsBase.Awake walks up to the nearest GachaRoot, takes its GachaID, loads
 * Data from GP and routes the object's clicks to onClick. Scene_Summons.load creates the
 * SummonsManager, registers its panels, fetches event and summon data from the network and runs
 * the manager's setup. end undoes these steps.
 */
using UnityEngine;
using System.Collections;

/**
* クラス
**/
public class GachaPartsBase : ASBPartsBase
{
	/// <summary>
	/// A preset value above 0 lets a part work without a GachaRoot above it.
	/// </summary>
	[HideInInspector]
	public int GachaID = -1;
	protected Param.Gacha.GachaMst Data;
	protected GachaRoot root_;
	
	/**
* 処理
**/
	protected virtual void Awake () {
		root_ = getRoot();
		
		// ボタンのアタッチ
		NGUILibs.registerButtonMsgNGUI(gameObject, gameObject, "onClick", UIButtonMessage.Trigger.OnClick);

		// GachaID取得
		if(GachaID<=0 && root_==null){
			// With no preset ID and no root, there is no gacha to show, so the component removes
			// itself and stops.
			Debug.LogWarning("not found root!");
			Destroy(this);
			return;
		}

		// A root that is found always overrides a preset GachaID.
		if(root_!=null) GachaID = root_.GachaID;
		GP.Instance.getGachaData(GachaID, out Data);
	}

	public GachaRoot getRoot()
	{
		return getRootInner(transform);
	}

	private GachaRoot getRootInner(Transform now)
	{
		// Checks this transform first, then each parent up to the scene root, and returns null if
		// none of them carries a GachaRoot.
		GachaRoot r = now.GetComponent<GachaRoot>();
		if(r!=null)return r;
		if(now==now.root)return null;
		return getRootInner(now.parent);
	}
};

public class GachaRoot : ASBPartsBase
{
	public int GachaID;
}

/////////////////////////////////////////////////////
// ASBS Summons
public class Scene_Summons : SceneBase
{
	protected override IEnumerator load()
	{
		// The connecting overlay stays up through the network loading and is hidden only after the
		// manager's setup.
		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

		GameObject go = new GameObject("summons_mng");
		Libs.attachComponent<SummonsManager>(go);

		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.Back, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_Back") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.Top, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_Top") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.ResultDetail, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_ResultDetail") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.ResultList, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_ResultList") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.GachaTop, Resources.Load("Prefabs/NGUI/Panel/Summons/Panel_Summon_Gachatop") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.SelectMenu, Resources.Load("Prefabs/NGUI/Panel/Common/Panel_popupmenu_selectmenu") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.Effect_Nomal, Resources.Load("Prefabs/Effects/3D/Summon_eff_nomal") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.Effect_Rare, Resources.Load("Prefabs/Effects/3D/Summon_eff_rare") as GameObject);
		Singleton<SummonsManager>.Instance.setPanel((int)SummonsManager.ePanel.Effect_Srare, Resources.Load("Prefabs/Effects/3D/Summon_eff_srare") as GameObject);

		// 開催イベント取得
		yield return StartCoroutine( GP.Instance.checkEventBanner() );

		// On a network error, loading stops here, before the summon data is fetched or the manager
		// is set up.
		if(Main.IsLastNetworkError == true) yield break;

		//ガチャ情報取得
		yield return StartCoroutine( GP.Instance.checkSummon() );

		if(Main.IsLastNetworkError == true) yield break;

		yield return null;

		yield return StartCoroutine( Singleton<SummonsManager>.Instance.setup() );

		//イベントアイコンの開始
		Singleton<StaticUI>.Instance.startEventBanner();

		FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);

		yield return null;
	}

	protected override IEnumerator end()
	{
		// 終了処理
		yield return StartCoroutine( Singleton<StaticUI>.Instance.endEventBanner() );

		// If the manager is already gone, only the event banner is stopped.
		if (Singleton<SummonsManager>.Instance != null)
		{
			yield return StartCoroutine(Singleton<SummonsManager>.Instance.clearAllGachaStreamAssets());

			Singleton<SummonsManager>.Instance.end();

			yield return null;

			GameObject.Destroy(Singleton<SummonsManager>.Instance.gameObject);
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
}
