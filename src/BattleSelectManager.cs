/*
 * Runs the battle select screen with two panels and one Top state, and attaches
 * Menu_BattleSelectTop to the Top panel. It also loads and releases the asset bundles for coliseum
 * types 1 to 4, listing each bundle id once. IsLoadedStreamAssets stops a second load, and setup
 * clears it each time the scene starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleSelectManager : SceneManagerBase<BattleSelectManager>
{
	// パネルタイプ
	public enum ePanel {
		Top,				//　メニュー画面
		Back,				// 背景
		
		MAX
	};
	
	public enum eState {
		Top,				//	トップ
		
		MAX
	};

	/// <summary>
	/// Older panel names, passed to setPanel and setActivePanel as ints.
	/// </summary>
	public static class ePanelType {
		public const int Menu = (int)ePanel.Top;
		public const int Back = (int)ePanel.Back;
	}

    public Menu_BattleSelectTop     Menu_Top        { get; private set; }

    void Awake () {
        setupBase ((int)ePanel.MAX , (int)eState.MAX);
		setStateType((int)eState.Top, typeof(BattleSelectState_Top));
    }

	public override void end () {
        base.end();
    }
    
	public IEnumerator setup(){

        //StreamAssetsを読み込み中か
        IsLoadedStreamAssets = false;

		setActivePanel((int)ePanel.Top	    , true);
		setActivePanel((int)ePanel.Back	    , true);
		
		changeState((int)eState.Top);

		yield break;
	}

    public IEnumerator clearStreamAssets()
    {
        List<int> load_asb_ids = new List<int>();

        //バトル開始前のムービー再生に必要なアセットバンドルIDを集める
        for (int i = 1; i <= 4; i++)
        {
            Param.Coliseum.ColiseumData colData = GP.Instance.getColiseumData((Param.Common.eColiseumType)i);
            if (colData != null && !load_asb_ids.Contains(colData.assetbundle_id))
            {
                load_asb_ids.Add(colData.assetbundle_id);
            }
        }

        //開放
        foreach (var id in load_asb_ids)
        {
            // Bundles are released one at a time, each waiting for the previous one. This does not
            // reset IsLoadedStreamAssets.
            yield return StartCoroutine(GP.Instance.clearStreamAsset(id));
        }
    }

    public bool IsLoadedStreamAssets { get; private set; }
    public IEnumerator loadingStreamAssets()
    {

        if (IsLoadedStreamAssets) {
            yield break;
        }

        // Set before loading starts, so a second call made while the first is still loading
        // returns at once.
        IsLoadedStreamAssets = true;

        List<int> load_asb_ids = new List<int>();

        //バトル開始前のムービー再生に必要なアセットバンドルIDをロードしておく
        for (int i = 1; i <= 4; i++)
        {
            Param.Coliseum.ColiseumData colData = GP.Instance.getColiseumData((Param.Common.eColiseumType)i);
            if (colData != null && !load_asb_ids.Contains(colData.assetbundle_id))
            {
                load_asb_ids.Add(colData.assetbundle_id);
            }
        }

        //ロード
        foreach (var id in load_asb_ids)
        {
            // Each bundle is loaded as GameObject assets, one after another.
            yield return StartCoroutine(GP.Instance.loadingStreamAssets(id, typeof(GameObject)));
        }
    }

    protected override void attachPanelComponent(int panel , bool  isActive , GameObject panelObj) {
        switch((ePanel)panel)
        {
        // Only Top has a menu component; Back gets none.
        case ePanel.Top:    Menu_Top        = Libs.attachComponent<Menu_BattleSelectTop>(panelObj);	break;
		}
	}
}
