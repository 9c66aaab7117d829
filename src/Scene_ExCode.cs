/*
 * Loads the exchange-code scene. load creates a host object, attaches ExCodeManager, registers the
 * five panel prefabs under their ePanel slots and waits for setup, which shows the background and
 * enters the Select state. end calls the manager's end, which hides the background and runs the
 * base teardown, and then destroys the host object.
 */
using UnityEngine;
using System.Collections;

public class Scene_ExCode : SceneBase
{
    //========================================================
    // Load.
    //========================================================
    protected override IEnumerator load() {
        GameObject obj = new GameObject("ex_code_mng");
        // The returned component is used directly for every call below, rather than reaching it
        // through the singleton.
        ExCodeManager mng = Libs.attachComponent<ExCodeManager>(obj);
        mng.setPanel((int)ExCodeManager.ePanel.Select,
			Resources.Load("Prefabs/NGUI/Panel/invite/Panel_codeselect_top") as GameObject);
        mng.setPanel((int)ExCodeManager.ePanel.InviteTop,
			Resources.Load("Prefabs/NGUI/Panel/invite/Panel_invite_top") as GameObject);
        mng.setPanel((int)ExCodeManager.ePanel.ItemTop,
			Resources.Load("Prefabs/NGUI/Panel/invite/Panel_itemcode_top") as GameObject);
        mng.setPanel((int)ExCodeManager.ePanel.ItemInput,
			Resources.Load("Prefabs/NGUI/Panel/invite/Panel_itemcode_input") as GameObject);
        // Back is registered last, but all five panels are in place before setup shows Back and
        // the Select state shows its panel.
        mng.setPanel((int)ExCodeManager.ePanel.Back,
			Resources.Load("Prefabs/NGUI/Panel/invite/Panel_invite_back") as GameObject);
        yield return StartCoroutine(mng.setup());
        yield break;
    }

    //========================================================
    // End.
    //========================================================
    protected override IEnumerator end() {
        if (Singleton<ExCodeManager>.Instance != null) {
            Singleton<ExCodeManager>.Instance.end();
            GameObject.Destroy(Singleton<ExCodeManager>.Instance.gameObject);
        }
        yield break;
    }

    //========================================================
    // Start.
    //========================================================
	protected override void start() {}

    //========================================================
    // Execute.
    //========================================================
	protected override IEnumerator execute() {
        yield break;
        
	}
}
// EOF
