/*
 * Card management scene. load creates a CardManager object, registers panel prefabs under their
 * ePanelObject slots, and waits for CardManager.setup while input is blocked and the connecting
 * fade is shown. end shuts the manager down and destroys its object, and execute finishes at once.
 * The CombiProduct slot is not filled here; the combine state loads it when a production plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Param.Common;
using Param.Unit;
using Param.User;

public class Scene_Card : SceneBase
{

    public Scene_Card()
    {
    }

    protected override IEnumerator load()
    {
        // フェード開始
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, true);

        // 操作禁止
        Input.enable = false;

        yield return null;
        
		// The CardManager component must be attached before the setPanel calls below, which reach
		// it through Singleton<CardManager>.Instance.
		GameObject card_mng = new GameObject( "card_mng" );
        bindMenuRoot(card_mng);
        Libs.attachComponent<CardManager>(card_mng);

        // ====== Load Objects =======
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_Back, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_Back") as GameObject);

        // Each prefab is loaded by its Resources path. Resources.Load returns null for a missing
        // path and the as cast gives null for a non-GameObject, so setPanel would receive null.
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_EditDeckList, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_EditDeckList") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_Copy, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_copyselect") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_EditDeck, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_EditDeck") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_ChangeSameCard, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_ChangeSameCard") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_Detail, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_Detail") as GameObject);
        
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_PowerUpMain,      
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_PowerUPMain") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_SaleMain,      
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_SaleMain") as GameObject);
        
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_CombineMain,      
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_CombineMain") as GameObject);
        
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_ReCombineProdMain,      
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_instructionMain") as GameObject);
        
        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_ReCombineProdLoad,      
                Resources.Load("Prefabs/Scenes/Card/FX_card_instruction") as GameObject);

        Singleton<CardManager>.Instance.setPanel((int)CardManager.ePanelObject.Panel_SkillOverwrite, 
                Resources.Load("Prefabs/NGUI/Panel/Card/Panel_Card_skilloverwrite") as GameObject);

        // ====== Wait Load ======
        yield return StartCoroutine(Singleton<CardManager>.Instance.setup());

        // Four more frames pass after setup before input is enabled and the fade is hidden.
        yield return null;
        yield return null;
        yield return null;
        yield return null;
        
        // 操作開始
        Input.enable = true;

        // フェード終了
        FadeSystem.Instance.setShow(FadeSystem.eType.Connecting, false);
        
        yield break;
    }
    
    #region Private Routine
    protected override IEnumerator end()
    {
		// When no CardManager instance exists, end leaves the manager alone.
		if( Singleton<CardManager>.Instance != null ) {
        	Singleton<CardManager>.Instance.end();
			// Destroys the whole card_mng object created in load, not just the component.
			Object.Destroy( Singleton<CardManager>.Instance.gameObject );
        }
        yield break;
    }

    protected override IEnumerator execute()
    {
        yield break;
    }
    #endregion

    #region Private method
    private void onClick(GameObject btn)
    {
    }
    private void OnGUI()
    {
    }
    #endregion
};
